/*
 * Checks two failure paths of running Optima work. An exception thrown inside DoAction reaches the
 * caller as the same object. ThreadRunner.Run throws TimeoutException when its action outlives the
 * timeout, yet still passes the action's later outcome to the callback.
 */
using EasyStorage.Common.Infrastructure.Logger;
using EasyStorage.Common.Infrastructure.Threading;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;
using Xunit;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

public class OptimaActionTests
{
    [Fact]
    public void ActionsOwnExceptionComesBackOutOfOptimaApplicationInstance()
    {
        var failure = new InvalidOperationException("action failed");
        var instance = new OptimaApplicationInstanceServiceFactory(new LoggerService<OptimaApplicationInstance>())
            .GetInstance("DEMO", "ADMIN", "");

        // Assert.Same shows the exception is passed on unwrapped.
        Assert.Same(failure, Assert.Throws<InvalidOperationException>(() => instance.DoAction(_ => throw failure, "Failing action")));
    }

    [Fact]
    public void ActionPastItsTimeoutThrowsAndItsLateFinishIsReported()
    {
        var failure = new InvalidOperationException("late failure");
        var lateFinish = new TaskCompletionSource<Exception?>();

        // The action sleeps 300 ms against a 50 ms timeout, so Run gives up first. The callback
        // gets the action's exception when the thread ends about 250 ms later.
        Assert.Throws<TimeoutException>(() => ThreadRunner.Run(
            () => { Thread.Sleep(300); throw failure; },
            ApartmentState.MTA,
            TimeSpan.FromMilliseconds(50),
            exception => lateFinish.SetResult(exception)));

        // The five-second bound stops the test from hanging if the callback never comes.
        Assert.True(lateFinish.Task.Wait(TimeSpan.FromSeconds(5)));
        Assert.Same(failure, lateFinish.Task.Result);
    }
}
