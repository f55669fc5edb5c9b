/*
 * Converts incoming trigger messages into Observation records and event notifications into
 * EventInputValue arrays. ToObservation walks each Inspection result and sorts its metrics by kind
 * into four keyed dictionaries. It adds per-result status and timing entries, then the first
 * acquisition's image. Private extension helpers map each wire value to its model value, using an
 * error-code-only value when the wire value carries an Error. Metric keys pass through
 * GenericizeCamelOrPascalCaseString first. ToEventInputValue turns each notification entry into an
 * EventInputValue.
 */
using Cognex.Edge.Messages.Events;
using Cognex.Edge.Messages.Trigger;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Neutron.DataAccess;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Registry;
using StringCodec;
using System;
using System.Collections.Generic;
using System.Linq;
using ClassificationValue = Neutron.Models.Observations.ClassificationValue;
using ErrorInfo = Neutron.Models.Observations.ErrorInfo;
using IdentificationValue = Neutron.Models.Observations.IdentificationValue;
using MeasurementValue = Neutron.Models.Observations.MeasurementValue;
using TriggerClassificationValue = Cognex.Edge.Messages.Trigger.ClassificationValue;
using TriggerIdentificationValue = Cognex.Edge.Messages.Trigger.IdentificationValue;
using TriggerMeasurementValue = Cognex.Edge.Messages.Trigger.MeasurementValue;

namespace Neutron.DataInput.Services;

