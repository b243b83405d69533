/*
 * Builds PW or RW warehouse documents in Optima over COM from a request of products, quantities
 * and warehouse symbols. The warehouse symbols are checked first. Then each requested quantity is
 * planned as per-warehouse predictions: PW puts everything in the first listed warehouse, while RW
 * spreads each quantity over the listed warehouses by their current stock. Inside a single Optima
 * session action, one document is created and saved per warehouse that has any non-zero quantity,
 * and its full number is recorded. The category is looked up or created on the way, and the caller
 * gets one result per saved document.
 */
using CDNBase;
using CDNHlmn;
using CDNHeal;
using EasyStorage.Common.Infrastructure.BusinessErrors.Exceptions;
using EasyStorage.Common.Infrastructure.Extensions;
using EasyStorage.Common.Infrastructure.Logger;
using EasyStorage.Integration.Common.Modules.Warehouse.Documents;
using EasyStorage.Integration.Common.Modules.Warehouse.Documents.Enums;
using EasyStorage.Integration.Desktop.Worker.Common.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.RwPw;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.RwPw;

public class RwPwDocumentCreationService : IRwPwDocumentCreationService
{
    private readonly IWarehouseService _warehouseService;
    private readonly ProductDbService _productDbService;
    private readonly OptimaApplicationInstanceServiceFactory _optimaApplicationInstanceServiceFactory;
    private readonly ILoggerService<ComScope> _loggerService;

    public RwPwDocumentCreationService(IWarehouseService warehouseService, ProductDbService productDbService, OptimaApplicationInstanceServiceFactory optimaApplicationInstanceServiceFactory, ILoggerService<ComScope> loggerService)
    {
        _warehouseService = warehouseService;
        _productDbService = productDbService;
        _optimaApplicationInstanceServiceFactory = optimaApplicationInstanceServiceFactory;
        _loggerService = loggerService;
    }

