/*
 * Describes a query for one metric of one source at a named resolution, usable wherever an
 * ITimeSeriesQuery is expected; any metric type other than the four listed maps to the event
 * series class name.
 */
using Neutron.Models.Observations;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess;

public record QueryMetricOptions(
    string SourceId,
    string MetricId,
    MetricType MetricType,
    string Resolution,
    int FetchLimit = 0) : ITimeSeriesQuery
{
    /// <summary>
    /// Name of the series class that holds this metric type's raw values.
    /// </summary>
    public string ValueType => MetricType switch
    {
        MetricType.Measurement => nameof(MeasurementTimeSeries),
        MetricType.Classification => nameof(ClassificationTimeSeries),
        MetricType.Identification => nameof(IdentificationTimeSeries),
        MetricType.Image => nameof(ImageTimeSeries),
        _ => nameof(EventTimeSeries),
    };

    /// <summary>
    /// Init-only, so callers that need a mode other than Raw must set it in an object initializer
    /// or a with-expression.
    /// </summary>
    public TimeSeriesMode Mode { get; init; } = TimeSeriesMode.Raw;
}
