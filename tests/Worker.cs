using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure;
using EasyStorage.Integration.Desktop.Worker.Optima.Infrastructure.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// Document numbers and the stand-in's standard error are shared by the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

/// <summary>
/// Sends requests through the request handling that the start uses, to the stand-in database
/// loaded by stubs/OptimaDb/start.sh.
/// </summary>
public static class Worker
{
    public const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=optima;Username=optima;Password=optima";
    public static readonly string Year = DateTime.Now.Year.ToString();

    private static readonly RequestHandler RequestHandler = new(new DbConnectionFactory(DbConnectionFactory.PostgreSql));

    public static async Task<JObject> Send(string type, object message) =>
        JObject.Parse(await RequestHandler.HandleLine(JsonConvert.SerializeObject(new { type, message })));

    public static async Task<JToken> Result(string type, object message)
    {
        var answer = await Send(type, message);
        return answer["result"] ?? throw new Xunit.Sdk.XunitException($"Error answer: {answer}");
    }
}
