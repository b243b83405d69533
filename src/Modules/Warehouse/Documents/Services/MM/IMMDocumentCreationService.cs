/*
 * Contract for creating an MM document in Optima from the given document data, returning the
 * creation result asynchronously.
 */
using EasyStorage.Integration.Common.Modules.Warehouse.Documents;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Warehouse.Documents.Optima.MM;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Warehouse.Documents.Services.MM;

public interface IMMDocumentCreationService
{
    Task<CreateMmDocumentResult> CreateDocument(OptimaCreateMMDocument documentData);
}
