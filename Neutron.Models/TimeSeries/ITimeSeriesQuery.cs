using Neutron.Models.Observations;

namespace Neutron.Models.TimeSeries;

/// <summary>
/// One source and metric to read as a time series at a resolution; a FetchLimit of 0 means no limit.
/// </summary>
public interface ITimeSeriesQuery
{
    string SourceId { get; }
    string MetricId { get; }
    MetricType MetricType { get; }
    string Resolution { get; }
    int FetchLimit { get; }
}
