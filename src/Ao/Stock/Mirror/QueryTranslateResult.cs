/*
 * Holds translated SQL text with its bound arguments; the one-argument constructor leaves Args
 * null, which means no arguments are bound.
 */
namespace Ao.Stock.Mirror;

public class QueryTranslateResult : IQueryTranslateResult
{
    public QueryTranslateResult(string queryString)
        : this(queryString, null)
    {
    }

    public QueryTranslateResult(string queryString, IReadOnlyDictionary<string, object?>? args)
    {
        QueryString = queryString;
        Args = args;
    }

    public string QueryString { get; }

    public IReadOnlyDictionary<string, object?>? Args { get; }
}
