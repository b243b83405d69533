/*
 * Contract for looking up integer ids by name through a connection string.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Administration.Dictionary.ES.Services;

public interface IOptimaESActionDictionaryService
{
    int GetWmsAttributeId(string connectionString, string attributeName);
    int GetWmsActionValue(string connectionString, string wmsActionName, string wmsActionValueText);
}
