using System.Data.Common;
using Ao.Stock.Querying;

namespace Ao.Stock.Mirror;

/// <summary>
/// One database on a connection; full names are the quoted database and table joined by a dot.
/// </summary>
public class SQLDatabaseInfo : ISQLDatabaseInfo
{
    public SQLDatabaseInfo(string database, DbConnection connection, IMethodWrapper methodWrapper)
    {
        Database = database;
        Connection = connection;
        MethodWrapper = methodWrapper;
    }

    public string Database { get; }

    public DbConnection Connection { get; }

    public IMethodWrapper MethodWrapper { get; }

    public string CreateFullName(string table)
    {
        return MethodWrapper.Quto(Database) + "." + MethodWrapper.Quto(table);
    }
}
