/*
 * Runs table-level delete, insert and upsert operations for one named table through SqlKata
 * queries on a shared connection, which the constructor opens if it is closed. A transaction begun
 * with CreateOperationTransaction is stored and passed to every later command until it ends, so
 * callers start it before the writes it should cover. Update first reads the stored rows matching
 * the given key values in one SELECT. It then splits the input into new rows, inserted in bulk,
 * and changed rows, sent as one compiled batch of UPDATEs. The async update overloads run the
 * synchronous path and wrap its result.
 */
using System.Data;
using System.Data.Common;
using Ao.Stock.Kata;
using Ao.Stock.Mirror;
using Dapper;
using SqlKata.Compilers;
using SqlKata.Execution;
using SqlKata;

namespace CMS.DataPersistence.SQL.Sqlkata;

public class KataSQLOperationAdapter : IOperationAdapter
{
    public KataSQLOperationAdapter(DbConnection dbConnection, string tableName, Compiler compiler)
    {
        DbConnection = dbConnection;
        TableName = tableName;
        Compiler = compiler;
        // The factory shares this connection and compiler, so every query here runs on the same
        // connection that transactions are begun on.
        QueryFactory = new QueryFactory(dbConnection, compiler);
        EnsureOpen();
    }

    public Compiler Compiler { get; set; }

    public DbConnection DbConnection { get; }
    public string TableName { get; }
    public QueryFactory QueryFactory { get; }

    // The transaction that CreateOperationTransaction began; commands carry it until it is committed or
    // disposed, when its Connection turns null.
    private IDbTransaction? transaction;
    /// <summary>
    /// Gives null once the stored transaction has ended, so later commands run without a
    /// transaction instead of carrying a finished one.
    /// </summary>
    private IDbTransaction? ActiveTransaction => transaction?.Connection == null ? null : transaction;

    public void EnsureOpen()
    {
        // Opens only from Closed; any other state is left as it is.
        if (DbConnection.State == ConnectionState.Closed)
        {
            DbConnection.Open();
        }
    }

    public void Clear()
    {
        // The query has no WHERE, so every row of the table is deleted.
        QueryFactory.Query(TableName).Delete(ActiveTransaction);
    }

    public Task ClearAsync()
    {
        return QueryFactory.Query(TableName).DeleteAsync(ActiveTransaction);
    }

    public IOperationTransaction CreateOperationTransaction(IsolationLevel level)
    {
        // Replaces any earlier reference, so only the latest transaction is attached to later
        // commands.
        transaction = DbConnection.BeginTransaction(level);
        return new OperationTransaction(transaction);
    }

    public void Insert(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> values)
    {
        QueryFactory.Query(TableName).Insert(columns, values, ActiveTransaction);
    }

    public void Insert(List<IDictionary<string, object>> datas)
    {
        // Column names come from the first row and each row's Values are taken in its own order,
        // so all rows need the same keys in the same order; an empty list throws at datas[0].
        QueryFactory.Query(TableName).Insert(datas[0].Keys, datas.Select(x => x.Values), ActiveTransaction);
    }

    public Task InsertAsync(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> values)
    {
        return QueryFactory.Query(TableName).InsertAsync(columns, values, ActiveTransaction);
    }

    public Task InsertAsync(List<IDictionary<string, object>> datas)
    {
        return QueryFactory.Query(TableName).InsertAsync(datas[0].Keys, datas.Select(x => x.Values), ActiveTransaction);
    }

    public List<UpdateResult> Update(IList<string> keys, IEnumerable<string> columns,
        IEnumerable<IEnumerable<object>> values, UpdateOptions? options = null)
    {
        var rows = ColumnRowsHelper.CastToMap(columns, values);
        return Update(keys, rows, options);
    }

    /// <summary>
    /// Compares two rows, skipping values under ignoreKeys; e.g. {Id:1, Name:"a", Stamp:3} and
    /// {Id:1, Name:"a", Stamp:4} with Stamp ignored are equal.
    /// </summary>
    private static bool MapEquals(IDictionary<string, object> map1, IDictionary<string, object> map2,
        IEnumerable<string> ignoreKeys)
    {
        if (map1.Count != map2.Count)
        {
            return false;
        }

        foreach (var key in map1.Keys)
        {
            // An ignored key may be missing from map2, though the equal Count still counts it.
            if (!ignoreKeys.Contains(key) && !map2.Keys.Contains(key))
            {
                return false;
            }
        }

        foreach (var kv in map1)
        {
            // Short-circuiting means map2 is indexed only for keys that are not ignored, which the
            // first loop showed exist there; object.Equals makes a boxed int 1 and long 1L
            // unequal.
            if (!ignoreKeys.Contains(kv.Key) && !Equals(kv.Value, map2[kv.Key]))
            {
                return false;
            }
        }

        return true;
    }

