/*
 * Sealed project records at several detail levels, each handing its identifier to the base Dto.
 */
namespace YetAnotherTicketSystem.Query.Dto;

using YetAnotherTicketSystem.Query.Dto.Common;

public sealed record ProjectDto(Guid Id, string Name) : Dto(Id);

public sealed record ProjectDetailDto(Guid Id, string Name, string? Description) : Dto(Id);

/// <summary>
/// Record equality compares Issues by reference, so equal contents in separate sequences are
/// unequal.
/// </summary>
public sealed record ProjectWithIssuesDto(Guid Id, string Name, IEnumerable<IssueDto> Issues) : Dto(Id);

public sealed record ProjectCommentDto(Guid Id, string CommentText, Guid AuthorId) : Dto(Id);

public sealed record ProjectWithCommentsDto(Guid Id, string Name, IEnumerable<ProjectCommentDto> Comments)
    : Dto(Id);
