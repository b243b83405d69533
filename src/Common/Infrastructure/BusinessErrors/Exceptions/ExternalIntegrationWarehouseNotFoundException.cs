/*
 * Defines the exception raised when a warehouse cannot be found in the external system.
 */
namespace EasyStorage.Common.Infrastructure.BusinessErrors.Exceptions;

public class ExternalIntegrationWarehouseNotFoundException : Exception
{
    public ExternalIntegrationWarehouseNotFoundException() : base("Warehouse not found in the external system.")
    {
    }
}
