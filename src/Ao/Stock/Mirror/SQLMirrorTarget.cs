using System.Data.Common;

namespace Ao.Stock.Mirror;

/// <summary>
/// Where copied rows go: the connection and the table's full, quoted name.
/// </summary>
public class SQLMirrorTarget
{
    public SQLMirrorTarget(DbConnection connection, string named)
    {
        Connection = connection;
        Named = named;
    }

    public DbConnection Connection { get; }

    public string Named { get; }
}
