/*
 * Contract for creating RW/PW documents from the given data; one request yields a list of creation
 * results.
 */
using EasyStorage.Integration.Common.Modules.Warehouse.Documents;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.RwPw;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.RwPw;

public interface IRwPwDocumentCreationService
{
    Task<List<CreateExpenseIncomeDocumentResult>> CreateDocument(OptimaCreateRwPwDocument documentData);
}
