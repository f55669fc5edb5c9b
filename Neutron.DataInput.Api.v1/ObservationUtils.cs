/*
 * Converts input DTOs for observations and events into domain model objects through overloaded
 * ToModel extension methods. The observation converter is the entry point. It builds the source
 * info, then maps each keyed value collection by calling the matching per-value overload, which in
 * turn converts nested meta, range and limits DTOs. Where a DTO carries two fields for the same
 * data, the converter prefers one and falls back to the other. Value converters drop the value
 * whenever an error code is present.
 */
using System;
using System.Linq;
using Neutron.DataInput.Dto.v1;
using Neutron.Models;
using Neutron.Models.Observations;

namespace Neutron.DataInput.Api.v1;

public static class ObservationUtils
{
    public static Observation ToModel(this ObservationInputDto observationInputDto, NeutronInstanceInfo info)
    {
        // A missing id is replaced by a fresh Guid, so the model always has one, even if that
        // differs from what the caller sent.
        var id = observationInputDto.Id ?? Guid.NewGuid();
        var timestamp = observationInputDto.Timestamp;
        var sourceInfo = observationInputDto.SourceInfo.ToModel(info);
        var parentId = observationInputDto.ParentId;
        var jobId = observationInputDto.JobId;
        // Errors takes precedence over Error. If both are null, errors stays null rather than
        // becoming an empty array.
        var errors = (observationInputDto.Errors ?? observationInputDto.Error)?.Select(dto => dto.ToModel()).ToArray();
        // Each collection stays null when the DTO omits it. Keys are copied as given, so a
        // duplicate key in the source would make ToDictionary throw.
        var measurements = observationInputDto.Measurements?.ToDictionary(x => x.Key, x => x.Value.ToModel());
        var classifications = observationInputDto.Classifications?.ToDictionary(x => x.Key, x => x.Value.ToModel());
        var identifications = observationInputDto.Identifications?.ToDictionary(x => x.Key, x => x.Value.ToModel());
        var images = observationInputDto.Images?.ToDictionary(x => x.Key, x => x.Value.ToModel());

        return new Observation(id, timestamp, sourceInfo, parentId, jobId, errors, measurements, classifications, identifications, images);
    }

    public static SourceInfo ToModel(this SourceInfoDto sourceInfo, NeutronInstanceInfo info)
    {
        var id = sourceInfo.Id;
        var name = sourceInfo.Name;
        var description = sourceInfo.Description;
        // SourceType wins over DeviceType. For example, SourceType null and DeviceType "x" gives
        // "x".
        var sourceType = sourceInfo.SourceType ?? sourceInfo.DeviceType;
        var parentId = sourceInfo.ParentId;
        var attributes = sourceInfo.Attributes;

        return new SourceInfo(id, name, description, sourceType, parentId, attributes);
    }

    public static ErrorInfo ToModel(this ErrorInfoInputDto error)
    {
        return new ErrorInfo(error.Code, error.Message);
    }

    public static ClassificationValue ToModel(this ClassificationInputDto classification)
    {
        // ErrorCode wins over Error. Either one being set marks the classification as failed.
        var errorCode = classification.ErrorCode ?? classification.Error;
        // If an error code exists, the value is forced to null, even when the DTO also sent a
        // value.
        var value = errorCode != null ? null : classification.Value;
        var meta = classification.Meta?.ToModel();

        return new ClassificationValue(value, meta, errorCode);
    }

    public static ClassificationMeta ToModel(this ClassificationMetaDto classificationMeta)
    {
        return new ClassificationMeta(classificationMeta.Name, classificationMeta.Description, classificationMeta.Categories);
    }

    public static IdentificationValue ToModel(this IdentificationInputDto identification)
    {
        // Same rule as classifications: any error code, from either field, discards the supplied
        // value.
        var errorCode = identification.ErrorCode ?? identification.Error;
        var value = errorCode != null ? null : identification.Value;
        var meta = identification.Meta?.ToModel();

        return new IdentificationValue(value, meta, errorCode);
    }

    public static IdentificationMeta ToModel(this IdentificationMetaDto identificationMeta)
    {
        return new IdentificationMeta(identificationMeta.Name, identificationMeta.Description);
    }

    public static MeasurementValue ToModel(this MeasurementInputDto measurement)
    {
        // Same precedence and value suppression as the other value converters.
        var errorCode = measurement.ErrorCode ?? measurement.Error;
        var value = errorCode != null ? null : measurement.Value;
        var meta = measurement.Meta?.ToModel();
        // Limits is used when present, and Tolerance only when Limits is null. If both are null,
        // limits is null.
        var limits = measurement.Limits?.ToModel() ?? measurement.Tolerance?.ToModel();

        return new MeasurementValue(value, meta, limits, errorCode);
    }

    public static MeasurementLimits ToModel(this MeasurementInputLimitsDto limits)
    {
        return new MeasurementLimits(limits.WarningLow, limits.WarningHigh, limits.CriticalLow, limits.CriticalHigh);
    }

    public static MeasurementLimits ToModel(this MeasurementInputToleranceDto tolerance)
    {
        // Tolerance reject bounds fill the critical positions of MeasurementLimits, so both DTO
        // shapes yield the same model.
        return new MeasurementLimits(tolerance.WarningLow, tolerance.WarningHigh, tolerance.RejectLow, tolerance.RejectHigh);
    }

    public static MeasurementMeta ToModel(this MeasurementMetaDto measurementMeta)
    {
        var name = measurementMeta.Name;
        var description = measurementMeta.Description;
        var unit = measurementMeta.Unit;
        // A missing range stays null instead of becoming an empty range.
        var range = measurementMeta.Range?.ToModel();

        return new MeasurementMeta(name, description, unit, range);
    }

    public static MeasurementRange ToModel(this MeasurementRangeDto measurementRange)
    {
        var low = measurementRange.Low;
        var high = measurementRange.High;

        return new MeasurementRange(low, high);
    }

    public static ImageMeta ToModel(this ImageMetaDto imageMeta)
    {
        return new ImageMeta(imageMeta.Name, imageMeta.Description);
    }

    public static ImageValue ToModel(this ImageInputDto image)
    {
        var errorCode = image.ErrorCode ?? image.Error;
        // For images, the Uri becomes the value and is discarded when an error code is present.
        var value = errorCode != null ? null : image.Uri;
        var meta = image.Meta?.ToModel();

        return new ImageValue(value, meta, errorCode);
    }

    public static Neutron.Models.Events.EventInputValue ToModel(this EventInputDto eventInput, NeutronInstanceInfo info) {
        // The event's source info goes through the same conversion as an observation's, so
        // fallback rules like SourceType over DeviceType apply here too.
        var sourceInfo = eventInput.SourceInfo.ToModel(info);

        var value = new Neutron.Models.Events.EventValue(eventInput.Message);

        return new Neutron.Models.Events.EventInputValue(eventInput.Id, eventInput.Timestamp, sourceInfo, eventInput.Type, value);
    }
}
