/*
 * Test helper for the MariaDB named by MARIADB_CONNECTION. Connect opens a connection, optionally
 * defaulting to a database. CreateDatabase makes a uniquely named database holding an items table.
 * Rows reads a table back as pipe-joined strings for exact comparison.
 */
using MySqlConnector;

namespace CMS.DataPersistence.SQL.Sqlkata.Tests;

/// <summary>
/// Opens connections to the throwaway MariaDB that scripts/with-mariadb.sh starts, and makes fresh databases on it.
/// </summary>
static class MariaDb
{
    public static MySqlConnection Connect(string? database = null)
    {
        var text = Environment.GetEnvironmentVariable("MARIADB_CONNECTION");
        Assert.False(string.IsNullOrEmpty(text), "MARIADB_CONNECTION is not set: run the tests through scripts/with-mariadb.sh");
        // A null database becomes an empty Database setting, so the connection has no default and
        // queries need qualified names.
        var connection = new MySqlConnection(new MySqlConnectionStringBuilder(text) { Database = database ?? "" }.ConnectionString);
        connection.Open();
        return connection;
    }

    /// <summary>
    /// A new database holding an empty table items(id, name, note, created).
    /// </summary>
    public static string CreateDatabase()
    {
        // The "t" prefix and the 32 hex digits of the N format give a name that starts with a
        // letter, needs no quoting and differs on every call.
        var database = "t" + Guid.NewGuid().ToString("N");
        using var connection = Connect();
        using var command = connection.CreateCommand();
        command.CommandText = $"CREATE DATABASE {database}; CREATE TABLE {database}.items (id INT PRIMARY KEY, " +
                              "name VARCHAR(50) NULL, note VARCHAR(50) NULL, created DATETIME NULL)";
        command.ExecuteNonQuery();
        return database;
    }

    public static List<string> Rows(MySqlConnection connection, string table = "items")
    {
        using var command = connection.CreateCommand();
        command.CommandText = $"SELECT id, name, note, created FROM {table} ORDER BY id";
        using var reader = command.ExecuteReader();
        var rows = new List<string>();
        while (reader.Read())
        {
            // Always reads exactly four columns; null values become "NULL" and every other value
            // is converted with the invariant culture.
            rows.Add(string.Join("|", Enumerable.Range(0, 4).Select(i => reader.IsDBNull(i) ? "NULL" : Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
        }
        return rows;
    }
}
