/*
 * Hosts the upgrade page. Its view model, built from the shared Controller, becomes the
 * DataContext, and FindSolutions runs only after InitializeComponent has created the bound
 * controls.
 */
using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for UpgradeCustom.xaml
    /// </summary>
    public partial class UpgradeCustom : UserControl
    {
        Controller Controller;

        public UpgradeCustom(Controller controller)
        {
            Controller = controller;
            var viewModel = new UpgradeCustomViewModel(Controller);
            DataContext = viewModel;

            InitializeComponent();

            viewModel.FindSolutions();
        }
    }
}
