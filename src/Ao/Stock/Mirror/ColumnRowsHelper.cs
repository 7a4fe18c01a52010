namespace Ao.Stock.Mirror;

public static class ColumnRowsHelper
{
    /// <summary>
    /// One column-name-to-value map a row, the values taken in column order.
    /// </summary>
    public static List<IDictionary<string, object>> CastToMap(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> rows)
    {
        var names = columns.ToList();
        return rows.Select(row => (IDictionary<string, object>)names.Zip(row).ToDictionary(x => x.First, x => x.Second)).ToList();
    }
}
