namespace Ao.Stock.Querying;

public interface IMethodWrapper
{
    /// <summary>
    /// The name quoted for its database.
    /// </summary>
    string Quto(string name);
}