    /// <summary>
    /// Throws when any requested symbol is missing. The returned list holds only warehouses with
    /// some non-zero quantity, and each entry keeps all of that warehouse's predictions, zero ones
    /// included.
    /// </summary>
    public async Task<List<CreateExpenseIncomeDocumentResult>> CreateDocument(OptimaCreateRwPwDocument documentData)
    {
        var warehouses = _warehouseService.GetWarehouses(documentData.ConnectionString, documentData.WarehousesSymbols);

        // The match ignores case: a request for "MAG1" and "mag2" where only "Mag1" exists leaves
        // "mag2" in the difference, so it throws.
        if (documentData.WarehousesSymbols.Select(s => s.ToLower()).Except(warehouses.Select(w => w.Mag_Symbol.ToLower())).ToList().Any())
        {
            throw new ExternalIntegrationWarehouseNotFoundException();
        }

        var createDocumentPositionsPredictions = await GetDocumentsPositionsResultsPredictions(documentData);

        // GroupBy keeps the first-seen order of the warehouse keys, so documents are created in
        // that order.
        var createDocumentPositionsPredictionsGroupedByWarehouse = createDocumentPositionsPredictions
            .GroupBy(d => d.WarehouseReference)
            .ToList();

        // The group count is only an upper bound, since groups with nothing to adjust add no
        // entry.
        var createDocumentsResult = new List<CreateExpenseIncomeDocumentResult>(createDocumentPositionsPredictionsGroupedByWarehouse.Count);

        var optimaApplicationInstance = _optimaApplicationInstanceServiceFactory.GetInstance(documentData.OptimaCompanyName, documentData.OperatorLogin, documentData.OperatorPassword);

        // The action fills createDocumentsResult, which the method returns after DoAction.
        Action<AdoSession> optimaAction = (optimaSession) =>
        {
            foreach (var positionsInWarehouse in createDocumentPositionsPredictionsGroupedByWarehouse)
            {
                // Skipping here avoids saving a document that has no positions.
                if (positionsInWarehouse.All(p => p.ProductQuantityAdjusted == 0))
                {
                    continue;
                }

                // Every key comes from the validated symbols (PW) or from stock rows filtered by
                // them (RW), so a case-insensitive match exists.
                var warehouse = warehouses.First(w => w.Mag_Symbol.ToLower() == positionsInWarehouse.Key.ToLower());

                var createDocumentResult = new CreateExpenseIncomeDocumentResult
                {
                    CreateDocumentPositionsResult = positionsInWarehouse.ToList()
                };

                // The result is added before any COM work, so DocumentNumber stays unset unless
                // Save completes.
                createDocumentsResult.Add(createDocumentResult);

                // The scope is disposed at the end of each warehouse iteration, together with the
                // COM objects tracked for that document.
                using var scope = new ComScope(_loggerService);

                var documents = scope.Track<DokumentyHaMag>((DokumentyHaMag)optimaSession.CreateObject("CDN.DokumentyHaMag", System.Reflection.Missing.Value));
                var document = scope.Track<DokumentHaMag>((DokumentHaMag)documents.AddNew(System.Reflection.Missing.Value));
                var positions = scope.Track<CDNBase.ICollection>(document.Elementy);

                // Rodzaj and TypDokumentu both follow DocumentType: Pw selects the first value,
                // and every other type selects the second.
                document.Rodzaj = documentData.DocumentType == ExpenseIncomeDocumentType.Pw ? 303000 : 304000;
                document.TypDokumentu = (int)(documentData.DocumentType == ExpenseIncomeDocumentType.Pw ? DocumentTypeEnum.PW : DocumentTypeEnum.RW);
                // A null CreateDocumentInBuffer counts as true, so null or true gives 1 and only
                // false gives 0.
                document.Bufor = documentData.CreateDocumentInBuffer != false ? 1 : 0;
                document.PodID = 1;
                document.PodmiotTyp = 1;
                document.Uwagi = documentData.Comment;
                SetDocumentCategory(documentData, optimaSession, document, scope);

                // The same warehouse id is also set on every position below.
                document.MagazynZrodlowyID = warehouse.Mag_MagId;

                foreach (var createDocumentPositionPrediction in positionsInWarehouse)
                {
                    // Zero predictions stay in the returned result but never become document
                    // positions.
                    if (createDocumentPositionPrediction.ProductQuantityAdjusted == 0)
                    {
                        continue;
                    }

                    var position = scope.Track<ElementHaMag>((ElementHaMag)positions.AddNew(System.Reflection.Missing.Value));
                    // ProductReference was built from OptimaProductId.ToString(), so parsing it
                    // gives the product id back.
                    position.TowarID = int.Parse(createDocumentPositionPrediction.ProductReference);
                    position.MagID = warehouse.Mag_MagId;
                    position.Ilosc = createDocumentPositionPrediction.ProductQuantityAdjusted;
                }
                // Save runs once per warehouse, so each document is committed separately, and its
                // full number is read only afterwards.
                optimaSession.Save();

                createDocumentResult.DocumentNumber = document.NumerPelny;
            }
        };

        // The description names the type, all requested warehouses and the count of requested
        // positions, not the count of created documents.
        optimaApplicationInstance.DoAction(optimaAction, $"Create {(documentData.DocumentType == ExpenseIncomeDocumentType.Pw ? "PW" : "RW")} document in warehouses {String.Join(", ", documentData.WarehousesSymbols)}, positions: {documentData.Positions.Count}");

        return createDocumentsResult;
    }

