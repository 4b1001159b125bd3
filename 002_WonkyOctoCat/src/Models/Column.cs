namespace WonkyOctoCat.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Without OptIn, Json.NET serializes every public property, so attributes here only rename the
    /// output. CommentText is never filled by GetColumnList and stays null unless a caller sets it.
    /// </summary>
    public class Column : BaseNotify
    {
        private string _commentText;
        private string _dataType;
        private string _name;
        private bool _notNull;
        private int _number;
        private bool _primaryKey;
        /// <summary>
        /// The comment text.
        /// </summary>
        [JsonProperty("comment_text")]
        public string CommentText
        {
            get { return _commentText; }
            set { this.Set(ref _commentText, value); }
        }
        /// <summary>
        /// The type of data that this column represents.
        /// </summary>
        [JsonProperty("data_type")]
        public string DataType
        {
            get { return _dataType; }
            set { this.Set(ref _dataType, value); }
        }
        /// <summary>
        /// The name of the column.
        /// </summary>
        [JsonProperty("column_name")]
        public string Name
        {
            get { return _name; }
            set { this.Set(ref _name, value); }
        }
        /// <summary>
        /// Whether or not this column can allow the value to be null.
        /// </summary>
        [JsonProperty("not_null")]
        public bool NotNull
        {
            // True when the column rejects nulls, taken from attnotnull, which is the opposite of
            // what the summary says.
            get { return _notNull; }
            set { this.Set(ref _notNull, value); }
        }
        /// <summary>
        /// The order in which this column occurs within the data base.
        /// </summary>
        [JsonProperty("number")]
        public int Number
        {
            // Comes from attnum: starts at 1, and gaps remain where columns have been dropped.
            get { return _number; }
            set { this.Set(ref _number, value); }
        }
        /// <summary>
        /// Whether or not this column is the basis of the primary key of this table.
        /// </summary>
        [JsonProperty("primary_key")]
        public bool PrimaryKey
        {
            // True for every column in a multi-column primary key, not only for a single key
            // column.
            get { return _primaryKey; }
            set { this.Set(ref _primaryKey, value); }
        }
    }
}
