/*
 * Contract for checking connectivity with the given Optima connection settings and returning the
 * result as a worker response message.
 */
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration;
using EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Modules.Configuration;

public interface ICheckConnectionService
{
    Task<CheckConnectionToWorkerResponseMessage> CheckConnection(CheckOptimaConnectionSettings checkConnectionSettings);
}
