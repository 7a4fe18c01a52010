namespace Ao.Stock.Mirror;

/// <summary>
/// One row that an upsert wrote, as column name to value.
/// </summary>
public class UpdateResult
{
    public IDictionary<string, object> Datas { get; set; }
}
