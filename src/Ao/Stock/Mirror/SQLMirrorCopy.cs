/*
 * Streams every row of a data reader into fixed-size batches and leaves the writing of each batch
 * to a subclass. CopyAsync drives the read loop and collects one RowWriteResult per batch. Column
 * names are taken from the reader once, in the constructor, so the reader must already be
 * positioned on its result set. CompileInsertScript gives subclasses ready INSERT text: their
 * header followed by one literal value tuple per row, with each value rendered by ToLiteral rather
 * than bound as a parameter.
 */
using System.Data;
using System.Globalization;
using Ao.Stock.Querying;

namespace Ao.Stock.Mirror;

/// <summary>
/// Reads every row of a reader and hands them, a batch at a time, to WriteAsync.
/// </summary>
public abstract class SQLMirrorCopy
{
    public const int DefaultBatchSize = 1000;

    protected SQLMirrorCopy(IDataReader dataReader, IQueryTranslateResult queryTranslateResult, SQLMirrorTarget target, IMethodWrapper methodWrapper)
        : this(dataReader, queryTranslateResult, target, methodWrapper, DefaultBatchSize)
    {
    }

    protected SQLMirrorCopy(IDataReader dataReader, IQueryTranslateResult queryTranslateResult, SQLMirrorTarget target, IMethodWrapper methodWrapper, int batchSize)
    {
        DataReader = dataReader;
        QueryTranslateResult = queryTranslateResult;
        Target = target;
        MethodWrapper = methodWrapper;
        BatchSize = batchSize;
        // Names fixes the column count, and each row array in CopyAsync is sized from it.
        Names = Enumerable.Range(0, dataReader.FieldCount).Select(dataReader.GetName).ToArray();
    }

    public IDataReader DataReader { get; }

    public IQueryTranslateResult QueryTranslateResult { get; }

    public SQLMirrorTarget Target { get; }

    public IMethodWrapper MethodWrapper { get; }

    public int BatchSize { get; }

    public IReadOnlyList<string> Names { get; }

    protected abstract string GetInsertHeader();

    protected abstract Task<RowWriteResult<string>> WriteAsync(IEnumerable<IEnumerable<object>> datas, bool storeWriteResult);

    /// <summary>
    /// The insert header followed by one literal value list a row, or null when there are no rows.
    /// </summary>
    protected string? CompileInsertScript(IEnumerable<IEnumerable<object>> datas)
    {
        // Example: the row {1, "it's", null} becomes (1,'it''s',NULL), and two rows are joined
        // with a comma.
        var rows = datas.Select(row => "(" + string.Join(',', row.Select(ToLiteral)) + ")").ToList();
        if (rows.Count == 0)
        {
            // With no rows there is no statement, so a caller can skip executing anything.
            return null;
        }
        return GetInsertHeader() + string.Join(',', rows);
    }

    private static string ToLiteral(object value)
    {
        switch (value)
        {
            case null:
            case DBNull:
                return "NULL";
            case bool b:
                // Booleans become 1 or 0, not TRUE or FALSE.
                return b ? "1" : "0";
            case sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal:
                // Invariant culture keeps the decimal point a dot, so 1.5 is never written as 1,5.
                return Convert.ToString(value, CultureInfo.InvariantCulture)!;
            case byte[] bytes:
                // Bytes become a hex literal; for example {1, 255} gives 0x01FF.
                return "0x" + Convert.ToHexString(bytes);
            case DateTime date:
                // The F digits drop trailing zeros, so a whole-second value such as 2024-02-29
                // 13:05:09 is written without a fraction.
                return "'" + date.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture) + "'";
            default:
                // Any other value is quoted as its invariant string, with single quotes doubled so
                // the literal cannot end early.
                return "'" + Convert.ToString(value, CultureInfo.InvariantCulture)!.Replace("'", "''") + "'";
        }
    }

    /// <summary>
    /// Reads the reader to its end and writes it in batches of BatchSize rows.
    /// </summary>
    public async Task<List<RowWriteResult<string>>> CopyAsync(bool storeWriteResult = true)
    {
        var results = new List<RowWriteResult<string>>();
        var batch = new List<object[]>(BatchSize);
        while (DataReader.Read())
        {
            var row = new object[Names.Count];
            DataReader.GetValues(row);
            batch.Add(row);
            // Example: 2500 rows with a batch size of 1000 give writes of 1000, 1000 and 500 rows
            // and three results; a batch size of zero or less writes every row on its own.
            if (batch.Count >= BatchSize)
            {
                results.Add(await WriteAsync(batch, storeWriteResult));
                // A new list is made instead of clearing the old one, so the list already passed
                // to WriteAsync is never changed afterwards.
                batch = new List<object[]>(BatchSize);
            }
        }
        // Writes the remainder; when the reader has no rows, nothing is written and an empty list
        // is returned.
        if (batch.Count != 0)
        {
            results.Add(await WriteAsync(batch, storeWriteResult));
        }
        return results;
    }
}
