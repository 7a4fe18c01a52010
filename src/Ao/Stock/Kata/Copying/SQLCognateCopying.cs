/*
 * Copies each listed table by selecting all of its rows through the source's full table name. That
 * query goes to a mirror copy bound to the destination connection, which writes into the
 * destination's table of the same name. Tables are copied one after another, in the given order.
 */
using System.Collections.Generic;
using Ao.Stock.Mirror;
using System.Threading.Tasks;
using System.Threading;
using System.Data.Common;

namespace Ao.Stock.Kata.Copying
{


    public class SQLCognateCopying : SQLCopying
    {
        public SQLCognateCopying(ISQLDatabaseInfo source, ISQLDatabaseInfo destination) : base(source, destination)
        {
        }

        /// <summary>
        /// Virtual so a subclass can narrow the query. The default selects every column.
        /// </summary>
        protected virtual string GenerateQuerySql(ISQLDatabaseInfo info, string tableName)
        {
            return "SELECT * FROM " + info.CreateFullName(tableName);
        }

        protected override async Task CopyAsync(DbConnection sourceConn, DbConnection destConn, IEnumerable<string> tables, CancellationToken token)
        {
            foreach (var item in tables)
            {
                // Cancellation is checked only between tables, not during a table's copy.
                token.ThrowIfCancellationRequested();
                var sql = GenerateQuerySql(Source, item);
                await new SQLCognateMirrorCopy(destConn, sql, Destination.CreateFullName(item))
                {
                    CommandTimeout = CommandTimeout
                }.CopyAsync();
            }
        }
    }
}
