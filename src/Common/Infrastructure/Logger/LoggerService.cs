/*
 * Builds log events that carry their source type's name, name=value properties and an optional
 * exception. Each event is written as one timestamped line to standard error at the chosen level,
 * followed by the exception's text when one was added.
 */
namespace EasyStorage.Common.Infrastructure.Logger;

public interface ILoggerService<T>
{
    LoggerEvent CreateEvent(string message);
}

/// <summary>
/// Writes each event to standard error, so that standard output carries only the answers.
/// </summary>
public class LoggerService<T> : ILoggerService<T>
{
    public LoggerEvent CreateEvent(string message) => new(typeof(T).Name, message);
}

public class LoggerEvent
{
    private readonly string _source;
    private readonly string _message;
    private readonly List<string> _properties = new();
    private Exception? _exception;

    public LoggerEvent(string source, string message)
    {
        _source = source;
        _message = message;
    }

    public LoggerEvent AddProperty(string name, object? value)
    {
        _properties.Add($"{name}={value}");
        return this;
    }

    public LoggerEvent AddException(Exception exception)
    {
        // Only the last exception added is kept.
        _exception = exception;
        return this;
    }

    public void LogInfo() => Log("INFO");

    public void LogWarning() => Log("WARN");

    public void LogError() => Log("ERROR");

    private void Log(string level)
    {
        // With properties x=1 and y=2, the line ends " [x=1, y=2]"; with none, nothing is
        // appended.
        var properties = _properties.Count > 0 ? $" [{string.Join(", ", _properties)}]" : string.Empty;
        Console.Error.WriteLine($"{DateTime.Now:O} {level} {_source}: {_message}{properties}");
        if (_exception != null)
        {
            Console.Error.WriteLine(_exception);
        }
    }
}
