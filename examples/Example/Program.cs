// A caller of the library: writes, upserts, counts and copies one table on the MariaDB named by MARIADB_CONNECTION.
using Ao.Stock.Kata;
using Ao.Stock.Kata.Copying;
using Ao.Stock.Mirror;
using CMS.DataPersistence.Data;
using CMS.DataPersistence.SQL.Sqlkata;
using MySqlConnector;
using SqlKata;
using SqlKata.Compilers;

// Fails at once when MARIADB_CONNECTION is unset, before any connection is attempted.
var connectionString = Environment.GetEnvironmentVariable("MARIADB_CONNECTION")
    ?? throw new InvalidOperationException("MARIADB_CONNECTION is not set");
using var connection = new MySqlConnection(connectionString);
connection.Open();
using (var command = connection.CreateCommand())
{
    // One multi-statement command drops and recreates the source and both copy databases, each
    // with an identical empty people table, so every run starts from empty tables.
    command.CommandText = string.Concat(new[] { "example_source", "example_copy1", "example_copy2" }.Select(database =>
        $"DROP DATABASE IF EXISTS {database}; CREATE DATABASE {database}; " +
        $"CREATE TABLE {database}.people (id INT PRIMARY KEY, name VARCHAR(50), city VARCHAR(50));"));
    command.ExecuteNonQuery();
}
// The adapter below is given the bare table name "people", so it has to resolve in example_source.
connection.ChangeDatabase("example_source");

var compiler = new MySqlCompiler();
var adapter = new KataSQLOperationAdapter(connection, "people", compiler);
var columns = new[] { "id", "name", "city" };
await adapter.InsertAsync(columns, new[] { new object[] { 1, "Ann", "Oslo" }, new object[] { 2, "Bob", "Rome" } });
Console.WriteLine("inserted 2 rows");

// Upsert keyed on id: row 1 matches what is stored, row 2 changes its city and row 3 is new; the
// adapter tests expect only the new and changed rows (2 and 3) back.
var updated = adapter.Update(new[] { "id" }, columns, new[] { new object[] { 1, "Ann", "Oslo" }, new object[] { 2, "Bob", "Paris" }, new object[] { 3, "Cy", "Lima" } });
Console.WriteLine("upserted: " + string.Join(", ", updated.Select(x => string.Join("/", x.Datas.Values))));

var executer = new KataSQLQueryExecuter(connection, compiler);
// The count query binds one argument, the 0 in the Where, so info.Args is expected to hold it and
// is dereferenced with the null-forgiving operator.
var countQuery = new Query("people").SelectRaw("COUNT(*)").Where("id", ">", 0);
var info = executer.GetQueryInfo(countQuery, new QueryExecuteContext());
Console.WriteLine($"count: {await executer.CountAsync(countQuery, new QueryExecuteContext())} by {info.QueryString} with " +
                  string.Join(", ", info.Args!.Select(x => $"{x.Key}={x.Value}")));

// The cast exposes Compiler; the visitor tests expect a MySqlCompiler for both "mysql" and
// "mariadb" names.
var visitor = (KataMetadataVisitor)new Provider("mariadb").GetMetadataVisitor(countQuery);
Console.WriteLine("visitor for mariadb: " + visitor.Compiler.GetType().Name);

var wrapper = new KataMethodWrapper(compiler);
// Source and destination share one connection here.
await new SQLCognateCopying(new SQLDatabaseInfo("example_source", connection, wrapper),
    new SQLDatabaseInfo("example_copy1", connection, wrapper)).CopyAsync(new[] { "people" });
// SQLCopying keeps a source reader open while it writes, so the destination gets its own
// connection; SQLCopying opens it, since it is still closed here.
using var secondConnection = new MySqlConnection(connectionString);
await new SQLCopying(new SQLDatabaseInfo("example_source", connection, wrapper),
    new SQLDatabaseInfo("example_copy2", secondConnection, wrapper)).CopyAsync(new[] { "people" });

// Both copies are read back on the first connection through database-qualified names.
foreach (var database in new[] { "example_copy1", "example_copy2" })
{
    using var command = connection.CreateCommand();
    command.CommandText = $"SELECT id, name, city FROM {database}.people ORDER BY id";
    using var reader = command.ExecuteReader();
    while (reader.Read())
    {
        Console.WriteLine($"{database}: {reader.GetInt32(0)} {reader.GetString(1)} {reader.GetString(2)}");
    }
}

/// <summary>
/// A minimal IDataSourceProvider carrying only the name that decides which metadata visitor is
/// built.
/// </summary>
record Provider(string Name) : IDataSourceProvider;
