using System;

namespace Neutron.Models.Queries;

/// <summary>
/// The observations of one source in a time window, kept to the given metric ids (all when empty).
/// </summary>
public class ObservationsQueryOptions
{
    public string SourceId { get; init; }

    public string[] MetricIds { get; init; } = [];

    public DateTime TimeStart { get; init; }

    public DateTime TimeEnd { get; init; }

    /// <summary>
    /// Null or 0 means no limit.
    /// </summary>
    public int? FetchLimit { get; init; }
}
