namespace Neutron.Models.Observations;

/// <summary>Metadata about a measurement type.</summary>
public record MeasurementMeta(
    string Name,
    string Description,
    string Unit,
    MeasurementRange? Range = null);
