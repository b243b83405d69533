/*
 * Holds the settings for exporting purchases: the database, the last imported purchase id, and the
 * WMS action attribute and value text.
 */
namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Purchase.Purchase.Optima;

public class OptimaGetPurchasesForExportSettings
{
    public string ConnectionString { get; set; } = string.Empty;
    public int LastImportedPurchaseId { get; set; }
    public string WmsActionAttributeName { get; set; } = string.Empty;
    public string WmsActionValueText { get; set; } = string.Empty;
}
