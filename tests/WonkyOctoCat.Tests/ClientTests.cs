/*
 * Integration tests of Client against a real PostgreSQL server. ServerFixture is shared by all
 * tests of ClientTests through IClassFixture: it creates a database with a unique name, a second
 * schema and known tables once, and its Dispose drops that database. Each test gets a new Client
 * pointed at that database, so a changed property such as Password does not carry over. The tests
 * check the listing methods, Execute, GetConnection and Dispose against that known content.
 */
namespace WonkyOctoCat.Tests
{
    using Npgsql;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Xunit;

    /// <summary>
    /// Makes a database of its own on the server that PGHOST, PGPORT, PGUSER and PGPASSWORD name,
    /// with tables in public and in a second schema, and drops it at the end.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            // A GUID in "N" form has no hyphens, so the name stays a plain identifier, and
            // parallel runs do not collide.
            Name = "wonky_" + Guid.NewGuid().ToString("N");
            // Created through the postgres database, because a database cannot be created from
            // inside itself; the limit of 7 is checked later.
            NewClient("postgres").Execute($"CREATE DATABASE \"{Name}\" CONNECTION LIMIT 7;");
            NewClient(Name).Execute(@"
CREATE SCHEMA extra;
CREATE TABLE public.orders (id integer NOT NULL, line integer NOT NULL, obsolete integer, note varchar(40), PRIMARY KEY (id, line));
ALTER TABLE public.orders DROP COLUMN obsolete;
CREATE TABLE public.customers (id integer PRIMARY KEY);
CREATE TABLE public.""orderLines"" (id integer PRIMARY KEY);
CREATE TABLE extra.audit (entry text);");
        }

        public string Name { get; }

        /// <summary>
        /// PGPORT must be a number if set, or int.Parse throws; PGPASSWORD has no default and may
        /// be null.
        /// </summary>
        public static Client NewClient(string database)
        {
            return new Client(database,
                Environment.GetEnvironmentVariable("PGPASSWORD"),
                int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432"),
                Environment.GetEnvironmentVariable("PGHOST") ?? "localhost",
                Environment.GetEnvironmentVariable("PGUSER") ?? "postgres");
        }

