using Newtonsoft.Json.Linq;
using Xunit;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

public class DocumentExportTests
{
    private static object Settings(string attributeName = "WMS_AKCJA", string valueText = "WYSLIJ") => new
    {
        Worker.ConnectionString,
        LastImportedPurchaseId = 0,
        LastImportedSaleId = 0,
        WmsActionAttributeName = attributeName,
        WmsActionValueText = valueText
    };

    /// <summary>
    /// For example, "FZ/1/2026 1 x 10" is 10 of product 1 on FZ/1/2026.
    /// </summary>
    private static string[] Lines(JToken lines) =>
        lines.Select(l => $"{l["Reference"]!["DocumentNumber"]} {l["ProductReference"]} x {(decimal)l["Quantity"]!}").ToArray();

    [Fact]
    public async Task ExportsPurchaseLinesOfDocumentsWithTheWmsValue()
    {
        var lines = await Worker.Result("OptimaGetPurchasesForExportSettings", Settings());

        // PZ/2 holds another value and PW/1 is no purchase.
        Assert.Equal(new[] { "FZ/1/2026 1 x 10", "FZ/1/2026 2 x 5", "PZ/1/2026 4 x 20" }, Lines(lines));
        // The reference carries the Optima id of the purchase document, 100 in the test data.
        Assert.Equal(100, (int)lines[0]!["Reference"]!["PurchaseId"]!);
    }

    [Fact]
    public async Task ExportsSaleLinesAndFindsASaleByItsNumber()
    {
        // WZ/2 holds no WMS value.
        Assert.Equal(new[] { "WZ/1/2026 1 x 2", "RO/1/2026 2 x 1" }, Lines(await Worker.Result("OptimaGetSalesForExportSettings", Settings())));

        // A found sale answers with its document id as text.
        Assert.Equal("105", (string)(await Worker.Result("OptimaGetSaleReferenceSettings", new { Worker.ConnectionString, DocumentNumber = "RO/1/2026" }))!);
        // Uses Send because an error answer has no result. A purchase number is not found as a
        // sale.
        var purchase = await Worker.Send("OptimaGetSaleReferenceSettings", new { Worker.ConnectionString, DocumentNumber = "FZ/1/2026" });
        Assert.Equal("Optima has no sale 'FZ/1/2026'.", (string)purchase["error"]!);
    }

    [Fact]
    public async Task UnknownAttributeOrValueEndsTheExportInAnErrorNamingIt()
    {
        // An unknown attribute or value gives an error answer naming it, not an empty list.
        Assert.Equal("Optima has no attribute 'WMS_X'.", (string)(await Worker.Send("OptimaGetSalesForExportSettings", Settings("WMS_X")))["error"]!);
        Assert.Equal("Optima attribute 'WMS_AKCJA' has no value 'X'.", (string)(await Worker.Send("OptimaGetPurchasesForExportSettings", Settings(valueText: "X")))["error"]!);
    }
}
