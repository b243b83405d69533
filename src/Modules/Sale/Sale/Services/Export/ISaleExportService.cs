/*
 * Contract for exporting sale stock items as import entities keyed by sale import references, and
 * for fetching a single sale reference string.
 */
using EasyStorage.Integration.Common.Modules.Sale.Sale;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Sale.Sale.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Sale.Sale.Services.Export;

public interface ISaleExportService
{
    Task<List<IImportEntity<SaleImportEntityReference>>> ExportSalesStockItems(
        OptimaGetSalesForExportSettings settings);

    Task<string> GetSaleReference(OptimaGetSaleReferenceSettings settings);
}
