using System;
using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        Controller Controller;

        public SettingsView(Controller controller)
        {
            Controller = controller;

            InitializeComponent();

            // The names are there before the binding selects the saved theme among them.
            ThemeBox.ItemsSource = Enum.GetNames(typeof(App.Themes));
            DataContext = Controller.Settings;
        }
    }
}
