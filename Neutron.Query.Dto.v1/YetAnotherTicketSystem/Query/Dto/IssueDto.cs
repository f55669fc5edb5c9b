/*
 * Declares an immutable issue record with identifier, title and optional description.
 */
namespace YetAnotherTicketSystem.Query.Dto;

using YetAnotherTicketSystem.Query.Dto.Common;

public sealed record IssueDto(Guid Id, string Title, string? Description) : Dto(Id);
