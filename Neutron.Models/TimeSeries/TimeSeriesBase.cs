/*
 * Base for typed series: string metadata that defaults to empty, plus typed Data that is also
 * exposed untyped through ITimeSeries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Neutron.Models.TimeSeries;

public abstract class TimeSeriesBase<T> : ITimeSeries
{
    public string SourceId { get; set; } = "";

    public string MetricId { get; set; } = "";

    public string? Description { get; init; }

    public string Resolution { get; set; } = "";

    /// <summary>
    /// Covariant view over Data; it is left out of JSON so the points are serialized only once.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<IDataPoint> DataPoints => Data;

    public IEnumerable<DataPoint<T>> Data { get; set; } = System.Array.Empty<DataPoint<T>>();
}
