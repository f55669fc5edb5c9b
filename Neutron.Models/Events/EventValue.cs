namespace Neutron.Models.Events;

/// <summary>
/// Event message text payload.
/// </summary>
/// <param name="Message">Event message.</param>
public record EventValue(string Message) : IDataValue;
