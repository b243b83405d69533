/*
 * Reads goods, product sets and stock from Optima's CDN tables with Dapper, opening a new
 * connection from DbConnectionFactory for each call. Get and GetProductSets split goods by the
 * same attribute test. Goods with Twr_Produkt 0, or those carrying the set-as-product attribute
 * value, go out as products (Get also requires the product type). Goods with Twr_Produkt 1 that
 * lack that value go out as sets. Both methods first build a page of ids with PageOfProductIds,
 * then join that page to barcode or component rows, so the page size counts goods and not joined
 * rows.
 */
using Dapper;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;
using EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Models;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Services.Db;

public class ProductDbService
{
    /// <summary>
    /// The product carries the set-as-product attribute with its value.
    /// </summary>
    private const string HasSetAsProductAttribute = @"EXISTS (
        SELECT 1 FROM CDN.TwrAtrybuty a JOIN CDN.DefAtrybuty d ON d.DeA_DeAId = a.TwA_DeAId
        WHERE a.TwA_TwrId = p.Twr_TwrId AND d.DeA_Kod = @attributeName AND a.TwA_WartoscTxt = @attributeValue)";

    private readonly DbConnectionFactory _dbConnectionFactory;

    public ProductDbService(DbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    /// <summary>
    /// Goods other than product sets, and the sets exported as products, one row per barcode.
    /// </summary>
    public async Task<IEnumerable<ProductWithAdditionalBarcodeDbModel>> Get(
        string connectionString,
        int skip,
        int take,
        int lastImportedProductId,
        string attributeName,
        string attributeValue,
        List<int>? exactProductIds)
    {
        // PageOfProductIds adds skip, take and the attribute values to this same object, and it is
        // then passed to the outer query. productType serves the subquery and categoryType serves
        // the outer join.
        var parameters = new DynamicParameters(new
        {
            productType = (int)ProductTypeEnum.Product,
            categoryType = (int)GidTypeEnum.ProductCategory
        });
        var productIds = PageOfProductIds(
            $"p.Twr_Typ = @productType AND (p.Twr_Produkt = 0 OR {HasSetAsProductAttribute})",
            parameters, skip, take, lastImportedProductId, attributeName, attributeValue, exactProductIds);

        using var connection = _dbConnectionFactory.Create(connectionString);
        // The LEFT JOIN to TwrEan gives one row per barcode: a good with three barcodes gives
        // three rows with the same good columns, and a good without any gives one row with null
        // barcode columns. Ordering by id keeps the rows of one good together.
        return await connection.QueryAsync<ProductWithAdditionalBarcodeDbModel>($@"
            SELECT t.Twr_TwrId, t.Twr_Kod, t.Twr_Nazwa, t.Twr_Opis, t.Twr_NumerKat, t.Twr_JM, t.Twr_WagaKG,
                k.Knt_Kod, k.Knt_Nazwa1, g.TwG_GIDNumer, g.TwG_Nazwa, e.TwE_Domyslny, e.TwE_EAN
            FROM CDN.Towary t
            LEFT JOIN CDN.TwrEan e ON e.TwE_TwrId = t.Twr_TwrId
            LEFT JOIN CDN.Kontrahenci k ON k.Knt_KntId = t.Twr_ProducentId
            LEFT JOIN CDN.TwrGrupy g ON g.TwG_GIDNumer = t.Twr_TwGGIDNumer AND g.TwG_GIDTyp = @categoryType
            WHERE t.Twr_TwrId IN ({productIds})
            ORDER BY t.Twr_TwrId", parameters);
    }

    /// <summary>
    /// Product sets other than those exported as products, one row per component.
    /// </summary>
    public async Task<IEnumerable<ProductSetComponentDbModel>> GetProductSets(
        string connectionString,
        int skip,
        int take,
        int lastImportedProductSetId,
        string attributeName,
        string attributeValue,
        int? exactProductSetId)
    {
        // Left empty because every parameter this query needs is added by PageOfProductIds.
        var parameters = new DynamicParameters();
        var productSetIds = PageOfProductIds(
            $"p.Twr_Produkt = 1 AND NOT {HasSetAsProductAttribute}",
            parameters, skip, take, lastImportedProductSetId, attributeName, attributeValue,
            exactProductSetId.HasValue ? new List<int> { exactProductSetId.Value } : null);

        using var connection = _dbConnectionFactory.Create(connectionString);
        // The inner join drops a set without component rows. Such a set still takes a place in the
        // page.
        return await connection.QueryAsync<ProductSetComponentDbModel>($@"
            SELECT t.Twr_TwrId, t.Twr_Kod, t.Twr_Nazwa, r.TwR_SkladnikId, r.TwR_Ilosc
            FROM CDN.Towary t
            JOIN CDN.TwrReceptury r ON r.TwR_TwrId = t.Twr_TwrId
            WHERE t.Twr_TwrId IN ({productSetIds})
            ORDER BY t.Twr_TwrId, r.TwR_SkladnikId", parameters);
    }

    /// <summary>
    /// The stock of each product in each warehouse that holds a stock row for it.
    /// </summary>
    public async Task<List<ProductStockInventoryDbModel>> GetStockInventory(string connectionString, List<int> productIds)
    {
        var parameters = new DynamicParameters();
        // The text AddList returns goes straight after IN, so it carries its own parentheses.
        var ids = parameters.AddList("productId", productIds);

        using var connection = _dbConnectionFactory.Create(connectionString);
        return (await connection.QueryAsync<ProductStockInventoryDbModel>($@"
            SELECT i.TwI_TwrId AS ProductId, m.Mag_Symbol AS WarehouseSymbol, i.TwI_Ilosc AS Stock
            FROM CDN.TwrIlosci i
            JOIN CDN.Magazyny m ON m.Mag_MagId = i.TwI_MagId
            WHERE i.TwI_TwrId IN {ids}", parameters)).ToList();
    }

    /// <summary>
    /// Pages count goods, not their barcode or component rows: the exact ids when given, else the
    /// ids above the last imported one, in id order.
    /// </summary>
    private static string PageOfProductIds(
        string condition,
        DynamicParameters parameters,
        int skip,
        int take,
        int lastImportedId,
        string attributeName,
        string attributeValue,
        List<int>? exactIds)
    {
        // Merged into the caller's parameters, because the returned SQL is run as part of the
        // caller's query and not here.
        parameters.AddDynamicParams(new { skip, take, lastImportedId, attributeName, attributeValue });
        // Any non-null list replaces the last-imported filter. Skip and take still apply to the
        // listed ids.
        var idCondition = exactIds != null
            ? $"p.Twr_TwrId IN {parameters.AddList("exactId", exactIds)}"
            : "p.Twr_TwrId > @lastImportedId";

        // OFFSET needs the ORDER BY. With ids 1, 2, 4 and 6, skip 2 and take 2 give 4 and 6.
        return $@"SELECT p.Twr_TwrId FROM CDN.Towary p WHERE {condition} AND {idCondition}
            ORDER BY p.Twr_TwrId OFFSET @skip ROWS FETCH NEXT @take ROWS ONLY";
    }
}
