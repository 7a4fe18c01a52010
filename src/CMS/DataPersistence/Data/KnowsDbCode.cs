/*
 * Matches a database kind name against fixed lowercase names, ignoring case, so "MariaDB" passes
 * IsMariaDB. MySQL and MariaDB are separate checks, and a null name matches none of them.
 */
namespace CMS.DataPersistence.Data;

/// <summary>
/// Tells database kinds by name, case ignored.
/// </summary>
public static class KnowsDbCode
{
    public static bool IsMysql(string name) => string.Equals(name, "mysql", StringComparison.OrdinalIgnoreCase);

    public static bool IsMariaDB(string name) => string.Equals(name, "mariadb", StringComparison.OrdinalIgnoreCase);

    public static bool IsSqlServer(string name) => string.Equals(name, "sqlserver", StringComparison.OrdinalIgnoreCase);

    public static bool IsSqlite(string name) => string.Equals(name, "sqlite", StringComparison.OrdinalIgnoreCase);

    public static bool IsPostgreSql(string name) => string.Equals(name, "postgresql", StringComparison.OrdinalIgnoreCase);
}
