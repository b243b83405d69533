/*
 * Internal enum whose only member, ProductCategory, has the value -16.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;

enum GidTypeEnum
{
    ProductCategory = -16
};
