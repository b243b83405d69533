using Newtonsoft.Json.Linq;
using Xunit;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

public class StockExportTests
{
    private static Task<JToken> Export(int pageNumber, int pageSize, string setAsProductValue = "TAK", int lastImportedProductId = 0) =>
        Worker.Result("OptimaGetStockItemsForExportSettings", new
        {
            Worker.ConnectionString,
            ExportProducts = true,
            ExportProductsSets = true,
            PageNumber = pageNumber,
            PageSize = pageSize,
            LastImportedProductId = lastImportedProductId,
            WmsProductSetAsProductAttributeName = "WMS_ZESTAW_JAKO_TOWAR",
            WmsProductSetAsProductAttributeValue = setAsProductValue
        });

    /// <summary>
    /// Keeps the items that have the given field, ProductId or ProductSetId, and returns their
    /// StockItemId.
    /// </summary>
    private static string[] References(JToken items, string kind) =>
        items.Where(i => i[kind] != null).Select(i => (string)i["Reference"]!["StockItemId"]!).ToArray();

    [Fact]
    public async Task ExportsGoodsWithTheirBarcodesAndSetsWithTheirComponents()
    {
        var items = await Export(0, 10);

        Assert.Equal(new[] { "1", "2", "4", "6" }, References(items, "ProductId"));
        var mug = items[0]!;
        // The mug has three barcodes: one comes out as the main barcode and the other two as
        // additional ones.
        Assert.Equal("5901234123457", mug["Barcode"]!["Barcode"]);
        Assert.Equal(350m, (decimal)mug["Barcode"]!["WeightInGrams"]!);
        Assert.Equal(new[] { "5901234123464", "5901234123471" }, mug["AdditionalBarcodes"]!.Select(b => (string)b["Barcode"]!));
        Assert.Equal("CERAMIKA", Assert.Single(mug["Manufacturers"]!)["ManufacturerCode"]);
        Assert.Equal("10", mug["Category"]!["CategoryReference"]);
        Assert.Equal("kg", items[2]!["Barcode"]!["MeasurementUnitSymbol"]);
        // Good 6 has no category, and the export gives null rather than leaving the field out.
        Assert.Equal(JTokenType.Null, items[3]!["Category"]!.Type);

        var set = Assert.Single(items, i => i["ProductSetId"] != null);
        Assert.Equal("5", set["Reference"]!["StockItemId"]);
        // Components read "product:quantity": 2 of product 1 and 2 of product 2.
        Assert.Equal(new[] { "1:2", "2:2" }, set["Components"]!.Select(c => $"{c["ProductReference"]}:{(decimal)c["Quantity"]!}"));
    }

    [Fact]
    public async Task PagesCountProductsNotBarcodeRows()
    {
        // Page size 2 takes two goods even though the mug alone has three barcode rows.
        Assert.Equal(new[] { "1", "2" }, References(await Export(0, 2), "ProductId"));
        Assert.Equal(new[] { "4", "6" }, References(await Export(1, 2), "ProductId"));
        // Only ids above 2 are taken, and the first such product is 4.
        Assert.Equal(new[] { "4" }, References(await Export(0, 1, lastImportedProductId: 2), "ProductId"));
    }

    [Fact]
    public async Task ExportsASetAsAProductOnlyWhenItsAttributeHoldsTheValue()
    {
        var items = await Export(0, 10, setAsProductValue: "NIE");

        Assert.Equal(new[] { "1", "2", "4", "5" }, References(items, "ProductId"));
        Assert.Equal(new[] { "6" }, References(items, "ProductSetId"));
    }
}
