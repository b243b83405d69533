/*
 * Checks that CheckOptimaConnectionSettings reports success for a reachable database with a login,
 * and otherwise gives an error message naming the cause.
 */
using Xunit;

namespace EasyStorage.Integration.Desktop.Worker.Optima.Tests;

public class CheckConnectionTests
{
    [Theory]
    [InlineData(Worker.ConnectionString, "ADMIN", null)]
    [InlineData("Host=127.0.0.1;Database=no_such_company;Username=optima;Password=optima", "ADMIN", "no_such_company")]
    [InlineData(Worker.ConnectionString, "", "Operator login is empty.")]
    public async Task ChecksTheDatabaseAndTheLogin(string connectionString, string operatorLogin, string? error)
    {
        var result = await Worker.Result("CheckOptimaConnectionSettings", new
        {
            ConnectionString = connectionString,
            OptimaCompanyName = "DEMO",
            OperatorLogin = operatorLogin,
            OperatorPassword = ""
        });

        Assert.Equal(error == null, (bool)result["Success"]!);
        // For a success the expected text is empty, which any message contains, so only the flag
        // decides.
        Assert.Contains(error ?? "", (string?)result["ErrorMessage"] ?? "");
    }
}
