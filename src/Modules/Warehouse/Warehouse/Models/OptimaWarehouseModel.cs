/*
 * Maps a warehouse row of CDN.Magazyny: its id and symbol.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Models;

public class OptimaWarehouseModel
{
    public int Mag_MagId { get; set; }
    public string Mag_Symbol { get; set; } = string.Empty;
}
