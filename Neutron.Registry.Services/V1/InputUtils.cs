/*
 * Turns an Observation into an EdgeModel for the shadow registry. The source's id, type and name
 * become the device identity. Every classification, measurement, identification and image is
 * flattened into one dictionary of MetricDetails keyed by metric key. That dictionary is
 * serialized to UTF-8 JSON and attached as a single writable sync entry.
 */
using System.Collections.Generic;
using System.Text.Json;
using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Sync;
using Neutron.Models.Observations;
using Google.Protobuf;
using Neutron.Utils;
using Neutron.Registry.Services.Agent;
using MetricType = Neutron.Registry.Services.Agent.MetricType;

namespace Neutron.Registry.Services.V1;

public abstract class InputUtils
{
    /// <summary>
    /// Groups are added in a fixed order, and a null group is skipped. A null Meta leaves the
    /// copied fields null. All groups share one dictionary, so Dictionary.Add throws
    /// ArgumentException if a key repeats across groups, e.g. a classification and a measurement
    /// both keyed "temp".
    /// </summary>
    private static Dictionary<string, MetricDetails> DetailsFromObservation(Observation observation)
    {
        var result = new Dictionary<string, MetricDetails>();

        if (observation.Classifications is not null)
        {
            foreach (var (key, value) in observation.Classifications)
            {
                result.Add(key, new MetricDetails
                {
                    Type = MetricType.Classification,
                    Name = value.Meta?.Name,
                    Description = value.Meta?.Description,
                    Categories = value.Meta?.Categories
                });
            }
        }

        if (observation.Measurements is not null)
        {
            foreach (var (key, value) in observation.Measurements)
            {
                result.Add(key, new MetricDetails
                {
                    Type = MetricType.Measurement,
                    Name = value.Meta?.Name,
                    Description = value.Meta?.Description,
                    Unit = value.Meta?.Unit,
                    Range = new MetricMeasurementRange
                    {
                        Low = value.Meta?.Range?.Low,
                        High = value.Meta?.Range?.High
                    }
                });
            }
        }

        if (observation.Identifications is not null)
        {
            foreach (var (key, value) in observation.Identifications)
            {
                result.Add(key, new MetricDetails
                {
                    Type = MetricType.Identification,
                    Name = value.Meta?.Name,
                    Description = value.Meta?.Description
                });
            }
        }

        if (observation.Images is not null)
        {
            foreach (var (key, value) in observation.Images)
            {
                result.Add(key, new MetricDetails
                {
                    Type = MetricType.Image,
                    Name = value.Meta?.Name,
                    Description = value.Meta?.Description
                });
            }
        }

        return result;
    }

    public static EdgeModel CreateSourceInfoFromObservation(Observation observation)
    {
        var result = new EdgeModel
        {
            Identity = new DeviceIdentity
            {
                UniqueId = observation.SourceInfo.Id,
                Type = observation.SourceInfo.SourceType ?? "unknown",
                DefaultName = observation.SourceInfo.Name
            }
        };

        var dictDetails = DetailsFromObservation(observation);

        // The whole metric-details dictionary travels as one JSON value under the metric-details
        // sync key, with write access.
        result.Data.Add(new SyncData
        {
            Access = Access.Write,
            SyncKey = ShadowGlobals.Source.Metadata.MetricDetails,
            InitialValue = new SyncValue
            {
                JsonValue = SerializeToJsonByteString(dictDetails)
            }
        });

        return result;
    }

    private static ByteString SerializeToJsonByteString<T>(T value)
    {
        // Copies the serializer's UTF-8 bytes into a protobuf ByteString, using the shared
        // JsonOptions.Default settings.
        return ByteString.CopyFrom(JsonSerializer.SerializeToUtf8Bytes(value, JsonOptions.Default));
    }

    /// <summary>
    /// Returns a new shallow copy of the attributes, or an empty dictionary when given null, so the
    /// result is never null and never the input instance.
    /// </summary>
    static Dictionary<string, string> CloneDictionary(IDictionary<string, string> attributes)
    {
        if (attributes is not null)
        {
            return new Dictionary<string, string>(attributes);
        }
        return new Dictionary<string, string>();
    }
}
