/*
 * Looks up Optima warehouses by symbol in CDN.Magazyny and returns the id and stored symbol of
 * each one that matches.
 */
using Dapper;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Models;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Services;

public class WarehouseService : IWarehouseService
{
    private readonly DbConnectionFactory _dbConnectionFactory;

    public WarehouseService(DbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    /// <summary>
    /// Symbols are compared regardless of case.
    /// </summary>
    public List<OptimaWarehouseModel> GetWarehouses(string connectionString, List<string> warehouseSymbols)
    {
        var parameters = new DynamicParameters();
        // Both sides are upper-cased, so 'mag' finds a warehouse stored as MAG and the returned
        // Mag_Symbol keeps its stored case. A symbol that matches nothing adds no row, and a
        // repeated symbol still gives one row per warehouse.
        var symbols = parameters.AddList("symbol", warehouseSymbols.Select(s => s.ToUpper()));

        using var connection = _dbConnectionFactory.Create(connectionString);
        return connection.Query<OptimaWarehouseModel>(
            $"SELECT Mag_MagId, Mag_Symbol FROM CDN.Magazyny WHERE UPPER(Mag_Symbol) IN {symbols}", parameters).ToList();
    }
}
