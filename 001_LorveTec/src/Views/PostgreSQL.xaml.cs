using System.Windows.Controls;
using LorveTec.ViewModels;

namespace LorveTec.Views
{
    /// <summary>
    /// The PostgreSQL Tools module: shows the server explorer, GLStructure, which browses a
    /// PostgreSQL server through WonkyOctoCat's Client.
    /// </summary>
    public partial class PostgreSQL : UserControl
    {
        Controller Controller;

        public PostgreSQL(Controller controller)
        {
            Controller = controller;

            InitializeComponent();

            ExplorerHost.Content = new GLStructure(Controller);
        }
    }
}
