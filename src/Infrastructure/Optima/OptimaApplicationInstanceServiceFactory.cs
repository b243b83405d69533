/*
 * Builds a new OptimaApplicationInstance on each call from the given company, login and password,
 * passing the single logger it was constructed with; the instances share only their static mutex.
 */
using EasyStorage.Common.Infrastructure.Logger;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;

public class OptimaApplicationInstanceServiceFactory
{
    private readonly ILoggerService<OptimaApplicationInstance> _loggerService;

    public OptimaApplicationInstanceServiceFactory(ILoggerService<OptimaApplicationInstance> loggerService)
    {
        _loggerService = loggerService;
    }

    public OptimaApplicationInstance GetInstance(string optimaCompanyName, string optimaLogin, string optimaPassword)
    {
        return new OptimaApplicationInstance(optimaCompanyName, optimaLogin, optimaPassword, _loggerService);
    }
}
