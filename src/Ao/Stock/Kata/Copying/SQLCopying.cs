/*
 * Copies named tables from a source database into the same-named tables of a destination. Both
 * connections are opened first if closed, then each table is read with SELECT * on the source. The
 * open reader is handed to InternalSQLMirrorCopy, which writes it in batches to the destination
 * table. Each side's CreateFullName qualifies the table name for its own database.
 */
using System.Data;
using System.Data.Common;
using Ao.Stock.Mirror;
using SqlKata.Compilers;

namespace Ao.Stock.Kata.Copying;

/// <summary>
/// Copies each table's rows from the source connection into the same-named table of the
/// destination, in batches of INSERT … VALUES.
/// </summary>
public class SQLCopying
{
    public SQLCopying(ISQLDatabaseInfo source, ISQLDatabaseInfo destination)
    {
        Source = source;
        Destination = destination;
    }

    public ISQLDatabaseInfo Source { get; }

    public ISQLDatabaseInfo Destination { get; }

    public int? CommandTimeout { get; set; }

    public Task CopyAsync(IEnumerable<string> tables, CancellationToken token = default)
    {
        foreach (var connection in new[] { Source.Connection, Destination.Connection })
        {
            // Only a Closed state triggers Open; a connection in any other state is used as it is.
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
            }
        }
        return CopyAsync(Source.Connection, Destination.Connection, tables, token);
    }

    protected virtual async Task CopyAsync(DbConnection sourceConn, DbConnection destConn, IEnumerable<string> tables, CancellationToken token)
    {
        foreach (var item in tables)
        {
            // Cancellation is checked before each table and passed to the reader; the batch
            // writing itself is started without the token.
            token.ThrowIfCancellationRequested();
            var sql = "SELECT * FROM " + Source.CreateFullName(item);
            using var command = sourceConn.CreateCommand();
            command.CommandText = sql;
            if (CommandTimeout != null)
            {
                command.CommandTimeout = CommandTimeout.Value;
            }
            // This reader stays open until the table's copy ends, so the source connection is busy
            // during every destination write.
            using var reader = await command.ExecuteReaderAsync(token);
            var target = new SQLMirrorTarget(destConn, Destination.CreateFullName(item));
            // IsSqlServer is true only for a KataMethodWrapper whose compiler is a
            // SqlServerCompiler; any other wrapper gives false.
            await new InternalSQLMirrorCopy(reader, new QueryTranslateResult(sql), target, Destination.MethodWrapper)
            {
                IsSqlServer = Destination.MethodWrapper is KataMethodWrapper { Compiler: SqlServerCompiler }
            }.CopyAsync();
        }
    }
}
