using System.Runtime.ExceptionServices;

namespace EasyStorage.Common.Infrastructure.Threading;

public static class ThreadRunner
{
    /// <summary>
    /// Runs the action on a thread of its own and waits up to the timeout. The action's own
    /// exception is rethrown unchanged; when the wait runs out, TimeoutException is thrown and the
    /// late finish is reported to onFinishedAfterTimeout, with the action's exception or null.
    /// </summary>
    public static void Run(Action action, ApartmentState apartmentState, TimeSpan timeout, Action<Exception?> onFinishedAfterTimeout)
    {
        var sync = new object();
        var finished = false;
        var timedOut = false;
        Exception? exception = null;

        var thread = new Thread(() =>
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                exception = e;
            }

            lock (sync)
            {
                finished = true;
                if (!timedOut)
                {
                    return;
                }
            }

            onFinishedAfterTimeout(exception);
        })
        {
            IsBackground = true
        };
        // Off Windows there are no apartments: the thread runs without one.
        thread.TrySetApartmentState(apartmentState);
        thread.Start();
        thread.Join(timeout);

        lock (sync)
        {
            if (!finished)
            {
                timedOut = true;
                throw new TimeoutException($"The action did not finish within {timeout}.");
            }
        }

        if (exception != null)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }
}
