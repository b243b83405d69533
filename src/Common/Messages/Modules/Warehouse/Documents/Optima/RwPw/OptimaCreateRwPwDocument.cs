using EasyStorage.Integration.Common.Modules.Warehouse.Documents.Enums;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.RwPw;

/// <summary>
/// Issues (RW) the positions from the warehouses, in the order given, or receives (PW) them into
/// the first one.
/// </summary>
public class OptimaCreateRwPwDocument : OptimaConnectionSettings
{
    public ExpenseIncomeDocumentType DocumentType { get; set; }
    public List<string> WarehousesSymbols { get; set; } = new();
    public bool? CreateDocumentInBuffer { get; set; }
    public string? DocumentCategoryName { get; set; }
    public string? Comment { get; set; }
    public List<OptimaDocumentPosition> Positions { get; set; } = new();
}
