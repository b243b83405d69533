/*
 * Serialises work against the Optima COM application: DoAction takes a machine-wide named mutex,
 * runs the caller's action on a separate MTA thread under a time limit, then releases the mutex on
 * the calling thread. On that thread a fresh ApplicationClass is created, locked and logged into,
 * and its AdoSession is handed to the action; everything is torn down in reverse order afterwards.
 * COM failures and timeouts surface as EasyStorageExternalSystemException, while cleanup and mutex
 * errors are only logged.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CDNBase;
using EasyStorage.Common.Infrastructure.Exceptions;
using EasyStorage.Common.Infrastructure.Logger;
using EasyStorage.Common.Infrastructure.Threading;
using EasyStorage.Integration.Desktop.Worker.Common.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Const;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Optima;

public class OptimaApplicationInstance
{
    private readonly ILoggerService<OptimaApplicationInstance> _loggerService;
    private readonly string _login;
    private readonly string _password;
    private readonly string _optimaCompanyName;
    /// <summary>
    /// Static and named with the Global prefix, so all instances here and any process on the
    /// machine using this name share one lock; it starts unowned.
    /// </summary>
    private static readonly Mutex ConcurrencyMutex = new(false, "Global\\EasyStorage.OptimaMutex");

    public OptimaApplicationInstance(
        string optimaCompanyName,
        string login,
        string password,
        ILoggerService<OptimaApplicationInstance> loggerService)
    {
        _optimaCompanyName = optimaCompanyName;
        _login = login;
        // A null password becomes an empty string before reaching the login calls.
        _password = password ?? string.Empty;
        _loggerService = loggerService;
    }

    public void DoAction(Action<AdoSession> action, string name)
    {
        // Acquired outside the try, so a wait timeout leaves before ReleaseMutex, which throws for
        // a mutex this thread does not own.
        AcquireMutex();
        try
        {
            RunOnThreadWithTimeout(action, name);
        }
        finally
        {
            // Released on the thread that acquired it, as a Mutex is thread-owned; the action runs
            // elsewhere.
            ReleaseMutex();
        }
    }

    private void RunOnThreadWithTimeout(Action<AdoSession> action, string name)
    {
        try
        {
            // Runs the action on its own MTA thread for at most five minutes; the last argument, a
            // callback taking an exception, logs a warning through LogFinishedAfterTimeout.
            ThreadRunner.Run(
                () => DoActionOnCurrentThread(action, name),
                ApartmentState.MTA,
                Consts.OptimaActionTimeout,
                exception => LogFinishedAfterTimeout(name, exception));
        }
        catch (TimeoutException)
        {
            _loggerService.CreateEvent($"Optima action timed out - abandoning thread")
                .AddProperty("ActionName", name)
                .AddProperty("TimeoutSeconds", Consts.OptimaActionTimeout.TotalSeconds)
                .LogError();

            throw new EasyStorageExternalSystemException(
                $"Optima action '{name}' timed out after {Consts.OptimaActionTimeout.TotalSeconds} seconds.");
        }
    }

    private void LogFinishedAfterTimeout(string name, Exception? exception)
    {
        var evt = _loggerService.CreateEvent($"Optima action finished after timeout - thread was abandoned")
            .AddProperty("ActionName", name)
            .AddProperty("Succeeded", exception == null);

        if (exception != null)
        {
            evt.AddException(exception);
        }

        evt.LogWarning();
    }

    private void DoActionOnCurrentThread(Action<AdoSession> action, string name)
    {
        ApplicationClass? app = null;
        ILogin? login = null;
        AdoSession? session = null;
        bool appLocked = false;

        try
        {
            app = new ApplicationClass();
            app.LockApp(1, 5000, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing);
            // Set only after LockApp returns, so Shutdown unlocks only an application that was
            // locked.
            appLocked = true;

            login = Login(app);
            session = login.CreateSession();
            _loggerService.CreateEvent($"Optima session created").LogInfo();

            ExecuteAction(session, action, name);
        }
        catch (COMException e)
        {
            _loggerService.CreateEvent($"Optima action failed")
                .AddProperty("ActionName", name)
                .AddException(e)
                .LogError();

            throw new EasyStorageExternalSystemException(e.Message);
        }
        finally
        {
            Shutdown(app, login, session, appLocked);
        }
    }

    private void AcquireMutex()
    {
        _loggerService.CreateEvent($"Optima mutex - acquiring").LogInfo();
        try
        {
            // Six minutes, one longer than an action may run, so a waiter can outlast a holder
            // using its full time.
            if (!ConcurrencyMutex.WaitOne(Consts.OptimaMutexWaitTimeout))
            {
                throw new EasyStorageExternalSystemException(
                    $"Timed out after {Consts.OptimaMutexWaitTimeout.TotalSeconds} seconds " +
                    $"waiting for another Optima operation to finish.");
            }
        }
        catch (AbandonedMutexException e)
        {
            _loggerService.CreateEvent($"Optima mutex - acquired abandoned mutex").AddException(e).LogWarning();
        }
        _loggerService.CreateEvent($"Optima mutex - acquired").LogInfo();
    }

    private ILogin Login(ApplicationClass app)
    {
        // Version.Parse throws on a non-numeric version. Example: 2026.3 is at least 2026.2, so
        // the subscription check runs; 2024.1 goes straight to Login.
        var ver = Version.Parse(app.Version);
        var requiredVersion = new Version(2026, 2);

        // The && short-circuits, so older versions never call IsSubscriptionKeyTypeForCompany.
        if (ver >= requiredVersion &&
            app.IsSubscriptionKeyTypeForCompany(_login, _optimaCompanyName) == 1)
        {
            return app.LoginSubscription(_login, _password, _optimaCompanyName,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        return app.Login(_login, _password, _optimaCompanyName,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
            Type.Missing, Type.Missing, Type.Missing);
    }

    private void ExecuteAction(AdoSession session, Action<AdoSession> action, string name)
    {
        _loggerService.CreateEvent($"Optima action starting")
            .AddProperty("ActionName", name)
            .LogInfo();

        var stopwatch = Stopwatch.StartNew();
        try
        {
            action(session);
        }
        finally
        {
            stopwatch.Stop();
        }

        // Reached only when the action returns normally; a thrown exception skips this log.
        _loggerService.CreateEvent($"Optima action finished")
            .AddProperty("ActionName", name)
            .AddProperty("ElapsedSeconds", stopwatch.Elapsed.TotalSeconds)
            .LogInfo();
    }

    /// <summary>
    /// Each release has its own try so one failure does not skip the rest.
    /// </summary>
    private void Shutdown(ApplicationClass? app, ILogin? login, AdoSession? session, bool appLocked)
    {
        try
        {
            session.FinalReleaseComObject();
        }
        catch (Exception e)
        {
            _loggerService.CreateEvent($"Error releasing Optima session COM.").AddException(e).LogError();
        }

        try
        {
            login.FinalReleaseComObject();
        }
        catch (Exception e)
        {
            _loggerService.CreateEvent($"Error releasing Optima login COM.").AddException(e).LogError();
        }

        if (appLocked)
        {
            try
            {
                app?.UnlockApp();
            }
            catch (Exception e)
            {
                _loggerService.CreateEvent($"Error unlocking Optima application.").AddException(e).LogError();
            }
        }

        try
        {
            app.FinalReleaseComObject();
        }
        catch (Exception e)
        {
            _loggerService.CreateEvent($"Error releasing Optima application COM.").AddException(e).LogError();
        }
    }

    private void ReleaseMutex()
    {
        _loggerService.CreateEvent($"Optima mutex - releasing").LogInfo();
        try
        {
            // Failures are logged, not rethrown, so they cannot replace an exception already
            // leaving DoAction.
            ConcurrencyMutex.ReleaseMutex();
            _loggerService.CreateEvent($"Optima mutex - released").LogInfo();
        }
        catch (Exception e)
        {
            _loggerService.CreateEvent($"Error releasing Optima mutex.").AddException(e).LogError();
        }
    }
}
