/*
 * Holds the settings for exporting sales newer than the last imported sale id, filtered by a WMS
 * action attribute value, and for finding one sale by its number.
 */
namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Sale.Sale.Optima;

public class OptimaGetSalesForExportSettings
{
    public string ConnectionString { get; set; } = string.Empty;
    public int LastImportedSaleId { get; set; }
    public string WmsActionAttributeName { get; set; } = string.Empty;
    public string WmsActionValueText { get; set; } = string.Empty;
}

public class OptimaGetSaleReferenceSettings
{
    public string ConnectionString { get; set; } = string.Empty;
    public string DocumentNumber { get; set; } = string.Empty;
}
