/*
 * Tests KataSQLOperationAdapter on a fresh items table for each test. It covers inserting in both
 * row forms and then clearing, upserting with and without options, and transaction commit and
 * rollback. Every check reads the whole table back through MariaDb.Rows.
 */
using System.Data;
using Ao.Stock.Mirror;
using SqlKata.Compilers;

namespace CMS.DataPersistence.SQL.Sqlkata.Tests;

public class OperationAdapterTests
{
    private static readonly string[] Columns = { "id", "name", "note", "created" };

    private static KataSQLOperationAdapter Adapter(out MySqlConnector.MySqlConnection connection)
    {
        // Each adapter gets its own new database, so no test sees another test's rows.
        connection = MariaDb.Connect(MariaDb.CreateDatabase());
        return new KataSQLOperationAdapter(connection, "items", new MySqlCompiler());
    }

    private static IDictionary<string, object> Row(int id, string name, string note) =>
        new Dictionary<string, object> { ["id"] = id, ["name"] = name, ["note"] = note, ["created"] = null };

    [Fact]
    public async Task InsertBothFormsThenClear()
    {
        var adapter = Adapter(out var connection);
        await adapter.InsertAsync(Columns, new[] { new object[] { 1, "a", null, null }, new object[] { 2, "b", null, null } });
        adapter.Insert(new List<IDictionary<string, object>> { Row(3, "c", "x") });
        Assert.Equal(new[] { "1|a|NULL|NULL", "2|b|NULL|NULL", "3|c|x|NULL" }, MariaDb.Rows(connection));

        await adapter.ClearAsync();
        Assert.Empty(MariaDb.Rows(connection));
    }

    [Fact]
    public void UpsertWithoutOptionsWritesOnlyNewAndChangedRows()
    {
        var adapter = Adapter(out var connection);
        adapter.Insert(new List<IDictionary<string, object>> { Row(1, "a", "x"), Row(2, "b", "y") });

        // Row 1 equals the stored row, row 2 changes its name and row 3 is new, so only ids 2 and
        // 3 are expected back.
        var results = adapter.Update(new[] { "id" }, new List<IDictionary<string, object>> { Row(1, "a", "x"), Row(2, "B", "y"), Row(3, "c", "z") });

        Assert.Equal(new object[] { 2, 3 }, results.Select(x => x.Datas["id"]));
        Assert.Equal(new[] { "1|a|x|NULL", "2|B|y|NULL", "3|c|z|NULL" }, MariaDb.Rows(connection));
    }

    [Fact]
    public async Task UpsertOptionsSkipUnknownKeysAndIgnoredColumns()
    {
        var adapter = Adapter(out var connection);
        adapter.Insert(new List<IDictionary<string, object>> { Row(1, "a", "x"), Row(2, "b", "y") });
        // With AddOrUpdate false, id 3 is skipped. Note is ignored both when comparing and when
        // updating, so row 1 is updated for its name only and keeps note x. Row 2 differs only in
        // note, so nothing is written for it.
        var options = new UpdateOptions
        {
            AddOrUpdate = false,
            KeyColumns = new[] { "id" },
            IgnoreComparer = new[] { "note" },
            IgnoreUpdates = new[] { "note" }
        };

        var results = await adapter.UpdateAsync(new[] { "id" },
            new List<IDictionary<string, object>> { Row(1, "A", "new"), Row(2, "b", "new"), Row(3, "c", "z") }, options);

        Assert.Equal(new object[] { 1 }, results.Select(x => x.Datas["id"]));
        Assert.Equal(new[] { "1|A|x|NULL", "2|b|y|NULL" }, MariaDb.Rows(connection));
    }

    [Fact]
    public async Task TransactionKeepsCommittedWritesAndRollsBackTheRest()
    {
        var adapter = Adapter(out var connection);
        using (var transaction = adapter.CreateOperationTransaction(IsolationLevel.ReadCommitted))
        {
            adapter.Insert(new List<IDictionary<string, object>> { Row(1, "a", null) });
            // The committed insert of row 1 must persist after the transaction is disposed.
            await transaction.CommitAsync();
        }
        // Disposed without a commit, so the upsert rolls back: row 1 stays "a" and row 2 never
        // appears.
        using (adapter.CreateOperationTransaction(IsolationLevel.ReadCommitted))
        {
            adapter.Update(new[] { "id" }, new List<IDictionary<string, object>> { Row(1, "A", null), Row(2, "b", null) });
        }
        // This insert runs after the disposal and outside any transaction, so row 3 persists.
        adapter.Insert(new List<IDictionary<string, object>> { Row(3, "c", null) });

        Assert.Equal(new[] { "1|a|NULL|NULL", "3|c|NULL|NULL" }, MariaDb.Rows(connection));
    }
}
