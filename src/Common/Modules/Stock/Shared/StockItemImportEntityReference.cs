namespace EasyStorage.Integration.Common.Modules.Stock.Shared;

/// <summary>
/// A product or a product set, by its id in the ERP.
/// </summary>
public record StockItemImportEntityReference(string StockItemId);
