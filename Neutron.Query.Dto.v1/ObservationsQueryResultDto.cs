namespace Neutron.Query.Dto.v1;

/// <summary>
/// Represents the result of a query for Observation events.
/// </summary>
/// <remarks>
/// Each Observation event in the resulting collection contains a set of metrics. Each metric
/// are of type measurement, classification, event, or identification.
/// </remarks>
public class ObservationsQueryResultDto
{
    /// <summary>
    /// The options that were used to perform the query that created this result object.
    /// </summary>
    public required ObservationsQueryOptionsDto Options { get; init; }

    /// <summary>
    /// The observations that matched the query.
    /// </summary>
    public required IEnumerable<ObservationDto> Series { get; init; }
}
