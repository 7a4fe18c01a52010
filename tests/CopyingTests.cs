/*
 * Tests both copy strategies on MariaDB. A source seeded with two rows, holding a quote, nulls and
 * a datetime, is copied into a fresh database and compared as text rows.
 */
using Ao.Stock.Kata;
using Ao.Stock.Kata.Copying;
using Ao.Stock.Mirror;
using SqlKata.Compilers;

namespace CMS.DataPersistence.SQL.Sqlkata.Tests;

public class CopyingTests
{
    private static readonly KataMethodWrapper Wrapper = new(new MySqlCompiler());

    private static string SeededDatabase()
    {
        var database = MariaDb.CreateDatabase();
        using var connection = MariaDb.Connect(database);
        new KataSQLOperationAdapter(connection, "items", new MySqlCompiler()).Insert(new[] { "id", "name", "note", "created" },
            new[] { new object[] { 1, "it's", null, new DateTime(2024, 2, 29, 13, 5, 9) }, new object[] { 2, "b", "n", null } });
        return database;
    }

    /// <summary>
    /// MariaDb.Rows formats dates through the invariant culture, which gives month/day/year, so the
    /// seeded 2024-02-29 13:05:09 reads back as 02/29/2024 13:05:09.
    /// </summary>
    private static readonly string[] Expected = { "1|it's|NULL|02/29/2024 13:05:09", "2|b|n|NULL" };

    [Fact]
    public async Task CognateCopyingCopiesBetweenDatabasesOnOneServer()
    {
        var source = SeededDatabase();
        var destination = MariaDb.CreateDatabase();
        // This connection has no default database, so the copy relies on qualified names, and the
        // rows are read from destination + ".items".
        using var connection = MariaDb.Connect();

        await new SQLCognateCopying(new SQLDatabaseInfo(source, connection, Wrapper), new SQLDatabaseInfo(destination, connection, Wrapper))
            .CopyAsync(new[] { "items" });

        Assert.Equal(Expected, MariaDb.Rows(connection, destination + ".items"));
    }

    [Fact]
    public async Task CopyingCopiesAcrossTwoConnections()
    {
        var source = SeededDatabase();
        var destination = MariaDb.CreateDatabase();
        using var sourceConnection = MariaDb.Connect(source);
        // Each side gets its own connection, and the destination connection defaults to the
        // destination database, so Rows can use the bare items table.
        using var destinationConnection = MariaDb.Connect(destination);

        await new SQLCopying(new SQLDatabaseInfo(source, sourceConnection, Wrapper), new SQLDatabaseInfo(destination, destinationConnection, Wrapper))
            .CopyAsync(new[] { "items" });

        Assert.Equal(Expected, MariaDb.Rows(destinationConnection));
    }
}
