using System;
using System.Reflection;
using System.Windows;

namespace LorveTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// WPF's own theme dictionaries; the first is the one App.xaml opens with.
        /// </summary>
        public enum Themes
        {
            Aero2,
            AeroLite,
            Aero,
            Luna,
            Royale
        }

        public Themes CurrentTheme { get; private set; } = Themes.Aero2;

        public static string ProductVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Replaces the merged theme dictionary with the given theme's.
        /// </summary>
        public void ChangeTheme(Themes theme)
        {
            var name = theme.ToString();
            var dictionary = new ResourceDictionary
            {
                Source = new Uri("/PresentationFramework." + name + ";component/themes/" + name.ToLower() + ".normalcolor.xaml", UriKind.Relative)
            };
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(dictionary);
            CurrentTheme = theme;
        }
    }
}
