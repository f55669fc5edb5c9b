using Neutron.Models.Observations;

namespace Neutron.Models.Events;

/// <summary>
/// Represents a event with timestamps, source info, and custom data.
/// </summary>
/// <param name="Type">A string that describes the type of EventValue. For example: "error", "message" or "chat".</param>
public record EventInputValue(Guid Id, DateTime Timestamp, SourceInfo SourceInfo, string Type, EventValue Content)
{
    /// <summary>
    /// Ensures the timestamp is always stored in UTC format.
    /// </summary>
    public DateTime Timestamp { get; init; } = Timestamp.ToUniversalTime();
}
