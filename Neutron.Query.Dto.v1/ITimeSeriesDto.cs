using System.Text.Json.Serialization;

namespace Neutron.Query.Dto.v1;

/// <summary>
/// Members serialize as numbers unless a converter says otherwise, so reordering them changes
/// stored values.
/// </summary>
public enum SelectedMetricType
    {
        Measurement,
        Classification,
        Identification,
        Event,
        Image,
    }

/// <summary>
/// The tag strings are written into the JSON under "kind" (the name the OpenAPI document gives it)
/// and read back to pick the concrete type, so renaming one breaks existing payloads; aggregate
/// series have their own tags though SelectedMetricType has no aggregate member.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(EventTimeSeriesDto), "event")]
[JsonDerivedType(typeof(MeasurementTimeSeriesDto), "measurement")]
[JsonDerivedType(typeof(IdentificationTimeSeriesDto), "identification")]
[JsonDerivedType(typeof(ImageTimeSeriesDto), "image")]
[JsonDerivedType(typeof(ClassificationTimeSeriesDto), "classification")]
[JsonDerivedType(typeof(MeasurementAggregateTimeSeriesDto), "measurement-aggregate")]
[JsonDerivedType(typeof(ClassificationAggregateTimeSeriesDto), "classification-aggregate")]
public interface ITimeSeriesDto
{
    string SourceId { get; }

    string MetricId { get; }

    string Resolution { get; }

    string? Description { get; }
}
