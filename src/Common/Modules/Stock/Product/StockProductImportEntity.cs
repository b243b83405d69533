/*
 * Describes one product handed over for stock import, together with its additional barcodes,
 * manufacturers, main barcode and category. Its reference is the product id as text.
 */
using EasyStorage.Integration.Common.Modules.Stock.Shared;
using EasyStorage.Integration.Common.Shared.ImportEntity;

namespace EasyStorage.Integration.Common.Modules.Stock.Product;

public record StockProductImportEntity(
    int ProductId,
    string Code,
    string Name,
    string Description,
    List<ProductAdditionalBarcodeImport> AdditionalBarcodes,
    List<ProductManufacturerImportEntity> Manufacturers,
    ProductBarcodeImportEntity? Barcode,
    ProductCategoryImportEntity? Category) : IImportEntity<StockItemImportEntityReference>
{
    /// <summary>
    /// The reference is built anew on each read from the id; for example, ProductId 42 gives the
    /// reference "42".
    /// </summary>
    public StockItemImportEntityReference Reference => new(ProductId.ToString());
}

public record ProductAdditionalBarcodeImport(string Barcode, int? Quantity);

public record ProductManufacturerImportEntity(string CatalogueNumber, string? ManufacturerCode, string? ManufacturerName);

public record ProductBarcodeImportEntity(string Barcode, decimal WeightInGrams, string MeasurementUnitSymbol, int? Quantity);

public record ProductCategoryImportEntity(string CategoryReference);
