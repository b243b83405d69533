/*
 * Describes one document line: an Optima product id and a whole-number quantity.
 */
namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima;

public class OptimaDocumentPosition
{
    public int OptimaProductId { get; set; }
    public int Quantity { get; set; }
}
