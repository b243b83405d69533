using System.Data.Common;
using Dapper;
using Microsoft.Data.SqlClient;
using Npgsql;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;

/// <summary>
/// Opens the Optima company database: SQL Server for real Optima, PostgreSQL for its stand-in.
/// </summary>
public class DbConnectionFactory
{
    public const string PostgreSql = "PostgreSql";

    private readonly string? _databaseProvider;

    public DbConnectionFactory(string? databaseProvider)
    {
        _databaseProvider = databaseProvider;
    }

    public DbConnection Create(string connectionString) =>
        _databaseProvider == PostgreSql ? new NpgsqlConnection(connectionString) : new SqlConnection(connectionString);
}

public static class DynamicParametersExtensions
{
    /// <summary>
    /// Adds one parameter a value and returns the list for an IN clause, e.g. "(@id0, @id1)".
    /// </summary>
    public static string AddList<T>(this DynamicParameters parameters, string name, IEnumerable<T> values)
    {
        var names = values.Select((value, index) =>
        {
            parameters.Add($"{name}{index}", value);
            return $"@{name}{index}";
        }).ToList();

        return names.Count == 0 ? "(NULL)" : $"({string.Join(", ", names)})";
    }
}
