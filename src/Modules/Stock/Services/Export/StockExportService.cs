/*
 * Assembles one stock export batch by calling the product exporter, the product set exporter, or
 * both, depending on flags in the settings. Both calls receive the same connection string, page
 * number, page size and attribute name and value. Products are added to the list before sets. When
 * neither flag is set, the result is an empty list.
 */
using EasyStorage.Integration.Common.Modules.Stock.Product;
using EasyStorage.Integration.Common.Modules.Stock.Shared;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Stock.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.ProductSet.Services.Export;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Services.Export;

public class StockExportService
{
    private readonly ProductExportService _productExportService;
    private readonly ProductSetExportService _productSetExportService;

    public StockExportService(
        ProductExportService productExportService,
        ProductSetExportService productSetExportService
    )
    {
        _productExportService = productExportService;
        _productSetExportService = productSetExportService;
    }

    /// <summary>
    /// Returns a single list that holds product entities, set entities, or both, in that order.
    /// </summary>
    public async Task<List<IImportEntity<StockItemImportEntityReference>>> ExportStock(
        OptimaGetStockItemsForExportSettings settings)
    {
        var result = new List<IImportEntity<StockItemImportEntityReference>>();

        // The product exporter takes a list of exact ids. The single ExactProductId is wrapped in
        // a one-item list, and null is passed when it has no value.
        if (settings.ExportProducts)
        {
            result.AddRange(
                await _productExportService.ExportProducts(
                    settings.ConnectionString,
                    settings.PageNumber,
                    settings.PageSize,
                    settings.LastImportedProductId,
                    settings.WmsProductSetAsProductAttributeName,
                    settings.WmsProductSetAsProductAttributeValue,
                    settings.ExactProductId.HasValue ? new List<int>() { settings.ExactProductId.Value } : null)
            );
        }

        // Sets are paged from their own last imported id. The optional ExactProductSetId is passed
        // through unchanged.
        if (settings.ExportProductsSets)
        {
            result.AddRange(
                await _productSetExportService.ExportProductSets(
                    settings.ConnectionString,
                    settings.PageNumber,
                    settings.PageSize,
                    settings.LastImportedProductSetId,
                    settings.WmsProductSetAsProductAttributeName,
                    settings.WmsProductSetAsProductAttributeValue,
                    settings.ExactProductSetId)
            );
        }

        return result;
    }
}
