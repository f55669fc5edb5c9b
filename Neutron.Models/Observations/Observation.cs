using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Neutron.Models.Observations;

/// <summary>
/// Represents a single observation from a machine with metadata.
/// Describes a single event / incident / section / or a group of defects.
/// </summary>
/// <param name="Id">Globally unique observation GUID</param>
/// <param name="Timestamp">UTC datetime of the observation</param>
/// <param name="SourceInfo">Machine information</param>
/// <param name="ParentId">Parent observation ID of this observation, useful for further processing</param>
/// <param name="JobId">Job Identification, job can have multiple observations</param>
/// <param name="Errors">Technical errors, no observation has been made</param>
/// <param name="Measurements">Actual observations</param>
/// <param name="Classifications">Defect classification</param>
/// <param name="Identifications">Sensed features</param>
/// <param name="Images">Local image path (Neutron relative to `ObservationResultApiOptions.LocalCachePath`)</param>
/// <remarks>
/// It is possible for the observation to have both `Errors` and `Measurements` filled. This can happen if
/// outlier validation has failed and measurements were mapped to `-1` value.
/// </remarks>
public record Observation(
    Guid Id,
    DateTime Timestamp,
    SourceInfo SourceInfo,
    Guid? ParentId,
    string? JobId,
    ErrorInfo[] Errors,
    Dictionary<string, MeasurementValue>? Measurements = default,
    Dictionary<string, ClassificationValue>? Classifications = default,
    Dictionary<string, IdentificationValue>? Identifications = default,
    Dictionary<string, ImageValue>? Images = default)
{
    /// <summary>
    /// UTC datetime of the observation
    /// </summary>
    public DateTime Timestamp { get; init; } = Timestamp.ToUniversalTime();

    /// <summary>
    /// Creates an observation with new Guid and UTC timestamp
    /// </summary>
    public static Observation Create(
        DateTime timestamp,
        SourceInfo sourceInfo,
        Guid? parentId = null,
        string? jobId = null,
        ErrorInfo[] errors = default!,
        Dictionary<string, MeasurementValue>? measurements = default,
        Dictionary<string, ClassificationValue>? classifications = default,
        Dictionary<string, IdentificationValue>? identifications = default,
        Dictionary<string, ImageValue>? images = default)
    {
        // The timestamp is converted to UTC by the Timestamp property initializer, so a local time
        // passed here is shifted once and a UTC value is kept as is. A value of unspecified kind
        // is treated as local time by ToUniversalTime. Errors defaults to null despite its
        // non-nullable type, so callers that omit it get an observation whose Errors is null. A
        // new Guid is drawn on every call, so two calls with the same arguments never produce
        // equal records.
        return new Observation(
            Guid.NewGuid(),
            timestamp,
            sourceInfo,
            parentId,
            jobId,
            errors,
            measurements,
            classifications,
            identifications,
            images);
    }
}
