namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Stock.Optima;

public class OptimaGetStockItemsForExportSettings
{
    public string ConnectionString { get; set; } = string.Empty;
    public bool ExportProducts { get; set; }
    public bool ExportProductsSets { get; set; }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public int LastImportedProductId { get; set; }
    public int LastImportedProductSetId { get; set; }
    public int? ExactProductId { get; set; }
    public int? ExactProductSetId { get; set; }
    /// <summary>
    /// A product set that carries this product attribute with this value is exported as a product.
    /// </summary>
    public string WmsProductSetAsProductAttributeName { get; set; } = string.Empty;
    public string WmsProductSetAsProductAttributeValue { get; set; } = string.Empty;
}
