/*
 * Describes one database: its connection, how names are quoted and how tables are qualified.
 */
using System.Data.Common;
using Ao.Stock.Querying;

namespace Ao.Stock.Mirror;

public interface ISQLDatabaseInfo
{
    DbConnection Connection { get; }

    IMethodWrapper MethodWrapper { get; }

    string CreateFullName(string table);
}
