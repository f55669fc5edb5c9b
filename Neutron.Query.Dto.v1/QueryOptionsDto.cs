namespace Neutron.Query.Dto.v1;

/// <summary>
/// Represents a query for Observation events. Use the other properties to specify what observation
/// event metric or metrics to query for, from which source, and what time range.
/// </summary>
public class QueryOptionsDto
{
    /// <summary>
    /// A collection of identifiers for the sources from which to retrieve observations.
    /// </summary>
    public required string[] SourceIds { get; init; }

    /// <summary>
    /// A collection of metrics to specify what time series data we're after.
    /// </summary>
    public required SelectedMetricOptionsDto[] Metrics { get; init; }

    /// <summary>
    /// The start of the time series. Time series data points will return points starting with this
    /// time.
    /// </summary>
    public required DateTime TimeStart { get; init; }

    /// <summary>
    /// The end of the time series. Time series data points will return points up to and including
    /// this time.
    /// </summary>
    public required DateTime TimeEnd { get; init; }
}
