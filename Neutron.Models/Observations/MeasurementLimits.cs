namespace Neutron.Models.Observations;

/// <summary>Warning and critical thresholds for a measurement.</summary>
public record MeasurementLimits(
    double? WarningLow,
    double? WarningHigh,
    double? CriticalLow,
    double? CriticalHigh);