    /// <summary>
    /// Does nothing when the name is null or blank. Otherwise the name is cut to 20 characters,
    /// looked up by detailed code, and created and saved when it is not found.
    /// </summary>
    private static void SetDocumentCategory(OptimaCreateRwPwDocument documentData, AdoSession optimaSession, DokumentHaMag document, ComScope comScope)
    {
        var categoryName = documentData.DocumentCategoryName?.TruncateIfLonger(20);
        if (!String.IsNullOrWhiteSpace(categoryName))
        {
            var productCategories = comScope.Track<Kategorie>((Kategorie)optimaSession.CreateObject("CDN.Kategorie", System.Reflection.Missing.Value));

            Kategoria category = null;
            try
            {
                // Single quotes are doubled inside the filter, so "Don't" is looked up as
                // 'Don''t'.
                category = comScope.Track<Kategoria>((Kategoria)productCategories[$"Kat_KodSzczegol='{categoryName.Replace("'", "''")}'"]);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // COM exception when filtering collection
            }

            // Both a null lookup and a COMException from the filter lead to creating a new
            // category.
            if (category == null)
            {
                category = comScope.Track<Kategoria>((Kategoria)productCategories.AddNew(System.Reflection.Missing.Value));
                category.Kod = categoryName;
                optimaSession.Save();
            }

            document.Kategoria = category;
        }
    }

    /// <summary>
    /// PW trusts the requested quantities without a stock check. RW drains stock greedily in the
    /// order the warehouses are listed.
    /// </summary>
    private async Task<List<CreateExpenseIncomeDocumentPositionResult>> GetDocumentsPositionsResultsPredictions(OptimaCreateRwPwDocument documentData)
    {
        if (documentData.DocumentType == ExpenseIncomeDocumentType.Pw)
        {
            return documentData.Positions.Select(p => new CreateExpenseIncomeDocumentPositionResult
            {
                ProductQuantityAdjusted = p.Quantity,
                ProductQuantityToAdjust = p.Quantity,
                ProductReference = p.OptimaProductId.ToString(),
                WarehouseReference = documentData.WarehousesSymbols.First()
            }).ToList();
        }

        var results = new List<CreateExpenseIncomeDocumentPositionResult>();

        // Stock for all requested products is read in a single call and then shared by every
        // position.
        var stockInventory = await _productDbService.GetStockInventory(documentData.ConnectionString, documentData.Positions.Select(p => p.OptimaProductId).ToList());

        foreach (var position in documentData.Positions)
        {
            var quantityToReduce = position.Quantity;

            // Rows for this product in the requested warehouses, ordered by the symbol's index in
            // WarehousesSymbols (ignoring case), so the earlier listed warehouses are drained
            // first.
            var stockInventoryPositionRecords = stockInventory
                .Where(p => p.ProductId == position.OptimaProductId && documentData.WarehousesSymbols.Contains(p.WarehouseSymbol, StringComparer.OrdinalIgnoreCase))
                .OrderBy(p => documentData.WarehousesSymbols.FindIndex(s => s.Equals(p.WarehouseSymbol, StringComparison.OrdinalIgnoreCase)))
                .ToList();

            // Example: quantity 10 with stock A=4, B=0, C=20 gives A adjusted 4 of 10, B adjusted
            // 0 of 6, and C adjusted 6 of 6. A product with no stock rows yields no prediction,
            // and any quantity left over after the last row is simply not allocated.
            foreach (var stockInventoryPositionRecord in stockInventoryPositionRecords)
            {
                if (quantityToReduce == 0) //nothing left to reduce
                {
                    break;
                }

                if (stockInventoryPositionRecord.Stock <= 0) //stock in warehouse is lower or equal zero
                {
                    results.Add(new CreateExpenseIncomeDocumentPositionResult
                    {
                        ProductQuantityAdjusted = 0,
                        ProductQuantityToAdjust = quantityToReduce,
                        ProductReference = position.OptimaProductId.ToString(),
                        WarehouseReference = stockInventoryPositionRecord.WarehouseSymbol
                    });
                }
                else if (stockInventoryPositionRecord.Stock >= quantityToReduce) //stock in warehouse is enough to reduce quantity
                {
                    results.Add(new CreateExpenseIncomeDocumentPositionResult
                    {
                        ProductQuantityAdjusted = quantityToReduce,
                        ProductQuantityToAdjust = quantityToReduce,
                        ProductReference = position.OptimaProductId.ToString(),
                        WarehouseReference = stockInventoryPositionRecord.WarehouseSymbol
                    });

                    // The in-memory stock is reduced so that a later position for the same product
                    // sees what is left.
                    stockInventoryPositionRecord.Stock -= quantityToReduce;
                    quantityToReduce = 0;
                }
                else //stock in warehouse is not enough to reduce quantity
                { 
                    // The cast drops fractions: stock 3.7 gives 3 adjusted and leaves 0.7 on the
                    // row.
                    results.Add(new CreateExpenseIncomeDocumentPositionResult
                    {
                        ProductQuantityAdjusted = (int)stockInventoryPositionRecord.Stock,
                        ProductQuantityToAdjust = quantityToReduce,
                        ProductReference = position.OptimaProductId.ToString(),
                        WarehouseReference = stockInventoryPositionRecord.WarehouseSymbol
                    });

                    quantityToReduce -= (int)stockInventoryPositionRecord.Stock;
                    stockInventoryPositionRecord.Stock -= (int)stockInventoryPositionRecord.Stock;
                }
            }
        }

        // Predictions stay in request order and, within each product, in warehouse order.
        return results;
    }
}
