namespace Neutron.Registry.Dto.v1;

/// <summary>
/// Represents the data required for updating an existing source node.
/// </summary>
/// <remarks>
/// This DTO carries the name, type, description, metrics and attributes of a source node.
/// </remarks>
public class UpdateSourceNodeDto
{
    /// <summary>
    /// Gets or sets the human-readable name of the source node.
    /// </summary>
    public string? Name { get; init; }

    /// <summary>
    /// Gets or sets the type identifier of the source system.
    /// </summary>
    public string? SourceType { get; init; }

    /// <summary>
    /// Gets or sets an optional text description of the source node.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Gets or sets the metrics that this source node supports.
    /// </summary>
    /// <seealso cref="MetricInfoDto"/>
    public IEnumerable<MetricInfoDto>? Metrics { get; init; }

    /// <summary>
    /// Gets or sets a dictionary of custom key-value attributes.
    /// </summary>
    public IReadOnlyDictionary<string, string>? Attributes { get; init; }
}
