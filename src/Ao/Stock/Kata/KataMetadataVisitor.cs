/*
 * Pairs a SqlKata query with the compiler of one database kind. Each of the four factory methods
 * builds a new compiler for MySQL, SQL Server, SQLite or PostgreSQL.
 */
using Ao.Stock.Querying;
using SqlKata;
using SqlKata.Compilers;

namespace Ao.Stock.Kata;

/// <summary>
/// Holds a query and the SqlKata compiler of the database it is for.
/// </summary>
public class KataMetadataVisitor : DefaultMetadataVisitor<DefaultQueryContext>
{
    public KataMetadataVisitor(Query query, Compiler compiler)
    {
        Query = query;
        Compiler = compiler;
    }

    public Query Query { get; }

    public Compiler Compiler { get; }

    /// <summary>
    /// The visitor tests expect this MySQL compiler for providers named either mysql or MariaDB.
    /// </summary>
    public static KataMetadataVisitor Mysql(Query query) => new(query, new MySqlCompiler());

    public static KataMetadataVisitor SqlServer(Query query) => new(query, new SqlServerCompiler());

    public static KataMetadataVisitor Sqlite(Query query) => new(query, new SqliteCompiler());

    public static KataMetadataVisitor PostgrSql(Query query) => new(query, new PostgresCompiler());
}
