/*
 * Refers to an image by an optional URI string, with an optional error code.
 */
namespace Neutron.Query.Dto.v1;

public class ImageValueDto
{
    public string? Uri { get; init; }

    public int? ErrorCode { get; init; }
}
