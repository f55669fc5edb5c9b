namespace Neutron.Models.Observations;

/// <summary>Allowed value range for a measurement.</summary>
public record MeasurementRange(double? Low, double? High);
