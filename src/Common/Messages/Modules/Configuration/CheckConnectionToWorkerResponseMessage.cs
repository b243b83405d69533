namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration;

public class CheckConnectionToWorkerResponseMessage
{
    public bool Success { get; set; }
    /// <summary>
    /// Why the check failed; unset when it succeeded.
    /// </summary>
    public string? ErrorMessage { get; set; }
}
