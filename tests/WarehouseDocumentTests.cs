using Newtonsoft.Json.Linq;
using Xunit;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

public class WarehouseDocumentTests
{
    /// <summary>
    /// A position is an Optima product id and a requested quantity.
    /// </summary>
    private static object Position(int productId, int quantity) => new { OptimaProductId = productId, Quantity = quantity };

    private static Task<JObject> CreateMm(string source, params object[] positions) =>
        Worker.Send("OptimaCreateMMDocument", new
        {
            Worker.ConnectionString,
            OptimaCompanyName = "DEMO",
            OperatorLogin = "ADMIN",
            SourceWarehouseSymbol = source,
            DestinationWarehouseSymbol = "sklep",
            Positions = positions
        });

    private static Task<JObject> CreateRwPw(string documentType, string[] warehouses, params object[] positions) =>
        Worker.Send("OptimaCreateRwPwDocument", new
        {
            Worker.ConnectionString,
            OptimaCompanyName = "DEMO",
            OperatorLogin = "ADMIN",
            DocumentType = documentType,
            WarehousesSymbols = warehouses,
            DocumentCategoryName = "Inwentaryzacja roczna 2026",
            Positions = positions
        });

    [Fact]
    public async Task MmMovesWhatTheSourceWarehouseHolds()
    {
        // Requests of 10, 3 and 0 move 4, 3 and 0, because product 1 only has 4 in MAG. The
        // lower-case 'mag' still finds MAG.
        var result = (await CreateMm("mag", Position(1, 10), Position(2, 3), Position(4, 0)))["result"]!;

        Assert.Matches($"^MM/[0-9]+/{Worker.Year}$", (string)result["DocumentNumber"]!);
        Assert.Equal(new[] { 4, 3, 0 }, result["CreateDocumentPositionsResult"]!.Select(p => (int)p["ProductQuantityMoved"]!));
    }

    [Fact]
    public async Task MmSavesNothingWhenNothingMoves()
    {
        // SKLEP holds neither product, so every position moves 0 and no document number is
        // returned.
        var result = (await CreateMm("SKLEP", Position(1, 5), Position(3, 1)))["result"]!;

        Assert.Equal(JTokenType.Null, result["DocumentNumber"]!.Type);
        Assert.All(result["CreateDocumentPositionsResult"]!, p => Assert.Equal(0, (int)p["ProductQuantityMoved"]!));
    }

    [Fact]
    public async Task RwIssuesFromTheWarehousesInTurnAsFarAsTheirStockGoes()
    {
        var error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        JToken documents;
        try
        {
            documents = (await CreateRwPw("Rw", new[] { "mag", "SKLEP", "HURT" }, Position(1, 10)))["result"]!;
        }
        finally
        {
            Console.SetError(error);
        }

        // The 10 requested are taken in warehouse order: MAG gives 4, SKLEP has none and gets no
        // document, and HURT gives the remaining 6. ProductQuantityToAdjust is what is still owed
        // when a warehouse's turn comes: 10, then 6.
        Assert.Equal(2, documents.Count());
        var fromMag = documents[0]!["CreateDocumentPositionsResult"]![0]!;
        Assert.Equal(("MAG", 10, 4), ((string)fromMag["WarehouseReference"]!, (int)fromMag["ProductQuantityToAdjust"]!, (int)fromMag["ProductQuantityAdjusted"]!));
        var fromHurt = documents[1]!["CreateDocumentPositionsResult"]![0]!;
        Assert.Equal(("HURT", 6, 6), ((string)fromHurt["WarehouseReference"]!, (int)fromHurt["ProductQuantityToAdjust"]!, (int)fromHurt["ProductQuantityAdjusted"]!));
        Assert.Contains($"saved RW {documents[0]!["DocumentNumber"]}: source warehouse 1,", log.ToString());
        // ReplaceLineEndings makes the check independent of the newline that
        // Console.Error.WriteLine uses on the platform.
        Assert.Contains("lines: product 1 x 4 in warehouse 1\n", log.ToString().ReplaceLineEndings("\n"));
        Assert.Contains("lines: product 1 x 6 in warehouse 3\n", log.ToString().ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task PwReceivesIntoTheFirstWarehouseUnderItsCategory()
    {
        // PW takes the whole quantity into the first listed warehouse, giving one document.
        var documents = (await CreateRwPw("Pw", new[] { "HURT", "MAG" }, Position(4, 3)))["result"]!;

        var document = Assert.Single(documents);
        Assert.Matches($"^PW/[0-9]+/{Worker.Year}$", (string)document["DocumentNumber"]!);
        Assert.Equal("HURT", document["CreateDocumentPositionsResult"]![0]!["WarehouseReference"]);
    }

    [Fact]
    public async Task UnknownWarehouseIsRefused()
    {
        // One unknown symbol among known ones is enough to refuse the request.
        Assert.Equal("Warehouse not found in the external system.", (string)(await CreateRwPw("Rw", new[] { "MAG", "NOPE" }, Position(1, 1)))["error"]!);
        Assert.Equal("Warehouse not found in the external system.", (string)(await CreateMm("NOPE", Position(1, 1)))["error"]!);
    }
}
