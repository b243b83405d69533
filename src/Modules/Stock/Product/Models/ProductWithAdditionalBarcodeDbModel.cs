/*
 * Holds the rows that ProductDbService's Dapper queries fill by column name. There are three
 * shapes: a good joined to its optional barcode, producer and category, the stock of a good in a
 * warehouse, and one component of a product set.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Stock.Product.Models;

/// <summary>
/// One row per product and barcode.
/// </summary>
public class ProductWithAdditionalBarcodeDbModel
{
    public int Twr_TwrId { get; set; }
    public string Twr_Kod { get; set; } = string.Empty;
    public string Twr_Nazwa { get; set; } = string.Empty;
    public string? Twr_Opis { get; set; }
    public string? Twr_NumerKat { get; set; }
    public string Twr_JM { get; set; } = string.Empty;
    public decimal Twr_WagaKG { get; set; }
    /// <summary>
    /// Producer columns come from a LEFT JOIN, so they stay null for a good whose producer id
    /// matches no row in CDN.Kontrahenci.
    /// </summary>
    public string? Knt_Kod { get; set; }
    public string? Knt_Nazwa1 { get; set; }
    /// <summary>
    /// Category columns are null when the good's group is not a row of the category type.
    /// </summary>
    public int? TwG_GIDNumer { get; set; }
    public string? TwG_Nazwa { get; set; }
    public bool TwE_Domyslny { get; set; }
    public string? TwE_EAN { get; set; }
}

/// <summary>
/// Filled through the ProductId, WarehouseSymbol and Stock aliases of GetStockInventory's query.
/// </summary>
public class ProductStockInventoryDbModel
{
    public int ProductId { get; set; }
    public string WarehouseSymbol { get; set; } = string.Empty;
    public decimal Stock { get; set; }
}

/// <summary>
/// One row per product set and component.
/// </summary>
public class ProductSetComponentDbModel
{
    public int Twr_TwrId { get; set; }
    public string Twr_Kod { get; set; } = string.Empty;
    public string Twr_Nazwa { get; set; } = string.Empty;
    /// <summary>
    /// The id of the good used as a component. The export sends it as text, as the component's
    /// product reference.
    /// </summary>
    public int TwR_SkladnikId { get; set; }
    public decimal TwR_Ilosc { get; set; }
}
