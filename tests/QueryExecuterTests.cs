/*
 * Tests KataSQLQueryExecuter: counting over grouped and summed queries against real rows, and
 * translating a query into SQL with numbered arguments without a server.
 */
using Ao.Stock.Mirror;
using SqlKata;
using SqlKata.Compilers;

namespace CMS.DataPersistence.SQL.Sqlkata.Tests;

public class QueryExecuterTests
{
    [Fact]
    public async Task GroupedCountGivesTheTotal()
    {
        using var connection = MariaDb.Connect(MariaDb.CreateDatabase());
        var adapter = new KataSQLOperationAdapter(connection, "items", new MySqlCompiler());
        await adapter.InsertAsync(new[] { "id", "name" }, new[] { new object[] { 1, "a" }, new object[] { 2, "a" }, new object[] { 3, "b" } });
        var executer = new KataSQLQueryExecuter(connection, new MySqlCompiler());

        // The groups are a (2 rows) and b (1 row); the expected 3 is the total across groups, not
        // the number of groups, 2.
        var count = await executer.CountAsync(new Query("items").Where("id", ">", 0).SelectRaw("COUNT(*)").GroupBy("name"), new QueryExecuteContext());

        Assert.Equal(3, count);

        await adapter.InsertAsync(new[] { "id", "name" }, new[] { new object[] { 2000000000, "c" }, new object[] { 2100000000, "c" } });
        // The ids sum to 1+2+3+2000000000+2100000000 = 4100000006, which is beyond the int range,
        // so the result relies on CountAsync returning a long.
        Assert.Equal(4100000006, await executer.CountAsync(new Query("items").AsSum("id"), new QueryExecuteContext()));
    }

    [Fact]
    public void TranslatesWithNumberedArguments()
    {
        // The connection is never opened, since translating needs no server.
        var executer = new KataSQLQueryExecuter(new MySqlConnector.MySqlConnection(), new MySqlCompiler());
        var query = new Query("items").Where("id", 5).Where("name", "a");

        var info = executer.GetQueryInfo(query, new QueryExecuteContext());

        // Arguments are named @p0, @p1 in the order of the Where calls.
        Assert.Equal("SELECT * FROM `items` WHERE `id` = @p0 AND `name` = @p1", info.QueryString);
        Assert.Equal(new Dictionary<string, object?> { ["@p0"] = 5, ["@p1"] = "a" }, info.Args);
        Assert.Equal("SELECT * FROM `items` WHERE `id` = ? AND `name` = ?", executer.ToQueryString(query, new QueryExecuteContext()));
    }
}
