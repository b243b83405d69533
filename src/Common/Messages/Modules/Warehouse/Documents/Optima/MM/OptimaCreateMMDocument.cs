using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.MM;

/// <summary>
/// Moves the positions from the source warehouse to the destination warehouse.
/// </summary>
public class OptimaCreateMMDocument : OptimaConnectionSettings
{
    public string SourceWarehouseSymbol { get; set; } = string.Empty;
    public string DestinationWarehouseSymbol { get; set; } = string.Empty;
    public string? Comment { get; set; }
    public List<OptimaDocumentPosition> Positions { get; set; } = new();
}
