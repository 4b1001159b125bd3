namespace WonkyOctoCat
{
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using WonkyOctoCat.Models;

    /// <summary>
    /// Holds only connection settings, never an open connection; each query opens its own
    /// connection from the current property values, so changing a property affects the next call
    /// only.
    /// </summary>
    public class Client : BaseNotify, IDisposable
    {

        private string _database;
        private string _password;
        private int _port;
        private string _server;
        private string _username;

        /// <summary>
        /// Create a new client for an instance of Postgres Server.
        /// </summary>
        /// <param name="database">The initial database name that will be used to connect to the server.</param>
        /// <param name="password">The password associated with the username.</param>
        /// <param name="port">This is the port that Postgres Server is running on.</param>
        /// <param name="server">This is the domain or ip address of the server where Postgres Server is available and not blocked by the firewall.</param>
        /// <param name="username">The username to use to connect.</param>
        public Client(string database, string password, int port, string server, string username)
        {
            Database = database;
            Password = password;
            Port = port;
            Server = server;
            Username = username;
        }

        /// <summary>
        /// The initial database name that will be used to connect to the server.
        /// </summary>
        public string Database
        {
            get { return _database; }
            set { this.Set(ref _database, value); }
        }

        /// <summary>
        /// The password associated with the username.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { this.Set(ref _password, value); }
        }

        /// <summary>
        /// This is the port that Postgres Server is running on.
        /// </summary>
        public int Port
        {
            get { return _port; }
            set { this.Set(ref _port, value); }
        }

        /// <summary>
        /// This is the domain or ip address of the server where Postgres Server is available and not blocked by the firewall.
        /// </summary>
        public string Server
        {
            get { return _server; }
            set { this.Set(ref _server, value); }
        }

        /// <summary>
        /// The username to use to connect.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set { this.Set(ref _username, value); }
        }

        /// <summary>
        /// The caller must dispose the returned reader: CloseConnection ties the connection's
        /// lifetime to the reader, and nothing else here ever closes it. When safe is true the
        /// query runs against the "postgres" database rather than Database, so it works even when
        /// the configured database does not exist.
        /// </summary>
        private DbDataReader GetReader(string query, bool safe = false, params NpgsqlParameter[] parameters)
        {
            var connection = GetConnection(safe);
            connection.Open();
            var command = new NpgsqlCommand(query, connection);
            foreach (var parameter in parameters)
                command.Parameters.Add(parameter);
            // If ExecuteReader throws, Npgsql closes the connection opened above, as
            // CloseConnection asks.
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Each key is a result column ordinal and each action receives that column's raw value, so
        /// a DBNull reaches the setter unchanged; setters cast or use "as", and a hard cast such as
        /// (bool) throws on DBNull.
        /// </summary>
        private void MapReaderToItem(Dictionary<int, Action<object>> setters, DbDataReader reader)
        {
            foreach (var set in setters)
                set.Value.Invoke(reader.GetValue(set.Key));
        }

        #region IPostgresClient

        /// <summary>
        /// Perform a basic CRUD operation without caring about the return type, such as a CREATE for a database or a USE command for 
        /// a specific database.
        /// </summary>
        /// <param name="script">The script to run against the current database.</param>
        public void Execute(string script)
        {
            // Opens a fresh connection to Database, never to "postgres"; the affected-row count is
            // discarded, so callers cannot tell how many rows changed.
            using (var connection = GetConnection())
            {
                connection.Open();
                var command = new NpgsqlCommand(script, connection);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Get all of the columns of the given table that is visible in the current database.
        /// The properties returned are the column number, name, data type, not null flag and primary key flag.
        /// </summary>
        /// <param name="tableName">The name of the table to fetch information from.</param>
        /// <returns>Returns a collection of "Column" items.</returns>
        public IEnumerable<Column> GetColumnList(string tableName)
        {
            var output = new List<Column>();
            // The table name is matched twice: by relname, and by casting to regclass in the
            // primary-key subquery. The cast throws when the name cannot be resolved, so an
            // unknown or empty name can fail instead of returning an empty list. Only tables
            // visible on the search path are matched, system columns with attnum <= 0 and dropped
            // columns are excluded, and DISTINCT plus ORDER BY a.attnum return each column once in
            // declaration order. quote_ident keeps the name's capitals for the cast, as relname
            // compares them.
            using (var reader = GetReader(@"
    SELECT DISTINCT
        a.attnum as number,
        a.attname as name,
        format_type(a.atttypid, a.atttypmod) as type,
        a.attnotnull as notnull,
        CASE WHEN EXISTS (
	        SELECT               
	            b.attname
	        FROM pg_index, pg_class, pg_attribute b, pg_namespace 
	        WHERE 
	            pg_class.oid = quote_ident(@tableName)::regclass AND 
	            indrelid = pg_class.oid AND 
	            pg_class.relnamespace = pg_namespace.oid AND 
	            b.attrelid = pg_class.oid AND 
	            b.attnum = any(pg_index.indkey)
	            AND indisprimary
	            AND a.attname = b.attname
        )
        THEN Cast('t' AS boolean)
        ELSE Cast('f' AS boolean)
        END AS primary_key
    FROM pg_class pgc, pg_attribute a 
    WHERE a.attnum > 0 AND pgc.oid = a.attrelid
        AND pg_table_is_visible(pgc.oid)
        AND NOT a.attisdropped
        AND pgc.relname = @tableName
    ORDER BY a.attnum;",
                false,
                new NpgsqlParameter("tableName", tableName ?? string.Empty)))
            {
                while (reader.Read())
                {
                    var item = new Column();
 
                    // Ordinals follow the SELECT list: 0 number, 1 name, 2 type, 3 notnull, 4
                    // primary_key. The number goes through ToString and int.Parse so any integer
                    // type the server returns for attnum is accepted.
                    var setters = new Dictionary<int, Action<object>>()
                {
                    [0] = value => { item.Number = int.Parse(value.ToString()); },
                    [1] = value => item.Name = value as string,
                    [2] = value => item.DataType = value as string,
                    [3] = value => item.NotNull = (bool)value,
                    [4] = value => item.PrimaryKey = (bool)value
                };

                    MapReaderToItem(setters, reader);
                    output.Add(item);
                }
            }

            return output;
        }

        /// <summary>
        /// Gets a connection using the current settings and optionally connects to the "postgres" database instead of the default database.
        /// </summary>
        /// <param name="safe">When true the "postgres" database is used instead of the configured database.</param>
        /// <returns>A new, unopened connection.</returns>
        public NpgsqlConnection GetConnection(bool safe = false)
        {
            // "postgres" is hard-coded, so safe mode needs that database to exist on the server.
            var db = safe ? "postgres" : Database;
            // The builder quotes each value, so a ';' or '=' in one stays part of that value.
            var connectionString = new NpgsqlConnectionStringBuilder { Host = Server, Port = Port, Database = db, Username = Username, Password = Password }.ConnectionString;
            return new NpgsqlConnection(connectionString);
        }

        /// <summary>
        /// Get all of the databases on the Server. 
        /// The only properties that will be returned will be d.datname, d.datistemplate, and d.datconnlimit.
        /// </summary>
        /// <param name="includeTemplates">Whether template databases are included.</param>
        /// <returns>Returns a collection of "Database" items.</returns>
        public IEnumerable<Database> GetDatabaseList(bool includeTemplates = false)
        {
            var output = new List<Database>();
            // Runs in safe mode because pg_database is a shared catalog that any database can
            // read, which lets databases be listed before the configured one exists.
            using (var reader = GetReader(includeTemplates ? StaticCommands.SELECT_DATABASES_WITH_TEMPLATES : StaticCommands.SELECT_DATABASES_NO_TEMPLATES, true))
            {
                while (reader.Read())
                {
                    var item = new Database();

                    var setters = new Dictionary<int, Action<object>>()
                {
                    [0] = value => item.Name = value as string,
                    [1] = value => item.IsTemplate = (bool?)value,
                    [2] = value => item.ConnectionLimit = (int)value == -1 ? double.PositiveInfinity : (int)value
                };
                    MapReaderToItem(setters, reader);
                    output.Add(item);
                }
            }

            return output;
        }

        /// <summary>
        /// Lists all non-PostgreSQL schemas within the selected database.
        /// </summary>
        /// <returns>Returns a collection of "Schema" items.</returns>
        public IEnumerable<Schema> GetSchemaList()
        {
            var output = new List<Schema>();
            // Runs against Database, so catalog_name is always that database;
            // information_schema.schemata lists only schemas the current user has some access to.
            using (var reader = GetReader(StaticCommands.SELECT_SCHEMAS))
            {
                while (reader.Read())
                {
                    var item = new Schema();

                    var setters = new Dictionary<int, Action<object>>()
                {
                    [0] = value => item.Catalog = value as string,
                    [1] = value => item.Name = value as string,
                    [2] = value => item.Owner = value as string
                };
                    MapReaderToItem(setters, reader);
                    output.Add(item);
                }
            }

            return output;
        }

        /// <summary>
        /// Get all of the tables for the given schema name, such as "public". 
        /// The only properties that will be returned will be table_catalog, table_schema, and table_name.
        /// </summary>
        /// <param name="schemaName">The schema name containing the tables.</param>
        /// <returns>Returns a collection of "Table" items.</returns>
        public IEnumerable<Table> GetTableList(string schemaName)
        {
            var output = new List<Table>();
            // A null schema name is replaced with an empty string and therefore matches nothing;
            // information_schema.tables also lists views.
            using (var reader = GetReader("SELECT table_catalog, table_schema, table_name FROM information_schema.tables WHERE table_schema = @schemaName ORDER BY table_name;", false, new NpgsqlParameter("schemaName", schemaName ?? string.Empty)))
            {
                while (reader.Read())
                {
                    var item = new Table();

                    var setters = new Dictionary<int, Action<object>>()
                {
                    [0] = value => item.Catalog = value as string,
                    [1] = value => item.Schema = value as string,
                    [2] = value => item.Name = value as string
                };
                    MapReaderToItem(setters, reader);
                    output.Add(item);
                }
            }

            return output;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dipose of the class and reset all class level variables.
        /// </summary>
        public void Dispose()
        {
            // Only clears the settings and raises a change notification for each one; it releases
            // no connections, and the object can be reconfigured and used again afterwards.
            Database = null;
            Password = null;
            Port = 0;
            Server = null;
            Username = null;
        }

        #endregion

    }

    public class StaticCommands
    {
        public const string SELECT_DATABASES_NO_TEMPLATES = "SELECT datname, datistemplate, datconnlimit FROM pg_database WHERE datistemplate = 'f' ORDER BY datname;";
        public const string SELECT_DATABASES_WITH_TEMPLATES = "SELECT datname, datistemplate, datconnlimit FROM pg_database ORDER BY datname;";
        public const string SELECT_SCHEMAS = "SELECT catalog_name, schema_name, schema_owner FROM information_schema.schemata WHERE schema_name NOT IN('information_schema') AND schema_name NOT LIKE 'pg_%' ORDER BY schema_name;";
        /// <summary>
        /// No method in this class uses this query; GetTableList filters by schema with its own
        /// query instead.
        /// </summary>
        public const string SELECT_TABLES = "SELECT table_catalog, table_schema, table_name FROM information_schema.tables ORDER BY table_name;";
    }
}
