namespace EasyStorage.Common.Modules.Stock.MeasurementUnit;

public record MeasurementUnit(string Symbol);

/// <summary>
/// The measurement units that EasyStorage knows, by their symbols.
/// </summary>
public static class MeasurementUnits
{
    public static readonly MeasurementUnit ProductEach = new("pcs");
    public static readonly MeasurementUnit WeightKilogram = new("kg");
    public static readonly MeasurementUnit VolumeLitre = new("l");
    public static readonly MeasurementUnit SizeMetre = new("m");
    public static readonly MeasurementUnit ProductSquareMeter = new("m2");
}
