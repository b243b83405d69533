/*
 * Describes a product set for stock import with its components, each a product reference and a
 * decimal quantity. Its reference is the set id as text.
 */
using EasyStorage.Integration.Common.Modules.Stock.Shared;
using EasyStorage.Integration.Common.Shared.ImportEntity;

namespace EasyStorage.Integration.Common.Modules.Stock.ProductSet;

public record StockProductSetImportEntity(int ProductSetId, string Code, string Name, List<ProductSetComponentImportEntity> Components)
    : IImportEntity<StockItemImportEntityReference>
{
    public StockItemImportEntityReference Reference => new(ProductSetId.ToString());
}

public record ProductSetComponentImportEntity(string ProductReference, decimal Quantity);
