/*
 * Hosts the main window: on load it applies the saved theme, puts the product version in the
 * title, restores the menu state, builds the module list and, outside a debugger, starts an
 * updater. Each Module wraps a view built on the shared Controller, together with its display
 * name, an icon path, a wait screen and a notification screen. The selected module's name is
 * written to the Controller's settings on every selection change. The menu expansion flag lives in
 * application settings, which are saved when the window closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorveTec.Types;
using Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;
using LorveTec.Views;
using LorveTec.ViewModels;

namespace LorveTec
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Starts expanded, but Loaded replaces it with the stored setting before the first
        /// UpdateMenu call.
        /// </summary>
        private bool _isMenuExpanded = true;

        private Controller Controller;

        public MainWindow()
        {
            Controller = new Controller();
            // ModuleList and DataContext are assigned before InitializeComponent, so XAML bindings
            // find a non-null list and the Controller as soon as they are created.
            ModuleList = new ObservableCollection<Module>();
            DataContext = Controller;
            InitializeComponent();
        }

        /// <summary>
        /// Registered as dependency properties so XAML can bind to them; ModuleList's null default
        /// is replaced by the constructor.
        /// </summary>
        public static readonly DependencyProperty SelectedModuleProperty = DependencyProperty.Register("SelectedModule", typeof(Module), typeof(MainWindow), new PropertyMetadata(null));
        public static readonly DependencyProperty ModuleListProperty = DependencyProperty.Register("ModuleList", typeof(ObservableCollection<Module>), typeof(MainWindow), new PropertyMetadata(null));

        public Module SelectedModule
        {
            get { return (Module)GetValue(SelectedModuleProperty); }
            set { SetValue(SelectedModuleProperty, value); }
        }

        public ObservableCollection<Module> ModuleList
        {
            get { return (ObservableCollection<Module>)GetValue(ModuleListProperty); }
            set { SetValue(ModuleListProperty, value); }
        }

        private void thisWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Set the theme
            string theme = Controller.Settings.Theme;
            if (!string.IsNullOrWhiteSpace(theme))
            {
                // The saved string must match an App.Themes member name; the theme is changed only
                // when it differs from the current one.
                App.Themes setTheme = (App.Themes)Enum.Parse(typeof(App.Themes), theme);
                if(setTheme != ((App)Application.Current).CurrentTheme)
                {
                    ((App)Application.Current).ChangeTheme(setTheme);
                }
            }

            //Set the title to include the version number
            Title = "SOLMEREN Toolbox " + App.ProductVersion;

            //In case the saved size is bogus, reset back to default and maximize the window
            if (Top < 0)
            {
                // A negative Top is taken as an off-screen saved position, so the window is placed
                // manually and maximized instead.
                WindowStartupLocation = WindowStartupLocation.Manual;
                WindowState = WindowState.Maximized;
            }

            //Load the modules that this user has access to.
            _isMenuExpanded = LorveTec.Properties.Settings.Default.IsMenuExpanded;
            // Must follow reading the stored flag, because UpdateMenu sizes the menu column from
            // _isMenuExpanded.
            UpdateMenu();
            LoadModules();
            

            // The updater is skipped while a debugger is attached.
            if (!Debugger.IsAttached)
            {
                //Find the updater
                string updater = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + "\\updater.exe";
                if(File.Exists(updater))
                {
                    // Started with "/silent" and not waited on; the window keeps running alongside
                    // it.
                    Process.Start(updater, "/silent");
                }
                else
                {
                    MessageBox.Show("Couldn't find the updater application!", "No Updater", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            } 
        }

        private void LoadModules()
        {
            // Cleared first so a reload from the refresh button or Enter key does not duplicate
            // entries; each reload also builds fresh view instances.
            ModuleList.Clear();
            var email = Controller.Settings.UserEmail;
            // Most modules are added only when the user email is non-blank and contains a fixed
            // marker text; Prepare 742 and PostgreSQL Tools are always added.
            var isSOLMERENEmail = !string.IsNullOrWhiteSpace(email) && email.Contains("vendor.example");

            if (isSOLMERENEmail)
                ModuleList.Add( new Module(new UpgradeCustom(Controller), "Upgrade Custom", @"Assets/SOLMEREN Toolbox Icons/Upgrade_80px.png"));

            if (isSOLMERENEmail)
                ModuleList.Add(new Module(new SuperDiff(Controller), "Super Diff", @"Assets/SOLMEREN Toolbox Icons/Diff Files_80px.png"));

            if (isSOLMERENEmail)
                ModuleList.Add(new Module(new ReleaseVersion(Controller), "Release Version", @"Assets/SOLMEREN Toolbox Icons/ReleaseVersion_80px.png"));

            ModuleList.Add(new Module(new Prepare742(Controller), "Prepare 742", @"Assets/SOLMEREN Toolbox Icons/Prepare742_80px.png"));

            ModuleList.Add(new Module(new PostgreSQL(Controller), "PostgreSQL Tools", @"Assets/SOLMEREN Toolbox Icons/PostgreSQLTools_80px.png"));

            if (isSOLMERENEmail)
                ModuleList.Add(new Module(new KeystrokeViewer(Controller), "Keystroke Viewer", @"Assets/SOLMEREN Toolbox Icons/Keystroke_80px.png"));

            if(isSOLMERENEmail)
                ModuleList.Add(new Module(new SettingsView(Controller), "Settings", @"Assets/SOLMEREN Toolbox Icons/Settings_80px.png"));

            // The last-used module is restored only for a matching email; FirstOrDefault yields
            // null when no name matches, leaving nothing selected.
            if (isSOLMERENEmail)
                SelectedModule = ModuleList.FirstOrDefault(m => m.Name == Controller.Settings.LastUsedModule);
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection leaves the stored module name unchanged.
            if (SelectedModule != null)
            {
                Controller.Settings.LastUsedModule = SelectedModule.Name;
            }
        }

        /// <summary>
        /// Clicked on the refresh icon, so reload the modules
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LoadModules();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // UpdateSource pushes the typed text into its bound property immediately, so the
            // reload that follows sees it without waiting for the binding's own trigger.
            if (e.Key == Key.Return)
            {
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                // Null event args are passed, which Button_Click ignores.
                Button_Click(sender, null);
            }

        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Persists IsMenuExpanded along with the other application settings.
            Properties.Settings.Default.Save();
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            _isMenuExpanded = !_isMenuExpanded;
            // Stored on each toggle; it reaches disk only through the Save in MainWindow_Closed.
            Properties.Settings.Default.IsMenuExpanded = _isMenuExpanded;
            UpdateMenu();
        }

        /// <summary>
        /// Updates the menu by sizing and changing image on the button.
        /// </summary>
        private void UpdateMenu()
        {
            if (_isMenuExpanded)
            {
                // Auto lets the column fit the full menu; the back icon suggests collapsing.
                MenuColumn.Width = GridLength.Auto;
                MenuImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Assets/SOLMEREN Toolbox Icons/Back_80px.png", UriKind.Relative));
            } else
            {
                // Collapsed to a fixed 40-pixel strip with a forward icon for expanding again.
                MenuColumn.Width = new GridLength(40);
                MenuImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Assets/SOLMEREN Toolbox Icons/Forward_80px.png", UriKind.Relative));
            }
        }
    }

    /// <summary>
    /// Pairs a view with what the main window needs to list and show it.
    /// </summary>
    public class Module
    {
        public Module(UserControl ui, string name, string image = null)
        {
            Image = image;
            Name = name;
            UI = ui;

            // The wait screen shares the view's DataContext so it can bind to the same view model
            // state.
            WaitScreen = new WaitScreen();
            WaitScreen.DataContext = ui.DataContext;

            NotificationScreen = new NotificationScreen();

            //Connect notifications to the notification area
            if (!(ui.DataContext is BaseViewModel vm))
                return;
            // Only a BaseViewModel context gets here; its notifications are forwarded to this
            // module's NotificationScreen.
            vm.Notify.Raised += Notify_Raised;
        }

        private void Notify_Raised(object sender, InteractionRequestedEventArgs e)
        {
            NotificationScreen.ShowNotification(e);
        }

        //let the MainWindow see it
        public string Image { get; set; }
        //let the MainWindow see it
        public string Name { get; set; }
        //let the MainWindow see it
        public UserControl UI { get; set; }

        public NotificationScreen NotificationScreen { get; set; }
        public UserControl WaitScreen { get; set; }
    }
}
