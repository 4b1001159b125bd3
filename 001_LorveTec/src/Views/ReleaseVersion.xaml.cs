/*
 * Hosts a page whose ReleaseVersionViewModel, built from the shared Controller, becomes the
 * DataContext before InitializeComponent, so the XAML's bindings find it.
 */
using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for ReleaseVersion.xaml
    /// </summary>
    public partial class ReleaseVersion : UserControl
    {
        Controller Controller;

        public ReleaseVersion(Controller controller)
        {
            Controller = controller;
            DataContext = new ReleaseVersionViewModel(Controller);

            InitializeComponent();
        }
    }
}