        public void Dispose()
        {
            // Pooled connections to the test database would stay open; clearing the pools, and
            // FORCE ending any remaining sessions, lets the drop go ahead.
            NpgsqlConnection.ClearAllPools();
            NewClient("postgres").Execute($"DROP DATABASE \"{Name}\" WITH (FORCE);");
        }
    }

    public class ClientTests : IClassFixture<ServerFixture>
    {
        private readonly Client _client;
        private readonly string _database;

        public ClientTests(ServerFixture server)
        {
            _database = server.Name;
            // A new client per test instance, so a changed setting in one test does not reach the
            // others.
            _client = ServerFixture.NewClient(server.Name);
        }

        [Fact]
        public void GetDatabaseList_ListsTemplatesOnlyWhenAsked()
        {
            var databases = _client.GetDatabaseList().ToList();
            var ours = Assert.Single(databases, d => d.Name == _database);
            Assert.False(ours.IsTemplate);
            // ConnectionLimit is a double; the limit of 7 set at creation comes back as 7.0.
            Assert.Equal(7.0, ours.ConnectionLimit);
            // Without an argument, template databases are left out.
            Assert.DoesNotContain(databases, d => d.Name == "template1");

            var template = Assert.Single(_client.GetDatabaseList(true), d => d.Name == "template1");
            Assert.True(template.IsTemplate);
            // template1 has no connection limit, reported as PositiveInfinity.
            Assert.Equal(double.PositiveInfinity, template.ConnectionLimit);
        }

        [Fact]
        public void GetSchemaList_ListsTheUserSchemasOfTheDatabase()
        {
            var schemas = _client.GetSchemaList().ToList();
            // An exact list, so system schemas such as pg_catalog and information_schema must not
            // be included, and the names come back sorted.
            Assert.Equal(new[] { "extra", "public" }, schemas.Select(s => s.Name));
            Assert.All(schemas, s => Assert.Equal(_database, s.Catalog));
            Assert.All(schemas, s => Assert.False(string.IsNullOrEmpty(s.Owner)));
        }

        [Fact]
        public void GetTableList_ListsTheTablesOfOneSchema()
        {
            var tables = _client.GetTableList("public").ToList();
            Assert.Equal(new[] { "customers", "orderLines", "orders" }, tables.Select(t => t.Name));
            Assert.All(tables, t => Assert.Equal("public", t.Schema));
            Assert.All(tables, t => Assert.Equal(_database, t.Catalog));
            Assert.Contains(_client.GetTableList("extra"), t => t.Name == "audit");
        }

        [Fact]
        public void GetColumnList_GivesColumnsInOrderWithTypesAndKeys()
        {
            // Only the table name is passed, with no schema.
            var columns = _client.GetColumnList("orders").ToList();
            Assert.Equal(new[] { 1, 2, 4 }, columns.Select(c => c.Number));
            Assert.Equal(new[] { "id", "line", "note" }, columns.Select(c => c.Name));
            // varchar(40) is reported in the server's long form, "character varying(40)".
            Assert.Equal(new[] { "integer", "integer", "character varying(40)" }, columns.Select(c => c.DataType));
            Assert.Equal(new[] { true, true, false }, columns.Select(c => c.NotNull));
            // Both columns of the composite key (id, line) are marked as primary key.
            Assert.Equal(new[] { true, true, false }, columns.Select(c => c.PrimaryKey));
            // A name with capitals is matched as it is, not folded to lower case.
            Assert.True(Assert.Single(_client.GetColumnList("orderLines")).PrimaryKey);
        }

        [Fact]
        public void Execute_RunsTheScriptInTheConfiguredDatabase()
        {
            // The new table must show up in the per-class database, not in postgres.
            _client.Execute("CREATE TABLE extra.executed (id integer);");
            Assert.Contains(_client.GetTableList("extra"), t => t.Name == "executed");
        }

        [Fact]
        public void GetConnection_SafeTargetsPostgres()
        {
            // GetConnection(true) connects to the postgres database instead of the configured one.
            Assert.Equal("postgres", CurrentDatabase(_client.GetConnection(true)));
            Assert.Equal(_database, CurrentDatabase(_client.GetConnection()));
            // A ';' or '=' in a value stays inside that value.
            _client.Password = "pa;ss=word";
            // Reading the connection string back yields the password unchanged, so values are
            // escaped when the string is built.
            Assert.Equal("pa;ss=word", new NpgsqlConnectionStringBuilder(_client.GetConnection().ConnectionString).Password);
        }

        [Fact]
        public void Dispose_ClearsTheSettingsAndRaisesOnlyForChanges()
        {
            // A client that is never connected, so Dispose needs no server.
            var client = new Client(_database, "secret", 5432, "localhost", "postgres");
            var changed = new List<string>();
            client.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            client.Dispose();
            // The second Dispose finds every value already cleared and must raise nothing, so each
            // name appears only once.
            client.Dispose();

            // One PropertyChanged per setting, in this order.
            Assert.Equal(new[] { "Database", "Password", "Port", "Server", "Username" }, changed);
            Assert.Null(client.Database);
            Assert.Null(client.Password);
            Assert.Equal(0, client.Port);
            Assert.Null(client.Server);
            Assert.Null(client.Username);
        }

        [Fact]
        public void GetColumnList_UnknownTableThrows()
        {
            // Assert.Throws only sees the exception if GetColumnList runs its query when called,
            // not when the result is enumerated later.
            Assert.Throws<PostgresException>(() => _client.GetColumnList("no_such_table"));
        }

        [Fact]
        public void GetTableList_NullSchemaListsNothing()
        {
            // A null schema gives an empty result rather than an error.
            Assert.Empty(_client.GetTableList(null));
        }

        private static object CurrentDatabase(NpgsqlConnection connection)
        {
            // The using disposes the connection it was given, so callers pass a new one each time.
            using (connection)
            {
                connection.Open();
                // ExecuteScalar returns object, which is why the helper returns object and the
                // asserts compare it to strings.
                return new NpgsqlCommand("SELECT current_database();", connection).ExecuteScalar();
            }
        }
    }
}
