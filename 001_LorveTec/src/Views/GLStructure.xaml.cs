/*
 * Lets the user browse a PostgreSQL server: Connect fetches the database list, selecting a
 * database loads its schemas and their tables, and selecting a schema or table in the tree fills a
 * property list. State lives on the shared GLStructure view model, while one Client holds the
 * connection details and is pointed at each selected database. Every server call goes through Run,
 * so an exception shows as a message box instead of leaving the event handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorveTec.TreeViewGroups;
using LorveTec.ViewModels;
using WonkyOctoCat;
using WonkyOctoCat.Models;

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

            // Set after InitializeComponent because ConnectionRow is a named XAML element; it
            // binds to the Client rather than the view model.
            ConnectionRow.DataContext = Client;
            // Selecting a database is noticed through the view model's PropertyChanged rather than
            // a control event.
            Controller.GLStructure.PropertyChanged += Explorer_PropertyChanged;
        }

        /// <summary>
        /// Starts with fixed defaults (localhost, 5432) and a null password; Connect_Click supplies
        /// the password.
        /// </summary>
        public Client Client { get; } = new Client("postgres", null, 5432, "localhost", "postgres");

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Read at click time because a WPF PasswordBox's Password cannot be data-bound.
            Client.Password = PasswordInput.Password;
            // Databases is replaced only if GetDatabaseList succeeds; on failure the old list
            // stays.
            Run(() => Controller.GLStructure.Databases = new ObservableCollection<ExtendedDatabase>(Client.GetDatabaseList().Select(database => new ExtendedDatabase(database))));
        }

        /// <summary>
        /// A chosen database becomes the client's, and its schemas with their tables are loaded.
        /// </summary>
        private void Explorer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var database = Controller.GLStructure.SelectedDatabase;
            // Ignores other property changes and a cleared or unnamed selection.
            if (e.PropertyName != nameof(ServerExplorerContext.SelectedDatabase) || database?.Name == null)
                return;

            // Set before loading so the schema and table calls target the chosen database.
            Client.Database = database.Name;
            Run(() =>
            {
                // Materialized once; each schema then costs one GetTableList call.
                var schemas = Client.GetSchemaList().ToList();
                foreach (var schema in schemas)
                    foreach (var table in Client.GetTableList(schema.Name))
                        schema.Tables.Add(table);

                // Cleared only after all schemas and tables loaded, so a failure leaves the
                // previous tree intact.
                database.Schemas.Clear();
                foreach (var schema in schemas)
                    database.Schemas.Add(schema);
                ShowProperties(new List<KeyValuePair<string, object>>
                {
                    Property("Name", database.Name),
                    Property("Template", database.IsTemplate),
                    Property("Connection limit", database.ConnectionLimit)
                });
            });
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Schema properties come from the tree item itself, with no server call.
            if (e.NewValue is Schema schema)
            {
                ShowProperties(new List<KeyValuePair<string, object>>
                {
                    Property("Catalog", schema.Catalog),
                    Property("Name", schema.Name),
                    Property("Owner", schema.Owner)
                });
            }
            else if (e.NewValue is Table table)
            {
                Run(() =>
                {
                    var properties = new List<KeyValuePair<string, object>>
                    {
                        Property("Catalog", table.Catalog),
                        Property("Schema", table.Schema),
                        Property("Name", table.Name)
                    };
                    // Columns are looked up by table name; e.g. "id" typed integer, not-null and
                    // primary key shows "integer not null primary key".
                    foreach (var column in Client.GetColumnList(table.Name))
                        properties.Add(Property(column.Name, column.DataType + (column.NotNull ? " not null" : "") + (column.PrimaryKey ? " primary key" : "")));
                    ShowProperties(properties);
                });
            }
        }

        private void ShowProperties(List<KeyValuePair<string, object>> properties)
        {
            // A new collection replaces the old one instead of editing it in place.
            Controller.GLStructure.SelectedEntityProperties = new ObservableCollection<KeyValuePair<string, object>>(properties);
        }

        private static KeyValuePair<string, object> Property(string key, object value)
        {
            return new KeyValuePair<string, object>(key, value);
        }

        /// <summary>
        /// Shows the message of a failing call; the lists stay as they were.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Only the message is shown; the exception is not rethrown.
                MessageBox.Show(e.Message, "PostgreSQL Tools", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
