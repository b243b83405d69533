/*
 * Contract returning warehouse models for the given symbols through a connection string.
 */
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Models;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Services;

public interface IWarehouseService
{
    List<OptimaWarehouseModel> GetWarehouses(string connectionString, List<string> warehouseSymbols);
}
