using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// Interaction logic for GLStructure.xaml
    /// </summary>
    public partial class GLStructure : UserControl
    {
        Controller Controller;

        public GLStructure(Controller controller)
        {
            Controller = controller;
            DataContext = Controller.GLStructure;

            InitializeComponent();

        }
    }
}
