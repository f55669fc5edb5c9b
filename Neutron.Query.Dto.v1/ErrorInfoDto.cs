/*
 * Describes an error through an optional numeric code and an optional message.
 */
namespace Neutron.Query.Dto.v1;

public class ErrorInfoDto
{
    public int? Code { get; init; }

    public string? Message { get; init; }
}
