using System.Diagnostics.CodeAnalysis;

namespace Neutron.Query.Dto.v1;

/// <summary>
/// An observation received from event/log/telemetry streams represented as a map of named entries.
/// Depending on the type of observation (measurement/event/classification/identification), the
/// specific measure type instance will appear in its own dedicated dictionary entry. Which
/// dictionary the measure appears in depends on the observation type. Images appear in the Images
/// dictionary. Base type entries are only included when display type is Base.
/// </summary>
public record ObservationDto
{
    /// <summary>
    /// An identifier for this observation unique to this system.
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// The timestamp for when this observation occurred.
    /// </summary>
    public required DateTime Timestamp { get; init; }

    /// <summary>
    /// Information about the source of the observation.
    /// </summary>
    public required SourceDto SourceInfo { get; init; }

    /// <summary>
    /// The ID for the parent observation, if this observation stemmed from others (e.g.
    /// compression, extrapolation, aggregate, errors).
    /// </summary>
    public Guid? ParentId { get; init; }

    /// <summary>
    /// The ID for the job that processed this observation, if applicable.
    /// </summary>
    public string JobId { get; init; }

    /// <summary>
    /// Any errors that occurred while processing this observation.
    /// </summary>
    public ErrorInfoDto[] Errors { get; set; }

    /// <summary>
    /// Named time series values of type <see cref="MeasurementValueDto"/>.
    /// </summary>
    public Dictionary<string, MeasurementValueDto> Measurements { get; set; }

    /// <summary>
    /// Named time series values of type <see cref="ClassificationValueDto"/>.
    /// </summary>
    public Dictionary<string, ClassificationValueDto> Classifications { get; set; }

    /// <summary>
    /// Named time series values of type <see cref="IdentificationValueDto"/>.
    /// </summary>
    public Dictionary<string, IdentificationValueDto> Identifications { get; set; }

    /// <summary>
    /// Named time series values of type <see cref="ImageValueDto"/>.
    /// </summary>
    public Dictionary<string, ImageValueDto> Images { get; set; }
}
