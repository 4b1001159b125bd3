using WonkyOctoCat.Models;

namespace LorveTec.TreeViewGroups
{
    /// <summary>
    /// A database of the server explorer: the values of a Database from Client.GetDatabaseList,
    /// and in Schemas its schemas with their tables once they are loaded. Null gives an empty
    /// placeholder.
    /// </summary>
    public class ExtendedDatabase : Database
    {
        public ExtendedDatabase(Database database)
        {
            if (database == null)
                return;

            Name = database.Name;
            IsTemplate = database.IsTemplate;
            ConnectionLimit = database.ConnectionLimit;
        }
    }
}
