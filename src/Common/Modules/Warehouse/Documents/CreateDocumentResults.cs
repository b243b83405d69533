/*
 * Defines the result shapes for created MM transfers and for RW or PW documents. Each holds the
 * saved document number and, per position, the product, the warehouse, and the quantity requested
 * next to the quantity actually moved or adjusted.
 */
namespace EasyStorage.Integration.Common.Modules.Warehouse.Documents;

public class CreateMmDocumentResult
{
    /// <summary>
    /// Unset when no document was saved.
    /// </summary>
    public string? DocumentNumber { get; set; }
    public List<CreateMmDocumentPositionResult> CreateDocumentPositionsResult { get; set; } = new();
}

public class CreateMmDocumentPositionResult
{
    /// <summary>
    /// The requested and achieved quantities are kept side by side, so a caller can compare them
    /// for each position.
    /// </summary>
    public int ProductQuantityToMove { get; set; }
    public int ProductQuantityMoved { get; set; }
    public string ProductReference { get; set; } = string.Empty;
    public string SourceWarehouseReference { get; set; } = string.Empty;
}

public class CreateExpenseIncomeDocumentResult
{
    public string? DocumentNumber { get; set; }
    public List<CreateExpenseIncomeDocumentPositionResult> CreateDocumentPositionsResult { get; set; } = new();
}

public class CreateExpenseIncomeDocumentPositionResult
{
    public int ProductQuantityToAdjust { get; set; }
    public int ProductQuantityAdjusted { get; set; }
    public string ProductReference { get; set; } = string.Empty;
    public string WarehouseReference { get; set; } = string.Empty;
}
