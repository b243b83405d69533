/*
 * Collects COM objects as they are obtained and, on Dispose, attempts to release each one in
 * reverse order of tracking. A failed release is logged, and the remaining objects are still
 * released. The release extension skips null, non-COM objects and platforms other than Windows.
 */
using System.Runtime.InteropServices;
using EasyStorage.Common.Infrastructure.Logger;

namespace EasyStorage.Integration.Desktop.Worker.Common.Infrastructure;

/// <summary>
/// Tracks COM objects and releases them, newest first, when disposed.
/// </summary>
public sealed class ComScope : IDisposable
{
    private readonly ILoggerService<ComScope> _loggerService;
    /// <summary>
    /// Objects are kept in the order tracked; Dispose walks the list from the end and then empties
    /// it, so a second Dispose releases nothing.
    /// </summary>
    private readonly List<object> _tracked = new();

    public ComScope(ILoggerService<ComScope> loggerService)
    {
        _loggerService = loggerService;
    }

    public T Track<T>(T comObject)
    {
        // Null is returned as given but is not tracked.
        if (comObject != null)
        {
            _tracked.Add(comObject);
        }

        return comObject;
    }

    public void Dispose()
    {
        for (var i = _tracked.Count - 1; i >= 0; i--)
        {
            try
            {
                _tracked[i].FinalReleaseComObject();
            }
            catch (Exception e)
            {
                _loggerService.CreateEvent($"Error releasing COM object.")
                    .AddProperty("Type", _tracked[i].GetType().Name)
                    .AddException(e)
                    .LogError();
            }
        }

        _tracked.Clear();
    }
}

public static class ComObjectExtensions
{
    /// <summary>
    /// Releases a COM object; null and objects that are not COM objects are skipped.
    /// </summary>
    public static void FinalReleaseComObject(this object? comObject)
    {
        if (comObject != null && OperatingSystem.IsWindows() && Marshal.IsComObject(comObject))
        {
            Marshal.FinalReleaseComObject(comObject);
        }
    }
}
