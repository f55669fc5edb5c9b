/*
 * Summary statistics over a set of measurements; every field is nullable, so any statistic may be
 * absent.
 */
namespace Neutron.Query.Dto.v1;

public class MeasurementAggregateValueDto
{
    public double? Median { get; init; }

    public double? Min { get; init; }

    public double? Max { get; init; }

    public double? Stddev { get; init; }

    public long? Count { get; init; }

    public double? Mean { get; init; }

    public double? Sum { get; init; }

    /// <summary>
    /// The quartiles bracket Median, which is the second quartile.
    /// </summary>
    public double? FirstQuartile { get; init; }

    public double? ThirdQuartile { get; init; }
}
