/*
 * Optional lower and upper bounds for a measurement; either may be null.
 */
namespace Neutron.Registry.Services.Agent;

public class MetricMeasurementRange
{
    public double? Low { get; set; }
    public double? High { get; set; }
}
