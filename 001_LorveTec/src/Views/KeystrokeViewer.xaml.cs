using System;
using System.Windows.Controls;
using System.Windows.Input;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Lists each key pressed in its box: the key, the modifiers held and the virtual-key code.
    /// </summary>
    public partial class KeystrokeViewer : UserControl
    {
        Controller Controller;

        public KeystrokeViewer(Controller controller)
        {
            Controller = controller;

            InitializeComponent();
        }

        private void KeysBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and the real key in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            KeysBox.AppendText(string.Format("{0}  Modifiers: {1}  Virtual key: {2}{3}", key, Keyboard.Modifiers, KeyInterop.VirtualKeyFromKey(key), Environment.NewLine));
            KeysBox.ScrollToEnd();
            e.Handled = true;
        }
    }
}
