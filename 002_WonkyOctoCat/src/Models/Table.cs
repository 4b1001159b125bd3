namespace WonkyOctoCat.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// OptIn limits JSON output to the three marked properties. All three are plain strings copied
    /// from information_schema.tables.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Table : BaseNotify
    {
        private string _catalog;
        private string _name;
        private string _schema;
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
        /// The name of the table.
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { this.Set(ref _name, value); }
        }
        /// <summary>
        /// The nameSpace associated with this table.
        /// </summary>
        [JsonProperty("schema")]
        public string Schema
        {
            get { return _schema; }
            set { this.Set(ref _schema, value); }
        }
    }
}
