/*
 * Dispatches JSON request lines to Optima services by message type and returns each answer as JSON
 * text. The constructor builds the services once, shares the connection factory, the product and
 * warehouse services and the Optima instance factory among them, and then registers one handler
 * per message class, keyed by the class's short name. HandleLine parses the line, finds the
 * handler, converts the message into that class, awaits the service and serialises the result. Any
 * failure, including bad JSON or an unknown type, becomes an error answer instead of an exception.
 */
using EasyStorage.Common.Infrastructure.Logger;
using EasyStorage.Integration.Desktop.Worker.Common.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Purchase.Purchase.Optima;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Sale.Sale.Optima;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Stock.Optima;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.MM;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.RwPw;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Administration.Dictionary.ES.Services;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Configuration;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Purchase.Purchase.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Sale.Sale.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Shared.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.ProductSet.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Services.Export;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.MM;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.RwPw;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Warehouse.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure;

/// <summary>
/// Answers one request line, {"type": "message class name", "message": {...}}, by the service
/// that handles that message.
/// </summary>
public class RequestHandler
{
    /// <summary>
    /// Enums in answers are written by name instead of by number.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new() { Converters = { new StringEnumConverter() } };

    /// <summary>
    /// Keyed by the message class's short name, for example "OptimaCreateMMDocument". Each entry
    /// converts the raw message into that class and returns the service's result boxed as an
    /// object.
    /// </summary>
    private readonly Dictionary<string, Func<JToken, Task<object?>>> _handlers = new();

    public RequestHandler(DbConnectionFactory dbConnectionFactory)
    {
        // These are created once and shared, so the MM and RW/PW creation services get the same
        // product, warehouse and Optima instance factory objects.
        var productDbService = new ProductDbService(dbConnectionFactory);
        var warehouseService = new WarehouseService(dbConnectionFactory);
        var optimaApplicationInstanceServiceFactory =
            new OptimaApplicationInstanceServiceFactory(new LoggerService<OptimaApplicationInstance>());
        var comScopeLoggerService = new LoggerService<ComScope>();

        var checkConnectionService = new CheckConnectionService(dbConnectionFactory, optimaApplicationInstanceServiceFactory);
        var documentExportService = new DocumentExportService(
            dbConnectionFactory, new OptimaESActionDictionaryService(dbConnectionFactory));
        var purchaseExportService = new PurchaseExportService(documentExportService);
        var saleExportService = new SaleExportService(documentExportService);
        var stockExportService = new StockExportService(
            new ProductExportService(productDbService), new ProductSetExportService(productDbService));
        var mmDocumentCreationService = new MMDocumentCreationService(
            warehouseService, productDbService, optimaApplicationInstanceServiceFactory, comScopeLoggerService);
        var rwPwDocumentCreationService = new RwPwDocumentCreationService(
            warehouseService, productDbService, optimaApplicationInstanceServiceFactory, comScopeLoggerService);

        // A later Add with a message class of the same short name overwrites the earlier entry.
        Add((CheckOptimaConnectionSettings settings) => checkConnectionService.CheckConnection(settings));
        Add((OptimaGetStockItemsForExportSettings settings) => stockExportService.ExportStock(settings));
        Add((OptimaGetPurchasesForExportSettings settings) => purchaseExportService.ExportPurchasesProducts(settings));
        Add((OptimaGetSalesForExportSettings settings) => saleExportService.ExportSalesStockItems(settings));
        Add((OptimaGetSaleReferenceSettings settings) => saleExportService.GetSaleReference(settings));
        Add((OptimaCreateMMDocument document) => mmDocumentCreationService.CreateDocument(document));
        Add((OptimaCreateRwPwDocument document) => rwPwDocumentCreationService.CreateDocument(document));
    }

    /// <summary>
    /// Returns {"type": ..., "result": ...}, or {"type": ..., "error": "message"} when the request fails.
    /// </summary>
    public async Task<string> HandleLine(string line)
    {
        // Declared outside the try, so an error answer can still echo the type when it was read
        // before the failure; it stays null if parsing failed.
        string? type = null;
        try
        {
            var request = JObject.Parse(line);
            type = (string?)request["type"];
            // A missing type and a type with no handler both end here and become an error answer
            // through the catch.
            if (type == null || !_handlers.TryGetValue(type, out var handle))
            {
                throw new InvalidOperationException($"Unknown request type '{type}'.");
            }

            // A request without a message is converted from an empty object, so the message class
            // keeps its default values.
            var result = await handle(request["message"] ?? new JObject());
            return JsonConvert.SerializeObject(new { type, result }, JsonSettings);
        }
        catch (Exception e)
        {
            // Only the exception message is returned; for example, an unknown type "Foo" answers
            // with type "Foo" and error "Unknown request type 'Foo'.".
            return JsonConvert.SerializeObject(new { type, error = e.Message }, JsonSettings);
        }
    }

    private void Add<TMessage, TResult>(Func<TMessage, Task<TResult>> handle)
    {
        // The key must match the request's type field exactly, including case, because the
        // dictionary uses its default string comparison.
        _handlers[typeof(TMessage).Name] = async message => await handle(message.ToObject<TMessage>()!);
    }
}
