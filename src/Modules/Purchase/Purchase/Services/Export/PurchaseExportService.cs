/*
 * Exports purchase document lines through the shared document export. It passes on the purchase
 * settings, a factory that pairs a document id and number into a purchase reference, and the FZ
 * and PZ document types.
 */
using EasyStorage.Integration.Common.Modules.Purchase.Purchase;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Purchase.Purchase.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Shared.Services.Export;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Purchase.Purchase.Services.Export;

/// <summary>
/// Purchases are Optima's purchase invoices (FZ) and goods receipts (PZ).
/// </summary>
public class PurchaseExportService : IPurchaseExportService
{
    private readonly DocumentExportService _documentExportService;

    public PurchaseExportService(DocumentExportService documentExportService)
    {
        _documentExportService = documentExportService;
    }

    /// <summary>
    /// Returns one entity per product line, taken only from documents newer than
    /// LastImportedPurchaseId that are marked with the configured WMS action value.
    /// </summary>
    public Task<List<IImportEntity<PurchaseImportEntityReference>>> ExportPurchasesProducts(OptimaGetPurchasesForExportSettings settings) =>
        _documentExportService.ExportDocumentLines(
            settings.ConnectionString,
            settings.LastImportedPurchaseId,
            settings.WmsActionAttributeName,
            settings.WmsActionValueText,
            (id, number) => new PurchaseImportEntityReference(id, number),
            DocumentTypeEnum.FZ,
            DocumentTypeEnum.PZ);
}
