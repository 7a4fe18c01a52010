namespace Ao.Stock.Querying;

/// <summary>
/// The context that a metadata visitor works in.
/// </summary>
public class DefaultQueryContext
{
}