    public List<UpdateResult> Update(IList<string> keys, List<IDictionary<string, object>> datas,
        UpdateOptions? options = null)
    {
        // create a query find exists data
        var queryForFind = QueryFactory.Query(TableName);
        foreach (var data in datas)
        {
            var keyValues = (from x in keys select new KeyValuePair<string, object>(x, data[x])).ToList();
            // For keys [Id, Lang] and a row with Id 5 and Lang "en", this builds Id = 5 AND Lang =
            // "en"; each row's group is ORed onto the finder, so one SELECT covers all rows.
            var orQuery = keyValues.Aggregate(new Query(), (current, keyValue) => current.Where(keyValue.Key, keyValue.Value));
            queryForFind = queryForFind.Or().Where(_ => orQuery);
        }

        // these are the data exists
        var existsData = queryForFind.Get(ActiveTransaction);

        // combine keys into  data map
        var existsMaps = new Dictionary<DynamicRowKey, IDictionary<string, object>>();
        foreach (var existsDatum in existsData)
        {
            // Each fetched row is read as a column-name map so its key values can be taken by
            // name.
            var data = (IDictionary<string, object>)existsDatum;
            var rowKeys = new object[keys.Count];
            for (var i = 0; i < keys.Count; i++)
            {
                rowKeys[i] = data[keys[i]];
            }

            // If two stored rows share key values, the later one overwrites the earlier.
            existsMaps[new DynamicRowKey(rowKeys)] = data;
        }

        // AddOrUpdate defaults to true; when false, rows without a stored match are neither
        // inserted nor reported.
        var addOrUpdate = options?.AddOrUpdate ?? true;
        var ignoreComparer = options?.IgnoreComparer ?? Array.Empty<string>();
        var addRows = new List<IDictionary<string, object>>();
        var updateInfos = new List<DynamicUpdateInfo>();
        // Only inserted rows and changed rows appear in the results; unchanged matches are left
        // out.
        var updateResults = new List<UpdateResult>();
        foreach (var data in datas)
        {
            var rowKeys = new object[keys.Count];
            for (var i = 0; i < keys.Count; i++)
            {
                rowKeys[i] = data[keys[i]];
            }

            // if condition equals then update else add
            if (existsMaps.TryGetValue(new DynamicRowKey(rowKeys), out var originData))
            {
                // existing data, update only when changed
                if (!MapEquals(originData, data, ignoreComparer))
                {
                    // Origin keeps the stored values so the UPDATE can target the row by what is
                    // in the table now.
                    updateInfos.Add(new DynamicUpdateInfo
                    {
                        Data = data,
                        Origin = originData
                    });
                    updateResults.Add(new UpdateResult()
                    {
                        Datas = data
                    });
                }
            }
            else if (addOrUpdate)
            {
                addRows.Add(data);
                updateResults.Add(new UpdateResult()
                {
                    Datas = data
                });
            }
        }

        // bulk insert data
        if (addRows.Count != 0)
        {
            // Insert columns come from the first new row, so all new rows need the same keys in
            // the same order.
            QueryFactory.Query(TableName).Insert(addRows[0].Keys, addRows.Select(x => x.Values), ActiveTransaction);
        }

        // bulk update with multiple result
        if (updateInfos.Count != 0)
        {
            var multipleQueries = new List<Query>(updateInfos.Count);
            foreach (var item in updateInfos.Where(x => x.Data != null && x.Origin != null))
            {
                // The SET list is the row's columns minus KeyColumns and IgnoreUpdates; e.g. a row
                // {Id, Name, Created} with KeyColumns [Id] and IgnoreUpdates [Created] updates
                // only Name.
                var eachColumns = item.Data.Keys.Except(options?.KeyColumns ?? Array.Empty<string>())
                    .Except(options?.IgnoreUpdates ?? Array.Empty<string>());
                var eachQuery = new Query().From(TableName);

                // The WHERE uses options.KeyColumns with stored values, or the keys argument when
                // KeyColumns is not given.
                foreach (var column in options?.KeyColumns ?? keys)
                {
                    eachQuery = eachQuery.Where(column, item.Origin[column]);
                }

                eachQuery = eachQuery.AsUpdate(eachColumns, eachColumns.Select(x => item.Data[x]));
                multipleQueries.Add(eachQuery);
            }

            // execute bulk update
            var sqlResult = Compiler.Compile(multipleQueries);
            QueryFactory.Connection.Execute(sqlResult.Sql, sqlResult.NamedBindings, ActiveTransaction, commandTimeout: 30);
        }

        return updateResults;
    }

    public Task<List<UpdateResult>> UpdateAsync(IList<string> keys, IEnumerable<string> columns,
        IEnumerable<IEnumerable<object>> values, UpdateOptions options)
    {
        var rows = ColumnRowsHelper.CastToMap(columns, values);
        // Runs synchronously; the returned task is already complete.
        return Task.FromResult(Update(keys, rows, options));
    }

    public Task<List<UpdateResult>> UpdateAsync(IList<string> keys, List<IDictionary<string, object>> datas,
        UpdateOptions options)
    {
        // Rows are rebuilt from the first row's keys and each row's values, so key order must
        // match across rows; an empty list throws at datas[0].
        return Task.FromResult(Update(keys, datas[0].Keys, datas.Select(x => x.Values), options));
    }

    internal class OperationTransaction : IOperationTransaction
    {
        public IDbTransaction Transaction;

        public OperationTransaction(IDbTransaction transaction)
        {
            Transaction = transaction;
        }

        public Task CommitAsync()
        {
            // Commits synchronously; the task is already complete when returned.
            Transaction.Commit();

            return Task.CompletedTask;
        }


        public void Dispose()
        {
            Transaction.Dispose();
        }
    }
}
