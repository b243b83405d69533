/*
 * Product type values: Service is 0, Product is 1.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;

public enum ProductTypeEnum
{
    Service = 0,
    Product = 1
};
