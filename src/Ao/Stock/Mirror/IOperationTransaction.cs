namespace Ao.Stock.Mirror;

/// <summary>
/// A transaction over an adapter's writes; disposing it without a commit rolls them back.
/// </summary>
public interface IOperationTransaction : IDisposable
{
    Task CommitAsync();
}
