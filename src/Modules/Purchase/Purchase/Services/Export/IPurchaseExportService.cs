/*
 * Contract for exporting purchase products under the given Optima settings, returned
 * asynchronously as import entities keyed by purchase import references.
 */
using EasyStorage.Integration.Common.Modules.Purchase.Purchase;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Purchase.Purchase.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Purchase.Purchase.Services.Export;

public interface IPurchaseExportService
{
    public Task<List<IImportEntity<PurchaseImportEntityReference>>> ExportPurchasesProducts(
        OptimaGetPurchasesForExportSettings settings);
}
