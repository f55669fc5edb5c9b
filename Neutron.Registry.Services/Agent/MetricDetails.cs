/*
 * Describes one metric reported by a source: its kind, display name, description, categories, unit
 * and expected value range.
 */
namespace Neutron.Registry.Services.Agent;

public class MetricDetails
{
    public MetricType Type { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }

    // Classification
    public string[]? Categories { get; set; }

    // Measurement
    public string? Unit { get; set; }
    public MetricMeasurementRange? Range { get; set; }
}
