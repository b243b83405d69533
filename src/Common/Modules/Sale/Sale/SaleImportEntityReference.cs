/*
 * Identifies an exported sale by its Optima document id and full number.
 */
namespace EasyStorage.Integration.Common.Modules.Sale.Sale;

public record SaleImportEntityReference(int SaleId, string DocumentNumber);
