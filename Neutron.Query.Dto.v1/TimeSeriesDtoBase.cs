/*
 * Generic base for time series: identifiers, resolution, optional description and timestamped data
 * points.
 */
using System;
using System.Collections.Generic;

namespace Neutron.Query.Dto.v1;

public abstract class TimeSeriesDtoBase<T> : ITimeSeriesDto
{
    public string SourceId { get; init; }

    public string MetricId { get; init; }

    public string? Description { get; init; }

    public string Resolution { get; init; }

    public IEnumerable<DataPoint<T>> Data { get; set; }

    /// <summary>
    /// Strings start empty and Data starts as an empty array, so no property begins null.
    /// </summary>
    protected TimeSeriesDtoBase()
    {
        SourceId = string.Empty;
        MetricId = string.Empty;
        Resolution = string.Empty;
        Data = Array.Empty<DataPoint<T>>();
    }
}
