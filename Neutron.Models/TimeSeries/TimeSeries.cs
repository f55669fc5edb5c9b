/*
 * Read-only contracts for a time series: optional source, metric, resolution and description
 * strings, plus data points that each expose only a timestamp.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using FluentValidation;

namespace Neutron.Models.TimeSeries;

public interface ITimeSeries
{
    string? SourceId { get; }

    string? MetricId { get; }

    string? Resolution { get; }
    string? Description { get; }
    IEnumerable<IDataPoint>? DataPoints { get; }
}

public interface IDataPoint
{
    DateTime Timestamp { get; }
}