public static class ConversionUtils
{
    public static Observation ToObservation(this Trigger trigger, String sourceId)
    {
        // Guid.Parse throws FormatException when the trigger id is not a GUID, so such a trigger
        // produces no observation.
        var observationId = Guid.Parse(trigger.Id);
        var timestamp = trigger.TriggerStart.ToDateTime();

        var measurements = new Dictionary<string, MeasurementValue?>();
        var classifications = new Dictionary<string, ClassificationValue?>();
        var identifications = new Dictionary<string, IdentificationValue?>();
        var images = new Dictionary<string, ImageValue?>();

        // All dictionaries use Add, which throws on a duplicate key. Two Inspection results, or
        // two metrics whose keys match after the case change, make the whole conversion throw.
        foreach (var result in trigger.Results)
        {
            if (result.Type != ResultType.Inspection)
            {
                continue;
            }

            // Add metrics
            foreach (var metric in result.Metrics)
            {
                switch (metric.Value.MetricTypeCase)
                {
                    case Metric.MetricTypeOneofCase.Measurement:
                        // Keys are case-adjusted before storing, so a metric "Width" is stored as
                        // "width".
                        measurements.Add(metric.Key.GenericizeCamelOrPascalCaseString(), metric.Value.Measurement.ToMeasurementValue());
                        break;
                    case Metric.MetricTypeOneofCase.Identification:
                        identifications.Add(metric.Key.GenericizeCamelOrPascalCaseString(), metric.Value.Identification.ToIdentificationValue());
                        break;
                    case Metric.MetricTypeOneofCase.Classification:
                        {
                            // Only single-class metrics give a value. Other classification kinds
                            // return null and are left out instead of being stored as null
                            // entries.
                            var classification = metric.Value.Classification.ToClassificationValue();
                            if (classification is not null)
                            {
                                classifications.Add(metric.Key.GenericizeCamelOrPascalCaseString(), classification);
                            }
                            break;
                        }
                    case Metric.MetricTypeOneofCase.Image:
                        images.Add(metric.Key.GenericizeCamelOrPascalCaseString(), metric.Value.Image.ToImageValue());
                        break;
                    case Metric.MetricTypeOneofCase.Text:
                        // Text metrics go into the identifications dictionary, so they share a key
                        // space with identification metrics.
                        identifications.Add(metric.Key.GenericizeCamelOrPascalCaseString(), metric.Value.Text.ToIdentificationValue());
                        break;
                    case Metric.MetricTypeOneofCase.None:
                    // These kinds are dropped without a trace. Any kind not listed throws, so a
                    // new oneof case fails loudly.
                    case Metric.MetricTypeOneofCase.Blob:
                    case Metric.MetricTypeOneofCase.ImageStitched:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Add result status, trigger start and durations
            classifications.Add("AcquisitionStatus", new(result.Status == ResultStatus.Fail ? "Fail" : "Pass", null));
            // Keys and the timestamp format come from embedded strings looked up by index.
            identifications.Add(ResourceDecoder.LoadEmbeddedString(62), new IdentificationValue(timestamp.ToString(ResourceDecoder.LoadEmbeddedString(96))));

            // Summed over every acquisition of the trigger, not per result, and a missing duration
            // counts as 0. For example, durations of 12.5 ms and null give 12.5.
            var duration = trigger.Acquisitions.Sum(a => a.Duration?.ToTimeSpan().TotalMilliseconds ?? 0);
            measurements.Add(ResourceDecoder.LoadEmbeddedString(102), new(duration));

            if (result.ProcessingTime.CriticalLimit is not null)
            {
                // The critical limit goes into the fourth MeasurementLimits slot, the same slot
                // that receives CriticalHigh in ToMeasurementValue.
                measurements.Add(ResourceDecoder.LoadEmbeddedString(144), new MeasurementValue(result.ProcessingTime.Duration.ToTimeSpan().TotalMilliseconds, null, new MeasurementLimits(null, null, null, result.ProcessingTime.CriticalLimit.ToTimeSpan().TotalMilliseconds)));
            }
            else
            { 
                measurements.Add(ResourceDecoder.LoadEmbeddedString(144), new MeasurementValue(result.ProcessingTime.Duration.ToTimeSpan().TotalMilliseconds));
            }
        }

        // Only the first acquisition's URL is used, stored under the fixed key "Image". Metric
        // keys get a lowercase first letter, so they cannot collide with it.
        if (trigger.Acquisitions.Count > 0)
        {
            var acquisition = trigger.Acquisitions[0];
            if (acquisition.ImageUrl is not null)
            {
                images.Add("Image", new ImageValue(acquisition.ImageUrl));
            }
        }

        // The observation is built with no errors, and JobId is null when the trigger has no job.
        return new Observation(observationId, timestamp, new SourceInfo(sourceId, null, null, null, null, null), null, JobId: trigger.Job?.JobId, Array.Empty<ErrorInfo>(), Measurements: measurements, Classifications: classifications, Identifications: identifications, Images: images);
    }

    /// <summary>
    /// The pattern is true when v is null or has no Error. An ImageValue holding only the error
    /// code is built only when an Error is set.
    /// </summary>
    private static ImageValue ToImageValue(this ImageRefValue? v) =>
        v is not { Error: not null } ? new ImageValue(v?.Url) : new(null, ErrorCode: v.Error.Code);

    private static IdentificationValue ToIdentificationValue(this TextValue? v) =>
        v is not { Error: not null } ? new IdentificationValue(v?.Text) : new(null, ErrorCode: v.Error.Code);
    private static IdentificationValue ToIdentificationValue(this TriggerIdentificationValue? v) =>
        v is not { Error: not null } ? new IdentificationValue(v?.Identifier) : new(null, ErrorCode: v.Error.Code);

    /// <summary>
    /// A null v yields a null MetricTypeCase, which only the discard arm matches, so it throws.
    /// </summary>
    private static ClassificationValue? ToClassificationValue(this TriggerClassificationValue? v) => 
        v is not { Error: not null } ? v?.MetricTypeCase switch {
            TriggerClassificationValue.MetricTypeOneofCase.SingleClass => new ClassificationValue(v.SingleClass),
            TriggerClassificationValue.MetricTypeOneofCase.SingleClassProbability => null,
            TriggerClassificationValue.MetricTypeOneofCase.Probabilities => null,
            TriggerClassificationValue.MetricTypeOneofCase.None => null,
            TriggerClassificationValue.MetricTypeOneofCase.Classes or _ => throw new ArgumentOutOfRangeException(),
        } : new (null, ErrorCode: v.Error.Code);

    private static MeasurementValue ToMeasurementValue(this TriggerMeasurementValue? v) => v is not { Error: not null } ? new MeasurementValue(v?.Value, null, new MeasurementLimits(v.WarningLow, v.WarningHigh, v.CriticalLow, v.CriticalHigh)) : new MeasurementValue(null, ErrorCode: v.Error.Code);

    /// <summary>
    /// The ToUpper check uses the current culture. A mixed-case or short all-caps key is handled
    /// differently from a long all-caps one: "ROI" becomes "roi", but "HTTPS" only loses its first
    /// capital, giving "hTTPS". Null or empty keys are returned unchanged.
    /// </summary>
    private static String GenericizeCamelOrPascalCaseString(this String v) => v switch
    {
        _ when String.IsNullOrEmpty(v)        => v,
        _ when v.ToUpper() != v               => Char.ToLowerInvariant(v[0]) + v[1..],
        _ when v.Length <= 3                  => v.ToLower(),
        _                                     => Char.ToLowerInvariant(v[0]) + v[1..]
    };

    public static EventInputValue[] ToEventInputValue(String sourceId, EventNotification evt)
    {
        var entryCount = evt.Entries.Count;
        var evts = new EventInputValue[entryCount];
        for (int i = 0; i < entryCount; ++i)
        {
            // Each entry gets a fresh Guid, so converting the same notification twice yields
            // different ids.
            evts[i] = new EventInputValue(Guid.NewGuid(), evt.Entries[i].Timestamp.ToDateTime(), new SourceInfo(sourceId), evt.Entries[i].Type, new EventValue(evt.Entries[i].Message));
        }
        return evts;
    }
}
