/*
 * Base for executers that count and translate queries of type TQuery against one DbConnection.
 * Subclasses supply the count, the SQL with its arguments, and plain SQL text. GetDbConnection
 * returns the stored connection unless a subclass overrides it.
 */
using System.Data.Common;

namespace Ao.Stock.Mirror;

public abstract class SQLQueryExecuter<TQuery>
{
    protected SQLQueryExecuter(DbConnection dbConnection)
    {
        DbConnection = dbConnection;
    }

    public DbConnection DbConnection { get; }

    protected virtual DbConnection GetDbConnection(TQuery query, QueryExecuteContext context)
    {
        return DbConnection;
    }

    public abstract Task<long> CountAsync(TQuery query, QueryExecuteContext context);

    public abstract IQueryTranslateResult GetQueryInfo(TQuery query, QueryExecuteContext context);

    /// <summary>
    /// The SQL text of the query, as the executer translates it.
    /// </summary>
    public string? ToQueryString(TQuery query, QueryExecuteContext context)
    {
        // The query executer tests expect this text to use ? placeholders, while GetQueryInfo
        // names them @p0, @p1.
        return GetQueryString(query, context);
    }

    protected abstract string? GetQueryString(TQuery query, QueryExecuteContext context);
}
