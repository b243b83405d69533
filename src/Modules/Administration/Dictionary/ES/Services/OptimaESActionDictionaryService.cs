/*
 * Looks up ids in Optima's attribute definition tables: the id of an attribute by its code, and
 * the id of one of its values by attribute code and value text. Each lookup opens its own
 * connection. A missing row raises EasyStorageExternalSystemException naming what was not found.
 */
using Dapper;
using EasyStorage.Common.Infrastructure.Exceptions;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Administration.Dictionary.ES.Services;

/// <summary>
/// Reads Optima's attribute definitions. A name or text that is not there is an error, never an id.
/// </summary>
public class OptimaESActionDictionaryService : IOptimaESActionDictionaryService
{
    private readonly DbConnectionFactory _dbConnectionFactory;

    public OptimaESActionDictionaryService(DbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public int GetWmsAttributeId(string connectionString, string attributeName)
    {
        using var connection = _dbConnectionFactory.Create(connectionString);
        // Reading the value as a nullable int turns "no row" into null, which the ?? operator
        // turns into the exception instead of returning 0.
        return connection.QueryFirstOrDefault<int?>(
                "SELECT DeA_DeAId FROM CDN.DefAtrybuty WHERE DeA_Kod = @attributeName", new { attributeName })
            ?? throw new EasyStorageExternalSystemException($"Optima has no attribute '{attributeName}'.");
    }

    public int GetWmsActionValue(string connectionString, string wmsActionName, string wmsActionValueText)
    {
        using var connection = _dbConnectionFactory.Create(connectionString);
        // The join ties the value to its attribute, so a text that exists only under another
        // attribute is not found.
        return connection.QueryFirstOrDefault<int?>(@"
                SELECT e.DAE_DAEId FROM CDN.DefAtrElem e JOIN CDN.DefAtrybuty d ON d.DeA_DeAId = e.DAE_DeAId
                WHERE d.DeA_Kod = @wmsActionName AND e.DAE_Wartosc = @wmsActionValueText", new { wmsActionName, wmsActionValueText })
            ?? throw new EasyStorageExternalSystemException($"Optima attribute '{wmsActionName}' has no value '{wmsActionValueText}'.");
    }
}
