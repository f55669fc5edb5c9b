namespace YetAnotherTicketSystem.Query.Dto.Common;

/// <summary>
/// Base of the query records: every record is identified by its Id.
/// </summary>
public abstract record Dto(Guid Id);
