/*
 * Holds an optional identification string alongside an optional integer error code.
 */
namespace Neutron.Query.Dto.v1;

public class IdentificationValueDto
{
    public string? Value { get; init; }

    public int? ErrorCode { get; init; }
}
