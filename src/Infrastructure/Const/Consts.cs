/*
 * Fixed time limits: an Optima action may run five minutes; mutex waits allow six.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Const;

public static class Consts
{
    public static readonly TimeSpan OptimaActionTimeout = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan OptimaMutexWaitTimeout = Consts.OptimaActionTimeout + TimeSpan.FromMinutes(1);
}
