namespace Ao.Stock.Querying;

/// <summary>
/// The base of the visitors that turn metadata into a query for one database.
/// </summary>
public abstract class DefaultMetadataVisitor<TContext>
{
}
