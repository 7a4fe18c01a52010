/*
 * Declares the writes for one table: clearing it, inserting rows given either as a column list
 * with value rows or as column-to-value maps, and upserting by key columns. Each write has a sync
 * and an async form. The adapter tests show that writes made after CreateOperationTransaction join
 * that transaction.
 */
using System.Data;

namespace Ao.Stock.Mirror;

/// <summary>
/// Writes rows to one table.
/// </summary>
public interface IOperationAdapter
{
    void Clear();

    Task ClearAsync();

    IOperationTransaction CreateOperationTransaction(IsolationLevel level);

    void Insert(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> values);

    void Insert(List<IDictionary<string, object>> datas);

    Task InsertAsync(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> values);

    Task InsertAsync(List<IDictionary<string, object>> datas);

    /// <summary>
    /// Options are optional here but must be passed to UpdateAsync; each result is a written row.
    /// </summary>
    List<UpdateResult> Update(IList<string> keys, IEnumerable<string> columns,
        IEnumerable<IEnumerable<object>> values, UpdateOptions? options = null);

    List<UpdateResult> Update(IList<string> keys, List<IDictionary<string, object>> datas,
        UpdateOptions? options = null);

    Task<List<UpdateResult>> UpdateAsync(IList<string> keys, IEnumerable<string> columns,
        IEnumerable<IEnumerable<object>> values, UpdateOptions options);

    Task<List<UpdateResult>> UpdateAsync(IList<string> keys, List<IDictionary<string, object>> datas,
        UpdateOptions options);
}
