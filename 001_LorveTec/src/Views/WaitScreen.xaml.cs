using System.Windows;
using System.Windows.Controls;
using LorveTec.Types;

namespace LorveTec.Views
{
    /// <summary>
    /// Covers a module while its WaitForProcess is in progress: message, progress and, where the
    /// job can be canceled, a Cancel button.
    /// </summary>
    public partial class WaitScreen : UserControl
    {
        public WaitScreen()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ((ProgressStatus)((FrameworkElement)sender).DataContext).Cancel = true;
        }
    }
}
