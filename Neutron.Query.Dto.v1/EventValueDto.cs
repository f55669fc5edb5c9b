/*
 * Carries an event's message text, which must be set at initialization.
 */
namespace Neutron.Query.Dto.v1;

public class EventValueDto
{
    public required string Message { get; init; }
}
