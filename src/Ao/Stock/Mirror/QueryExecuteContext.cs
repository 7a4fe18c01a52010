namespace Ao.Stock.Mirror;

/// <summary>
/// The context handed along with a query to an executer.
/// </summary>
public class QueryExecuteContext
{
}
