namespace EasyStorage.Integration.Common.Modules.Warehouse.Documents.Enums;

/// <summary>
/// Rw issues goods from a warehouse, Pw receives them.
/// </summary>
public enum ExpenseIncomeDocumentType
{
    Rw,
    Pw
}
