namespace Neutron.Query.Dto.v1;

/// <summary>
/// Represents some attributes about the source of an observation.
/// </summary>
public class SourceDto
{
    /// <summary>
    /// The ID representing the source of the observation.
    /// </summary>
    public required string Id { get; init; }

    /// <summary>
    /// The name representing the source of the observation.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// A description for the source.
    /// </summary>
    public string Description { get; init; }

    /// <summary>
    /// The type of the source.
    /// </summary>
    /// <example>
    /// E.g. device, program, etc.
    /// </example>
    public string SourceType { get; init; }

    /// <summary>
    /// The ID representing the parent of the source, if any.
    /// </summary>
    public string ParentId { get; init; }

    /// <summary>
    /// Dictionary of attributes associated with the source.
    /// </summary>
    public IReadOnlyDictionary<string, string> Attributes { get; init; }
}
