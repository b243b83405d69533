/*
 * Creates an MM document in Optima that moves products from a source warehouse to a destination
 * warehouse. It first reads stock levels for every requested product and keeps only the rows for
 * the source warehouse. Then, inside an Optima session, it resolves both warehouse ids and builds
 * the document header. Each position is capped at the remaining source stock. The document is
 * saved only when at least one position moves a positive quantity. The caller gets one result
 * entry per requested position, plus the document number when a save happened.
 */
using CDNBase;
using CDNHlmn;
using EasyStorage.Common.Infrastructure.BusinessErrors.Exceptions;
using EasyStorage.Common.Infrastructure.Logger;
using EasyStorage.Integration.Desktop.Worker.Common.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Stock.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;
using EasyStorage.Integration.Common.Modules.Warehouse.Documents;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Models;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Services;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.MM;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.MM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.MM
{
    public class MMDocumentCreationService : IMMDocumentCreationService
    {
        private readonly IWarehouseService _warehouseService;
        private readonly ProductDbService _productDbService;
        private readonly OptimaApplicationInstanceServiceFactory _optimaApplicationInstanceServiceFactory;
        private readonly ILoggerService<ComScope> _loggerService;

        public MMDocumentCreationService(
            IWarehouseService warehouseService,
            ProductDbService productDbService,
            OptimaApplicationInstanceServiceFactory optimaApplicationInstanceServiceFactory,
            ILoggerService<ComScope> loggerService
        )
        {
            _warehouseService = warehouseService;
            _productDbService = productDbService;
            _optimaApplicationInstanceServiceFactory = optimaApplicationInstanceServiceFactory;
            _loggerService = loggerService;
        }

        /// <summary>
        /// Returns one position result for each input position, in input order, whether or not
        /// anything was moved.
        /// </summary>
        public async Task<CreateMmDocumentResult> CreateDocument(OptimaCreateMMDocument documentData)
        {
            // Stock is read once for every position's product id, before the Optima session is
            // opened.
            var productStocks = await _productDbService.GetStockInventory(
                documentData.ConnectionString,
                documentData.Positions
                    .Select(p => p.OptimaProductId)
                    .ToList()
            );

            // The warehouse symbol match ignores case. ToDictionary throws if the same ProductId
            // appears twice for the source warehouse.
            var productStocksInSourceWarehouseDict = productStocks
                .Where(p => p.WarehouseSymbol.ToLower() == documentData.SourceWarehouseSymbol.ToLower())
                .ToDictionary(p => p.ProductId);

            var createDocumentResult = new CreateMmDocumentResult()
            {
                CreateDocumentPositionsResult = new List<CreateMmDocumentPositionResult>(documentData.Positions.Count)
            };

            // The application instance is obtained for the given company and operator credentials,
            // and all Optima work runs through its DoAction callback.
            var optimaApplicationInstanceService = _optimaApplicationInstanceServiceFactory.GetInstance(
                documentData.OptimaCompanyName,
                documentData.OperatorLogin,
                documentData.OperatorPassword);

            optimaApplicationInstanceService.DoAction(optimaSession =>
                {
                    // A warehouse is looked up by symbol, and the first match's Mag_MagId is used.
                    // A missing warehouse yields 0, which leads to the exception below before any
                    // document object is created.
                    int sourceWarehouse = _warehouseService.GetWarehouses(
                        documentData.ConnectionString,
                        new List<string>()
                        {
                            documentData.SourceWarehouseSymbol
                        }
                    )
                    .FirstOrDefault()?.Mag_MagId ?? 0;

                    if (sourceWarehouse == 0)
                    {
                        throw new ExternalIntegrationWarehouseNotFoundException();
                    }

                    int destinationWarehouse = _warehouseService.GetWarehouses(
                        documentData.ConnectionString,
                        new List<string>()
                        {
                            documentData.DestinationWarehouseSymbol
                        }
                    )
                    .FirstOrDefault()?.Mag_MagId ?? 0;

                    if (destinationWarehouse == 0)
                    {
                        throw new ExternalIntegrationWarehouseNotFoundException();
                    }

                    // ComScope tracks each COM object created here, so the using block covers the
                    // collection, the document, its positions and every added position.
                    using (var scope = new ComScope(_loggerService))
                    {
                        var mmDocuments = scope.Track((DokumentyHaMag)optimaSession.CreateObject("CDN.DokumentyHaMag"));
                        var mmDocument = scope.Track((DokumentHaMag)mmDocuments.AddNew());
                        var mmDocumentPositions = scope.Track(mmDocument.Elementy);

                        mmDocument.Rodzaj = 312000;
                        mmDocument.TypDokumentu = (int)DocumentTypeEnum.MM;
                        mmDocument.Bufor = 0;
                        mmDocument.PodID = 1;
                        mmDocument.PodmiotTyp = 1;
                        mmDocument.MagazynZrodlowyID = sourceWarehouse;
                        mmDocument.MagazynDocelowyID = destinationWarehouse;
                        mmDocument.Uwagi = documentData.Comment;

                        // A product with no stock row in the source warehouse gets no document
                        // position and is reported with 0 moved.
                        foreach (var position in documentData.Positions)
                        {
                            int quantityMoved = 0;

                            if (productStocksInSourceWarehouseDict.TryGetValue(position.OptimaProductId, out var productStock))
                            {
                                // The stock value is truncated to int before taking the minimum.
                                // For example, stock 7.9 with 10 requested moves 7. A later
                                // position for the same product asking for 5 then finds 0 left and
                                // moves nothing.
                                quantityMoved = Math.Min((int)productStock.Stock, position.Quantity);

                                if (quantityMoved > 0)
                                {
                                    var mmDocumentPosition = scope.Track((ElementHaMag)mmDocumentPositions.AddNew());

                                    mmDocumentPosition.TowarID = position.OptimaProductId;
                                    // Each position is taken from the source warehouse, and its
                                    // quantity is the capped amount, not the requested one.
                                    mmDocumentPosition.MagID = sourceWarehouse;
                                    mmDocumentPosition.Ilosc = quantityMoved;
                                    // Later positions of the same product get only what is left.
                                    productStock.Stock -= quantityMoved;
                                }
                            }

                            // The result keeps both the requested and the moved quantity, so
                            // callers can see partial moves. The product reference is the Optima
                            // id as a string.
                            createDocumentResult.CreateDocumentPositionsResult.Add(new CreateMmDocumentPositionResult()
                            {
                                ProductQuantityToMove = position.Quantity,
                                ProductQuantityMoved = quantityMoved,
                                ProductReference = position.OptimaProductId.ToString(),
                                SourceWarehouseReference = documentData.SourceWarehouseSymbol
                            });
                        }

                        // When nothing moved, or when there are no positions at all (All is true
                        // on an empty list), the callback returns before Save. No document is
                        // stored, and DocumentNumber stays unset.
                        if (createDocumentResult.CreateDocumentPositionsResult.All(p => p.ProductQuantityMoved == 0))
                        {
                            return;
                        }

                        optimaSession.Save();

                        // The full document number is read from the document after the session has
                        // been saved.
                        createDocumentResult.DocumentNumber = mmDocument.NumerPelny;
                    }
                },
                $"Create MM document from {documentData.SourceWarehouseSymbol} to {documentData.DestinationWarehouseSymbol}, positions: {documentData.Positions.Count}");

            // The result object is filled inside the DoAction callback and returned as it stands
            // afterwards.
            return createDocumentResult;
        }
    }
}
