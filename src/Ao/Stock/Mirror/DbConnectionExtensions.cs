using System.Data;
using System.Data.Common;

namespace Ao.Stock.Mirror;

public static class DbConnectionExtensions
{
    /// <summary>
    /// Runs the SQL as it is and gives the affected rows.
    /// </summary>
    public static async Task<int> ExecuteNonQueryAsync(this DbConnection connection, string sql, int? timeout = null)
    {
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        if (timeout != null)
        {
            command.CommandTimeout = timeout.Value;
        }
        return await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// A command over the SQL with each argument as a parameter; a closed connection is opened.
    /// </summary>
    public static DbCommand CreateCommand(this DbConnection connection, string sql, IEnumerable<KeyValuePair<string, object>> args)
    {
        if (connection.State == ConnectionState.Closed)
        {
            connection.Open();
        }
        var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var arg in args)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = arg.Key;
            parameter.Value = arg.Value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
        return command;
    }
}
