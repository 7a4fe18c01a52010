/*
 * Runs SqlKata queries for the mirror layer by compiling each one with the configured compiler.
 * The compiled query is either executed on a connection to count rows, or returned as SQL text
 * with its parameters. The base class supplies the connection lookup, and FieldCount is only
 * stored here.
 */
using System.Data.Common;
using Ao.Stock.Mirror;
using SqlKata;
using SqlKata.Compilers;

namespace CMS.DataPersistence.SQL.Sqlkata;

public class KataSQLQueryExecuter(DbConnection dbConnection, Compiler compiler)
    : SQLQueryExecuter<Query>(dbConnection)
{
    public KataSQLQueryExecuter(DbConnection dbConnection, Compiler compiler, int fieldCount) : this(dbConnection,
        compiler)
    {
        // FieldCount is set only by this constructor and is not read in this class.
        FieldCount = fieldCount;
    }

    public Compiler Compiler { get; } = compiler;

    public int? FieldCount { get; set; }

    public override async Task<long> CountAsync(Query query, QueryExecuteContext context)
    {
        var sqlResult = Compiler.Compile(query);
        var dbConnection = GetDbConnection(query, context);
        using var command = dbConnection.CreateCommand(sqlResult.Sql, sqlResult.NamedBindings);
        using var reader = await command.ExecuteReaderAsync();
        long count = 0;
        // Rows are read synchronously after the async execute, and a query returning several rows,
        // such as a grouped count, yields their sum.
        while (reader.Read())
        {
            // The first column is read as any number up to 64 bits, e.g. COUNT's BIGINT, and summed as long.
            count += Convert.ToInt64(reader.GetValue(0));
        }

        return count;
    }

    public override IQueryTranslateResult GetQueryInfo(Query query, QueryExecuteContext context)
    {
        var sqlResult = Compiler.Compile(query);
        var parameters = new Dictionary<string, object?>();
        for (var i = 0; i < sqlResult.Bindings.Count; i++)
        {
            // Parameters are keyed by binding position, so two bindings become @p0 and @p1.
            parameters["@p" + i] = sqlResult.Bindings[i];
        }

        return new QueryTranslateResult(sqlResult.Sql, parameters);
    }

    protected override string? GetQueryString(Query query, QueryExecuteContext context)
    {
        var sqlResult = Compiler.Compile(query);
        return sqlResult.RawSql;
    }
}
