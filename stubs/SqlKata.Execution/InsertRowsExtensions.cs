// Stand-in for a member that SqlKata.Execution 2.2.0, the only version served, lacks: InsertAsync with a column
// list and rows. It builds the insert with SqlKata and hands it on to the package's own QueryFactory.
using System.Data;

namespace SqlKata.Execution;

public static class InsertRowsExtensions
{
    public static Task<int> InsertAsync(this Query query, IEnumerable<string> columns,
        IEnumerable<IEnumerable<object>> valuesCollection, IDbTransaction transaction = null, int? timeout = null)
    {
        return ((XQuery)query).QueryFactory.ExecuteAsync(query.AsInsert(columns, valuesCollection), transaction, timeout);
    }
}
