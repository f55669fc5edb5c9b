using System;

namespace Neutron.DataInput.Dto.v1;

/// <summary>
/// *all fields are required*
/// Indicates an event that represents an entry into the system
/// </summary>
/// <param name="Id">The creator-assigned id for the event</param>
/// <param name="Timestamp">The date and time of the event (in UTC)</param>
/// <param name="SourceInfo">The sensor object linked to the source system</param>
/// <param name="Type">Indicates the type of message</param>
/// <param name="Message">Indicates the message being sent into the system</param>
public record EventInputDto(Guid Id, DateTime Timestamp, SourceInfoDto SourceInfo, string Type, string Message)
{
    /// <summary>
    /// The creator-assigned id for the event
    /// </summary>
    public Guid Id { get; init; } = Id;

    /// <summary>
    /// The date and time of the event (in UTC); a time without a kind is taken as UTC
    /// </summary>
    public DateTime Timestamp { get; init; } = Timestamp.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(Timestamp, DateTimeKind.Utc) : Timestamp.ToUniversalTime();

    /// <summary>
    /// The sensor object linked to the source system
    /// </summary>
    public SourceInfoDto SourceInfo { get; init; } = SourceInfo;

    /// <summary>
    /// Indicates the type of message
    /// </summary>
    public string Type { get; init; } = Type;

    /// <summary>
    /// Indicates the message being sent into the system
    /// </summary>
    public string Message { get; init; } = Message;
}
