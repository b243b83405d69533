/*
 * Turns one page of product-set component rows from ProductDbService.GetProductSets into one
 * StockProductSetImportEntity per set. The page number becomes a row offset. Rows are grouped by
 * set id, code and name, and each row becomes a component holding the component's id as text and
 * its quantity.
 */
using EasyStorage.Integration.Common.Modules.Stock.ProductSet;
using EasyStorage.Integration.Common.Modules.Stock.Shared;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.ProductSet.Services.Export;

public class ProductSetExportService
{
    private readonly ProductDbService _productDbService;

    public ProductSetExportService(ProductDbService productDbService)
    {
        _productDbService = productDbService;
    }

    /// <summary>
    /// One import entity per product set, with its components.
    /// </summary>
    public async Task<IEnumerable<IImportEntity<StockItemImportEntityReference>>> ExportProductSets(
        string connectionString,
        int pageNumber,
        int pageSize,
        int lastImportedProductSetId,
        string wmsProductSetAsProductAttributeName,
        string wmsProductSetAsProductAttributeValue,
        int? exactProductSetId)
    {
        // pageNumber counts from zero: page 2 with size 10 skips 20 sets. Paging is applied to set
        // ids, so a page holds up to pageSize sets however many components each one has.
        return (
            await _productDbService.GetProductSets(
                connectionString,
                pageNumber * pageSize,
                pageSize,
                lastImportedProductSetId,
                wmsProductSetAsProductAttributeName,
                wmsProductSetAsProductAttributeValue,
                exactProductSetId)
        )
            .GroupBy(s => new { s.Twr_TwrId, s.Twr_Kod, s.Twr_Nazwa })
            .Select(s => new StockProductSetImportEntity(
                s.Key.Twr_TwrId,
                s.Key.Twr_Kod,
                s.Key.Twr_Nazwa,
                s.Select(c => new ProductSetComponentImportEntity(c.TwR_SkladnikId.ToString(), c.TwR_Ilosc)).ToList()))
            .ToList();
    }
}
