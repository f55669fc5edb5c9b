using Neutron.Models.Observations;

namespace Neutron.DataAccess;

/// <summary>
/// Positional record compares by value; FetchLimit defaults to 0 when omitted.
/// </summary>
public record QueryMetricOptions(
    string SourceId,
    string MetricId,
    MetricType MetricType,
    string Resolution,
    int FetchLimit = 0);
