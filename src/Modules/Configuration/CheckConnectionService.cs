/*
 * Checks that Optima is reachable in two steps: a trivial query against the company database, then
 * an Optima session opened for the company and operator that runs an empty action. Any exception
 * from either step becomes a failed response carrying its message, so the method does not throw
 * for these failures.
 */
using Dapper;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Configuration;

public class CheckConnectionService : ICheckConnectionService
{
    private readonly DbConnectionFactory _dbConnectionFactory;
    private readonly OptimaApplicationInstanceServiceFactory _optimaApplicationInstanceServiceFactory;

    public CheckConnectionService(
        DbConnectionFactory dbConnectionFactory,
        OptimaApplicationInstanceServiceFactory optimaApplicationInstanceServiceFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _optimaApplicationInstanceServiceFactory = optimaApplicationInstanceServiceFactory;
    }

    /// <summary>
    /// Queries the company database, then logs into Optima; the first failure is the answer.
    /// </summary>
    public async Task<CheckConnectionToWorkerResponseMessage> CheckConnection(CheckOptimaConnectionSettings checkConnectionSettings)
    {
        try
        {
            // The database connection is disposed before the Optima login begins.
            await using (var connection = _dbConnectionFactory.Create(checkConnectionSettings.ConnectionString))
            {
                await connection.ExecuteScalarAsync<int>("SELECT 1");
            }

            _optimaApplicationInstanceServiceFactory
                .GetInstance(checkConnectionSettings.OptimaCompanyName, checkConnectionSettings.OperatorLogin, checkConnectionSettings.OperatorPassword)
                .DoAction(_ => { }, "Check connection");

            return new CheckConnectionToWorkerResponseMessage { Success = true };
        }
        catch (Exception e)
        {
            return new CheckConnectionToWorkerResponseMessage { Success = false, ErrorMessage = e.Message };
        }
    }
}
