/*
 * Identifies an exported purchase by its Optima document id and full number.
 */
namespace EasyStorage.Integration.Common.Modules.Purchase.Purchase;

public record PurchaseImportEntityReference(int PurchaseId, string DocumentNumber);
