/*
 * Exports sale document lines and resolves a sale's id from its document number. Both go through
 * the shared document export service, and both are limited to the same WZ and RO document types
 * held in one array.
 */
using EasyStorage.Common.Infrastructure.Exceptions;
using EasyStorage.Integration.Common.Modules.Sale.Sale;
using EasyStorage.Integration.Common.Shared.ImportEntity;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Sale.Sale.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Shared.Services.Export;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Sale.Sale.Services.Export;

/// <summary>
/// Sales are Optima's goods issues (WZ) and receipts (RO).
/// </summary>
public class SaleExportService : ISaleExportService
{
    /// <summary>
    /// Export and lookup share this array, so both consider the same kinds of document.
    /// </summary>
    private static readonly DocumentTypeEnum[] SaleDocumentTypes = { DocumentTypeEnum.WZ, DocumentTypeEnum.RO };

    private readonly DocumentExportService _documentExportService;

    public SaleExportService(DocumentExportService documentExportService)
    {
        _documentExportService = documentExportService;
    }

    public Task<List<IImportEntity<SaleImportEntityReference>>> ExportSalesStockItems(OptimaGetSalesForExportSettings settings) =>
        _documentExportService.ExportDocumentLines(
            settings.ConnectionString,
            settings.LastImportedSaleId,
            settings.WmsActionAttributeName,
            settings.WmsActionValueText,
            (id, number) => new SaleImportEntityReference(id, number),
            SaleDocumentTypes);

    public async Task<string> GetSaleReference(OptimaGetSaleReferenceSettings settings)
    {
        // A number with no matching WZ or RO document raises an exception instead of returning an
        // empty reference.
        var saleId = await _documentExportService.FindDocumentId(settings.ConnectionString, settings.DocumentNumber, SaleDocumentTypes)
            ?? throw new EasyStorageExternalSystemException($"Optima has no sale '{settings.DocumentNumber}'.");

        // The id is returned as text; for example, 1234 becomes "1234".
        return saleId.ToString();
    }
}
