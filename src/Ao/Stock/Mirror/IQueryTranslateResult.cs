namespace Ao.Stock.Mirror;

/// <summary>
/// A translated query: its SQL text and the arguments it binds, null when it binds none.
/// </summary>
public interface IQueryTranslateResult
{
    string QueryString { get; }

    IReadOnlyDictionary<string, object?>? Args { get; }
}
