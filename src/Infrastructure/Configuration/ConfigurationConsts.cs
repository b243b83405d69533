/*
 * Holds the file name of this worker's JSON settings file.
 */
namespace EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Configuration;

public static class ConfigurationConsts
{
    public const string SettingsFileName = "settings.integration.desktop.worker.optima.json";
}
