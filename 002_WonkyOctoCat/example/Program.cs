namespace WonkyOctoCat.Example
{
    using System;

    /// <summary>
    /// Lists the databases of the server that PGHOST, PGPORT, PGUSER and PGPASSWORD name, then the
    /// schemas and tables of the database given as first argument and the columns of the table
    /// given as second argument.
    /// Usage: dotnet run --project 002_WonkyOctoCat/example -- DATABASE TABLE
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var client = new Client(args.Length > 0 ? args[0] : "postgres",
                Environment.GetEnvironmentVariable("PGPASSWORD"),
                int.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432"),
                Environment.GetEnvironmentVariable("PGHOST") ?? "localhost",
                Environment.GetEnvironmentVariable("PGUSER") ?? "postgres");

            foreach (var database in client.GetDatabaseList())
                Console.WriteLine("database {0} (connection limit {1})", database.Name, database.ConnectionLimit);
            if (args.Length == 0)
                return;

            foreach (var schema in client.GetSchemaList())
            {
                Console.WriteLine("schema {0}.{1} (owner {2})", schema.Catalog, schema.Name, schema.Owner);
                foreach (var table in client.GetTableList(schema.Name))
                    Console.WriteLine("  table {0}", table.Name);
            }
            if (args.Length == 1)
                return;

            foreach (var column in client.GetColumnList(args[1]))
                Console.WriteLine("column {0} {1} {2}{3}{4}", column.Number, column.Name, column.DataType,
                    column.NotNull ? " not null" : "", column.PrimaryKey ? " primary key" : "");
        }
    }
}
