namespace Neutron.Query.Api.Utils;

/// <summary>
/// Error body of the query endpoints: the message, the numeric status code and its name.
/// </summary>
public record StatusDetails<TMessage, TCode, TStatus>(TMessage Message, TCode Code, TStatus Status);
