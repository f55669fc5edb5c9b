/*
 * Holds an optional classification string and an optional integer error code.
 */
namespace Neutron.Query.Dto.v1;

public class ClassificationValueDto
{
    public string? Value { get; init; }

    public int? ErrorCode { get; init; }
}
