/*
 * Warning and critical thresholds on both sides of a measurement; each may be unset.
 */
namespace Neutron.Query.Dto.v1;

public class MeasurementLimitsDto
{
    public double? WarningLow { get; init; }

    public double? WarningHigh { get; init; }

    public double? CriticalLow { get; init; }

    public double? CriticalHigh { get; init; }
}
