using System.Diagnostics.CodeAnalysis;

namespace Neutron.Query.Dto.v1;

/// <summary>
/// Represents the options to use when querying for observations.
/// </summary>
[SuppressMessage(
    "Globalization",
    "CA1305:Specify IFormatProvider",
    Justification = "NSwag doesn't set default format provider.")]
public class ObservationsQueryOptionsDto
{
    /// <summary>
    /// The ID of the source to fetch observations for.
    /// </summary>
    public required string SourceId { get; init; }

    /// <summary>
    /// The IDs of the metrics to fetch observations for.
    /// </summary>
    public required string[] MetricIds { get; init; }

    /// <summary>
    /// The start time of the observations.
    /// </summary>
    public required DateTime TimeStart { get; init; }

    /// <summary>
    /// The end time of the observations.
    /// </summary>
    public required DateTime TimeEnd { get; init; }

    /// <summary>
    /// This option allows the caller to fetch only a starting subset of the observations in the
    /// time range. If left unspecified, all observations in the specified time range will be
    /// returned.
    /// </summary>
    public int? FetchLimit { get; init; }

    /// <summary>
    /// Specifies the offset from which to start fetching observations in the time range. This can
    /// be paired with <see cref="FetchLimit"/> to further specify a subset for iterative fetching.
    /// </summary>
    public int? FetchOffset { get; init; }
}
