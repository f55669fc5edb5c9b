namespace Neutron.Registry.Dto.v1;

/// <summary>
/// Data transfer object representing information about a source node in the registry.
/// Used to expose source node metadata, capabilities, and hierarchy information.
/// </summary>
/// <param name="Id">The unique identifier of the source node.</param>
/// <param name="Name">The human-readable name of the source node.</param>
/// <param name="SourceType">The type of source system.</param>
/// <param name="Description">Optional detailed description of the source.</param>
/// <param name="Metrics">The metrics provided by this source node.</param>
/// <param name="Children">Child nodes in the hierarchy.</param>
/// <param name="Attributes">Custom attributes and metadata.</param>
/// <param name="TimeSinceLastUpdate">Time elapsed since the last update was received.</param>
/// <remarks>
/// This DTO provides a snapshot of a source node's state,
/// including its capabilities (metrics), organization (hierarchy), and metadata (attributes).
/// </remarks>
/// <seealso cref="UpdateSourceNodeDto"/>
/// <seealso cref="MetricInfoDto"/>
public record SourceNodeDto(
    string Id,
    string Name,
    string SourceType,
    string? Description,
    IEnumerable<MetricInfoDto> Metrics,
    IEnumerable<SourceNodeDto> Children,
    IReadOnlyDictionary<string, string> Attributes,
    TimeSpan? TimeSinceLastUpdate = null);
