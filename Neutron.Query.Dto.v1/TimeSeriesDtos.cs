namespace Neutron.Query.Dto.v1;

/// <summary>
/// Represents a time series of event <see cref="TimeSeriesDtoBase{T}.Data"/> indexed
/// by time.
/// </summary>
/// <remarks>
/// The time of the event is specified by the value's <see cref="DataPoint{T}.Timestamp"/>.
/// </remarks>
public class EventTimeSeriesDto : TimeSeriesDtoBase<EventValueDto> { }

/// <summary>
/// Represents a time series of measurement values indexed by time.
/// </summary>
/// <remarks>
/// The time of the measurement is specified by the value's
/// <see cref="DataPoint{T}.Timestamp"/>.
/// </remarks>
public class MeasurementTimeSeriesDto : TimeSeriesDtoBase<MeasurementValueDto>
{
}

/// <summary>
/// Represents a time series of classification value indexed by time.
/// </summary>
/// <remarks>
/// The time of classification is specified by the value's
/// <see cref="DataPoint{T}.Timestamp"/>.
/// </remarks>
public class ClassificationTimeSeriesDto :
    TimeSeriesDtoBase<ClassificationValueDto>
{
}

/// <summary>
/// Represents a time series of identification value indexed by time.
/// </summary>
/// <remarks>
/// The time of identification is specified by the value's
/// <see cref="DataPoint{T}.Timestamp"/>.
/// </remarks>
public class IdentificationTimeSeriesDto : TimeSeriesDtoBase<IdentificationValueDto>
{
}

/// <summary>
/// Represents a time series of image value indexed by time.
/// </summary>
/// <remarks>
/// The time of the image is specified by the value's <see cref="DataPoint{T}.Timestamp"/>.
/// </remarks>
public class ImageTimeSeriesDto : TimeSeriesDtoBase<ImageValueDto>
{
}

/// <summary>
/// Represents a time series of aggregated values indexed by time.
/// </summary>
/// <remarks>The specific meaning of each entry depends on the aggregation operation performed. The
/// aggregated data points in a time series represent the period before the timestamp and
/// optionally within a child aggregate time series.</remarks>
public class MeasurementAggregateTimeSeriesDto :
    TimeSeriesDtoBase<MeasurementAggregateValueDto>
{
}
