/*
 * A measured number with optional limits and an optional error code.
 */
namespace Neutron.Query.Dto.v1;

public class MeasurementValueDto
{
    public double? Value { get; init; }

    public MeasurementLimitsDto? Limits { get; init; }

    public int? ErrorCode { get; init; }
}
