namespace Ao.Stock.Mirror;

public class UpdateOptions
{
    /// <summary>
    /// When false, rows whose key is not stored are skipped instead of inserted.
    /// </summary>
    public bool AddOrUpdate { get; set; } = true;

    /// <summary>
    /// Columns left out when a stored row is compared with an incoming one.
    /// </summary>
    public IEnumerable<string>? IgnoreComparer { get; set; }

    /// <summary>
    /// Columns that find the stored row to update.
    /// </summary>
    public IEnumerable<string>? KeyColumns { get; set; }

    /// <summary>
    /// Columns that an update leaves at their stored values.
    /// </summary>
    public IEnumerable<string>? IgnoreUpdates { get; set; }
}
