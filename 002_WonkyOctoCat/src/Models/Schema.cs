namespace WonkyOctoCat.Models
{
    using Newtonsoft.Json;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Has no OptIn attribute, so all public properties are serialized, using the JsonProperty
    /// names where given.
    /// </summary>
    public class Schema : BaseNotify
    {
        private string _catalog;
        private string _name;
        private string _owner;
        /// <summary>
        /// Always starts empty; Client never fills it, so callers add tables, for example from
        /// GetTableList.
        /// </summary>
        private ObservableCollection<Table> _tables = new ObservableCollection<Table>();
        /// <summary>
        /// The database which will be used.
        /// </summary>
        [JsonProperty("catalog")]
        public string Catalog
        {
            get { return _catalog; }
            set { this.Set(ref _catalog, value); }
        }
        /// <summary>
        /// The name of the nameSpace.
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { this.Set(ref _name, value); }
        }
        /// <summary>
        /// The user name that owns this nameSpace.
        /// </summary>
        [JsonProperty("owner")]
        public string Owner
        {
            get { return _owner; }
            set { this.Set(ref _owner, value); }
        }
        /// <summary>
        /// A collection of the known tables for this nameSpace.
        /// </summary>
        [JsonProperty("tables")]
        public ObservableCollection<Table> Tables
        {
            get { return _tables; }
            private set { this.Set(ref _tables, value); }
        }
    }
}
