/*
 * Lays a notification's title and content over a module until OK hides it again. There is no
 * queue, so a second notification replaces the text of the first.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Interactivity.InteractionRequest;

namespace LorveTec.Views
{
    /// <summary>
    /// Shows a module's notifications over it until OK is clicked.
    /// </summary>
    public partial class NotificationScreen : UserControl
    {
        public NotificationScreen()
        {
            InitializeComponent();
        }

        public void ShowNotification(InteractionRequestedEventArgs e)
        {
            TitleText.Text = e.Context.Title;
            // Content is an object, and null gives empty text.
            ContentText.Text = e.Context.Content?.ToString();
            Visibility = Visibility.Visible;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
