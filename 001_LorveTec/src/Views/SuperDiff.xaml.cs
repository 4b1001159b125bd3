/*
 * Builds the page's view model from the shared Controller and makes it the DataContext. The custom
 * files are loaded only after InitializeComponent.
 */
using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for SuperDiff.xaml
    /// </summary>
    public partial class SuperDiff : UserControl
    {
        Controller Controller;
        SuperDiffViewModel ViewModel;

        public SuperDiff(Controller controller)
        {
            Controller = controller;
            ViewModel = new SuperDiffViewModel(Controller);
            DataContext = ViewModel;

            InitializeComponent();

            ViewModel.LoadCustomFiles();
        }

        private void SuperDiffFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This hands the list box's own SelectedItems collection to the view model, so later
            // selections show there too.
            ViewModel.SuperDiffSelectedItems = ((ListBox)sender).SelectedItems;
        }
    }
}
