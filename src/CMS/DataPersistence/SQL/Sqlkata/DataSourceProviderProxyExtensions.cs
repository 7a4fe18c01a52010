/*
 * Chooses a metadata visitor for a SqlKata query from the provider's database name. MySQL and
 * MariaDB share the MySQL visitor, while SQL Server, SQLite and PostgreSQL each get their own. Any
 * other name throws NotSupportedException carrying that name.
 */
using Ao.Stock.Kata;
using Ao.Stock.Querying;
using CMS.DataPersistence.Data;
using SqlKata;
using System;

namespace CMS.DataPersistence.SQL.Sqlkata
{
    public static class DataSourceProviderProxyExtensions
    {
        public static DefaultMetadataVisitor<DefaultQueryContext> GetMetadataVisitor(this IDataSourceProvider proxy, Query query)
        {
            // The checks run in order, and the first match wins.
            if (KnowsDbCode.IsMysql(proxy.Name) || KnowsDbCode.IsMariaDB(proxy.Name))
            {
                return KataMetadataVisitor.Mysql(query);
            }
            else if (KnowsDbCode.IsSqlServer(proxy.Name))
            {
                return KataMetadataVisitor.SqlServer(query);
            }
            else if (KnowsDbCode.IsSqlite(proxy.Name))
            {
                return KataMetadataVisitor.Sqlite(query);
            }
            else if (KnowsDbCode.IsPostgreSql(proxy.Name))
            {
                return KataMetadataVisitor.PostgrSql(query);
            }
            throw new NotSupportedException(proxy.Name);
        }
    }
}
