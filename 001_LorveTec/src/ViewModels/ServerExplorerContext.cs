/*
 * Holds the state of a server explorer view: the available databases, the selected database and a
 * list of name/value properties for the selected entity, each raising change notifications through
 * Set. With MemberSerialization.OptIn, Json.NET writes only members marked JsonProperty, so
 * SelectedDatabase is the only one of these that is persisted.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using LorveTec.TreeViewGroups;
using LorveTec.Types;

namespace LorveTec.ViewModels
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ServerExplorerContext : BaseNotify
    {
        private ObservableCollection<ExtendedDatabase> _databases = new ObservableCollection<ExtendedDatabase>();
        public ObservableCollection<ExtendedDatabase> Databases
        {
            get => _databases;

            set => this.Set(ref _databases, value, nameof(Databases));
        }

        /// <summary>
        /// The field starts as an ExtendedDatabase built from null, not as null, so bindings have
        /// an object from the start.
        /// </summary>
        private ExtendedDatabase _selectedDatabase = new ExtendedDatabase(null);
        [JsonProperty]
        public ExtendedDatabase SelectedDatabase
        {
            get => _selectedDatabase;
            set => this.Set(ref _selectedDatabase, value, nameof(SelectedDatabase), false);
        }

        private ObservableCollection<KeyValuePair<string, object>> _selectedEntityProperties = new ObservableCollection<KeyValuePair<string, object>>();
        
        public ObservableCollection<KeyValuePair<string, object>> SelectedEntityProperties
        {
            get => _selectedEntityProperties;
            set => this.Set(ref _selectedEntityProperties, value, nameof(SelectedEntityProperties));
        }
    }
}
