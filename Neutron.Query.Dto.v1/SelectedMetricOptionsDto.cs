using System.Diagnostics.CodeAnalysis;

namespace Neutron.Query.Dto.v1;

/// <summary>
/// An options class to specify what type of metric to query for.
/// </summary>
[SuppressMessage(
    "Globalization",
    "CA1305:Specify IFormatProvider",
    Justification = "NSwag doesn't set default format.")]
public class SelectedMetricOptionsDto
{
    /// <summary>
    /// The name of the metric.
    /// </summary>
    public required string Metric { get; init; }

    /// <summary>
    /// The type of the metric.
    /// </summary>
    public required SelectedMetricType MetricType { get; init; }

    /// <summary>
    /// The approximate interval of time to subsample the data by. If unspecified, the resulting
    /// data will be in its native resolution.
    /// </summary>
    public required string Resolution { get; init; }

    /// <summary>
    /// This option allows the caller to fetch only a starting subset of the observations in the
    /// time range. If left unspecified, all observations in the specified time range will be
    /// returned.
    /// </summary>
    public int? FetchLimit { get; init; }
}
