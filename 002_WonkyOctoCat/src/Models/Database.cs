namespace WonkyOctoCat.Models
{
    using Newtonsoft.Json;
    using System.Collections.ObjectModel;

    /// <summary>
    /// OptIn serializes only members marked with JsonProperty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Database : BaseNotify
    {
        /// <summary>
        /// Starts at 0.0, not null. After GetDatabaseList it holds positive infinity for unlimited,
        /// which JSON output writes as Infinity, a token strict JSON parsers reject.
        /// </summary>
        private double? _connectionLimit = 0.0;
        private bool? _isTemplate = false;
        private string _name;
        /// <summary>
        /// Starts as an empty collection and is never filled by Client; the private setter keeps
        /// callers to adding and removing items so the instance itself is stable.
        /// </summary>
        private ObservableCollection<Schema> _schemas = new ObservableCollection<Schema>();
        /// <summary>
        /// Any limits for how many connections are allowed to be connected to this database at a time
        /// </summary>
        [JsonProperty("connection_limit")]
        public double? ConnectionLimit
        {
            get { return _connectionLimit; }
            set { this.Set(ref _connectionLimit, value); }
        }
        /// <summary>
        /// A flag that represents whether or not this database is a template for other databases.
        /// </summary>
        [JsonProperty("is_template")]
        public bool? IsTemplate
        {
            get { return _isTemplate; }
            set { this.Set(ref _isTemplate, value); }
        }
        /// <summary>
        /// The name of the database.
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { this.Set(ref _name, value); }
        }
        /// <summary>
        /// Any known nameSpaces for this database.
        /// </summary>
        [JsonProperty("schemas")]
        public ObservableCollection<Schema> Schemas
        {
            get { return _schemas; }
            private set { this.Set(ref _schemas, value); }
        }
    }
}
