/*
 * Converts between the query API's DTOs and its domain model types in both directions. Incoming
 * request DTOs for metric and observation queries become model option objects, and outgoing model
 * results (observations, sources, time series and their point values) become DTOs. The converters
 * are extension methods that chain into each other: a query result maps its options and each
 * series, a series dispatches on its concrete type to the matching per-value converter, and an
 * observation maps its source, errors and per-metric dictionaries. The class holds no state, so
 * the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.Statistics;
using Neutron.Models.TimeSeries;
using Neutron.Query.Dto.v1;

namespace Neutron.Query.Api.v1;

public static class QueryUtils
{
    public static MetricQueryOptions ToModel(this SelectedMetricOptionsDto dto)
    {
        // A missing FetchLimit is passed on as 0. The metric type goes through the private enum
        // converter below, which throws for any value it does not map.
        return new MetricQueryOptions(dto.Metric, dto.MetricType.ToModel(), dto.Resolution, dto.FetchLimit ?? 0);
    }

    public static ObservationsQueryOptions ToModel(this ObservationsQueryOptionsDto dto)
    {
        // MetricIds falls back to an empty collection, so the model never receives null for it
        // from this path. The other fields are copied unchanged.
        return new ObservationsQueryOptions
        {
            SourceId = dto.SourceId,
            MetricIds = dto.MetricIds ?? [],
            TimeStart = dto.TimeStart,
            TimeEnd = dto.TimeEnd,
            FetchLimit = dto.FetchLimit,
        };
    }

    /// <summary>
    /// Maps each SelectedMetricType member to the MetricType member with the same name. Any other
    /// value, such as an undefined cast integer, throws ArgumentOutOfRangeException naming the
    /// parameter e.
    /// </summary>
    private static MetricType ToModel(this SelectedMetricType e)
    {
        return e switch
        {
            SelectedMetricType.Measurement => MetricType.Measurement,
            SelectedMetricType.Classification => MetricType.Classification,
            SelectedMetricType.Identification => MetricType.Identification,
            SelectedMetricType.Image => MetricType.Image,
            SelectedMetricType.Event => MetricType.Event,
            _ => throw new ArgumentOutOfRangeException(nameof(e)),
        };
    }

    public static ObservationDto ToDto(this Observation value)
    {
        var dto = new ObservationDto
        {
            Timestamp = value.Timestamp,
            Id = value.Id,
            SourceInfo = value.SourceInfo.ToDto(),
            ParentId = value.ParentId,
            JobId = value.JobId,
        };

        // Each optional collection that is null stays null in the DTO rather than becoming empty.
        // ToArray and ToDictionary run at once, so the DTO holds finished collections. The
        // dictionaries keep their keys and convert only the values, for example Measurements
        // {"temp": MeasurementValue} becomes {"temp": MeasurementValueDto}.
        dto.Errors = value.Errors?.Select(e => e.ToDto()).ToArray();
        dto.Measurements = value.Measurements?.ToDictionary(x => x.Key, x => x.Value.ToDto());
        dto.Classifications = value.Classifications?.ToDictionary(x => x.Key, x => x.Value.ToDto());
        dto.Identifications = value.Identifications?.ToDictionary(x => x.Key, x => x.Value.ToDto());
        dto.Images = value.Images?.ToDictionary(x => x.Key, x => x.Value.ToDto());

        return dto;
    }

    public static SourceDto ToDto(this SourceInfo source)
    {
        // Attributes is always rebuilt as a new dictionary, or as an empty one when the source has
        // none. Changing the DTO's attributes therefore leaves the SourceInfo's dictionary
        // untouched.
        return new SourceDto
        {
            Id = source.Id,
            Name = source.Name,
            Description = source.Description,
            SourceType = source.SourceType,
            ParentId = source.ParentId,
            Attributes = new Dictionary<string, string>(source.Attributes ?? new Dictionary<string, string>())
        };
    }

    public static ITimeSeriesDto ToDto(this ITimeSeries series)
    {
        // The arms are tested from top to bottom, and the first type that matches wins. Each arm
        // copies the four shared header fields and wraps every point as a DTO DataPoint holding
        // the same timestamp and a converted value. Data is a deferred Select: nothing is
        // converted until the DTO is enumerated, and each enumeration converts again. Any other
        // ITimeSeries implementation throws ArgumentOutOfRangeException.
        return series switch
        {
            ClassificationTimeSeries x => new ClassificationTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<ClassificationValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            EventTimeSeries x => new EventTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<EventValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            IdentificationTimeSeries x => new IdentificationTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<IdentificationValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            ImageTimeSeries x => new ImageTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<ImageValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            MeasurementAggregateTimeSeries x => new MeasurementAggregateTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<MeasurementAggregateValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            MeasurementTimeSeries x => new MeasurementTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<MeasurementValueDto>(v.Timestamp, v.Value.ToDto())),
            },
            ClassificationAggregateTimeSeries x => new ClassificationAggregateTimeSeriesDto
            {
                MetricId = series.MetricId,
                Resolution = series.Resolution,
                SourceId = series.SourceId,
                Description = series.Description,
                Data = x.Data.Select(v => new Neutron.Query.Dto.v1.DataPoint<ClassificationAggregateValueDto>(v.Timestamp, v.Value.ToDto()))
            },
            _ => throw new ArgumentOutOfRangeException(nameof(series)),
        };
    }

    /// <summary>
    /// The per-value converters below are what the series mapping above calls for each point. Most
    /// of them carry the value's ErrorCode through alongside its payload.
    /// </summary>
    public static ClassificationValueDto ToDto(this ClassificationValue value)
    {
        return new ClassificationValueDto { Value = value.Value, ErrorCode = value.ErrorCode };
    }

    public static ClassificationAggregateValueDto ToDto(this ClassificationAggregateValue value)
    {
        // CategoryCounts is assigned directly rather than rebuilt element by element.
        return new ClassificationAggregateValueDto { Count = value.Count, CategoryCounts = value.CategoryCounts };
    }

    public static MeasurementValueDto ToDto(this MeasurementValue value)
    {
        // Limits stays null when the measurement has none. Otherwise it is converted by the limits
        // mapping that follows.
        return new MeasurementValueDto { Value = value.Value, Limits = value.Limits?.ToDto(), ErrorCode = value.ErrorCode };
    }

    public static MeasurementLimitsDto ToDto(this MeasurementLimits value)
    {
        return new MeasurementLimitsDto
        {
            CriticalHigh = value.CriticalHigh,
            CriticalLow = value.CriticalLow,
            WarningHigh = value.WarningHigh,
            WarningLow = value.WarningLow,
        };
    }

    public static MeasurementAggregateValueDto ToDto(this MeasurementAggregateValue value)
    {
        // All nine aggregate statistics are copied field by field with no recalculation.
        return new MeasurementAggregateValueDto
        {
            Count = value.Count,
            Min = value.Min,
            Max = value.Max,
            Mean = value.Mean,
            Sum = value.Sum,
            Median = value.Median,
            Stddev = value.Stddev,
            FirstQuartile = value.FirstQuartile,
            ThirdQuartile = value.ThirdQuartile,
        };
    }

    public static ImageValueDto ToDto(this ImageValue value)
    {
        return new ImageValueDto { Uri = value.Uri, ErrorCode = value.ErrorCode };
    }

    public static EventValueDto ToDto(this EventValue value)
    {
        return new EventValueDto { Message = value.Message };
    }

    public static IdentificationValueDto ToDto(this IdentificationValue value)
    {
        return new IdentificationValueDto { Value = value.Value, ErrorCode = value.ErrorCode };
    }

    public static ErrorInfoDto ToDto(this ErrorInfo value)
    {
        return new ErrorInfoDto { Code = value.Code, Message = value.Message };
    }

    /// <summary>
    /// The reverse of the options mapping above. Here MetricIds is copied as it stands, with no
    /// fallback to an empty collection.
    /// </summary>
    public static ObservationsQueryOptionsDto ToDto(this ObservationsQueryOptions value)
    {
        return new ObservationsQueryOptionsDto
        {
            SourceId = value.SourceId,
            MetricIds = value.MetricIds,
            TimeStart = value.TimeStart,
            TimeEnd = value.TimeEnd,
            FetchLimit = value.FetchLimit,
        };
    }

    public static ObservationsQueryResultDto ToDto(this ObservationsQueryResult value)
    {
        // Series is a deferred Select like the per-point data, so each enumeration of the result
        // re-runs the series conversion.
        return new ObservationsQueryResultDto
        {
            Options = value.Options.ToDto(),
            Series = value.Series.Select(v => v.ToDto()),
        };
    }
}
