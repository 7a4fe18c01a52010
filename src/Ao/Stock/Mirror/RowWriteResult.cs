namespace Ao.Stock.Mirror;

/// <summary>
/// What one written batch did: the columns it wrote, the SQL it ran and the rows it affected.
/// </summary>
public class RowWriteResult<TKey>
{
    public static readonly RowWriteResult<TKey> Empty = new(Array.Empty<TKey>(), Array.Empty<IQueryTranslateResult>(), 0);

    public RowWriteResult(IReadOnlyList<TKey> keys, IReadOnlyList<IQueryTranslateResult> translateResults, int affectedRows)
    {
        Keys = keys;
        TranslateResults = translateResults;
        AffectedRows = affectedRows;
    }

    public IReadOnlyList<TKey> Keys { get; }

    public IReadOnlyList<IQueryTranslateResult> TranslateResults { get; }

    public int AffectedRows { get; }
}
