using System.Data.Common;

namespace Ao.Stock.Mirror;

/// <summary>
/// Copies on one connection with a single INSERT INTO target followed by the source query.
/// </summary>
public class SQLCognateMirrorCopy
{
    public SQLCognateMirrorCopy(DbConnection connection, string sourceSql, string targetNamed)
    {
        Connection = connection;
        SourceSql = sourceSql;
        TargetNamed = targetNamed;
    }

    public DbConnection Connection { get; }

    public string SourceSql { get; }

    public string TargetNamed { get; }

    public int? CommandTimeout { get; set; }

    public Task<int> CopyAsync()
    {
        return Connection.ExecuteNonQueryAsync("INSERT INTO " + TargetNamed + " " + SourceSql, CommandTimeout);
    }
}
