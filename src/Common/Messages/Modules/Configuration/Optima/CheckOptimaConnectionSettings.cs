namespace EasyStorage.Integration.Desktop.Worker.Common.Messages.Modules.Configuration.Optima;

/// <summary>
/// What it takes to reach Optima: its company database, and a login to the company as an operator.
/// </summary>
public class OptimaConnectionSettings
{
    public string ConnectionString { get; set; } = string.Empty;
    public string OptimaCompanyName { get; set; } = string.Empty;
    public string OperatorLogin { get; set; } = string.Empty;
    public string OperatorPassword { get; set; } = string.Empty;
}

public class CheckOptimaConnectionSettings : OptimaConnectionSettings
{
}
