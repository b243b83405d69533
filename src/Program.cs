using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Configuration;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using Newtonsoft.Json.Linq;

// Reads one request a line on standard input and writes one answer a line on standard output; logs
// go to standard error. The environment variable DatabaseProvider overrides the settings file.
var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, ConfigurationConsts.SettingsFileName)));
var databaseProvider = Environment.GetEnvironmentVariable("DatabaseProvider") ?? (string?)settings["DatabaseProvider"];
var requestHandler = new RequestHandler(new DbConnectionFactory(databaseProvider));

while (Console.ReadLine() is { } line)
{
    if (!string.IsNullOrWhiteSpace(line))
    {
        Console.WriteLine(await requestHandler.HandleLine(line));
    }
}
