/*
 * Gives each document type code a fixed integer value.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Enum;

public enum DocumentTypeEnum
{
    FZ = 301,
    PW = 303,
    RW = 304,
    WZ = 306,
    PZ = 307,
    RO = 308,
    MM = 312,
    PWP = 317,
    RWS = 318
};
