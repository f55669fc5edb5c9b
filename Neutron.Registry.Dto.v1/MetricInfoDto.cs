namespace Neutron.Registry.Dto.v1;

/// <summary>
/// Data transfer object representing information about a specific metric.
/// </summary>
/// <param name="Id">
/// The identifier of the metric.
/// </param>
/// <param name="Type">
/// The data type of the metric.
/// </param>
/// <param name="Resolutions">
/// The temporal resolutions supported by this metric.
/// </param>
/// <param name="Name">
/// The display name of the metric.
/// </param>
/// <param name="Description">
/// Optional detailed description of the metric.
/// </param>
/// <param name="Categories">
/// Optional categories or tags for organizing and filtering metrics.
/// </param>
/// <seealso cref="SourceNodeDto"/>
public record MetricInfoDto(
    string Id,
    MetricInfoType Type,
    string[] Resolutions,
    string Name,
    string? Description = null,
    string[]? Categories = null);
