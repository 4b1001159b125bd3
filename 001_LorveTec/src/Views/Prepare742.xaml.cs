using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorveTec.ViewModels;
using Microsoft.Win32;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for Prepare742.xaml
    /// </summary>
    public partial class Prepare742 : UserControl
    {
        Controller Controller;
        Prepare742ViewModel ViewModel;

        public Prepare742(Controller controller)
        {
            Controller = controller;
            ViewModel = new Prepare742ViewModel(Controller);
            DataContext = ViewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Asks for the output file and creates it from the non-empty lines of Data.
        /// </summary>
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "742 import files (*.742)|*.742", DefaultExt = ".742" };
            if (dialog.ShowDialog() != true)
                return;

            var lines = (ViewModel.Data ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            ViewModel.Create742(dialog.FileName, lines);
        }
    }
}
