/*
 * Converts a shadow device record and its whole subtree into the source-node DTO returned by the
 * registry endpoints. ToDto starts from the metrics declared in the device's metric-details
 * metadata, then appends fixed metric entries depending on the device's advertised features and
 * latest heartbeat. Each metric's resolution list comes from the DataResolutions passed in by the
 * caller, chosen by metric type. Children are converted with the same resolutions, so every node
 * in the tree shares one resolution set.
 */
using Cognex.Edge.Messages;
using Cryptography;
using Neutron.DataAccess;
using Neutron.Registry.Dto.v1;
using Neutron.Registry.Services.Agent;
using Neutron.Utils;
using System.Text.Json;

namespace Neutron.Registry.Api.v1;

public static class SourceRegistryUtils
{
    public static SourceNodeDto ToDto(this IShadowDeviceInfo deviceInfo, DataResolutions resolutions)
    {
        // The returned list is mutable, so the feature-based entries below are appended to it.
        var metrics = GetMetricDetails(deviceInfo, resolutions);

        // A device with no Capabilities gets an empty feature array, so it receives only its
        // declared metrics.
        var features = deviceInfo.Model.Capabilities?.Features.Select(x => x.Type).ToArray() ?? [];

        // Vision devices get seven fixed metrics; only the status entry carries explicit
        // categories, online and offline.
        if (features.Contains(FeatureType.Vision))
        {
            metrics.AddRange([
                new MetricInfoDto(ResourceCipher.ReadString(72), MetricInfoType.Identification,
                    [ResourceCipher.ReadString(116)], ResourceCipher.ReadString(126), ResourceCipher.ReadString(148)),
                new MetricInfoDto(ResourceCipher.ReadString(194), MetricInfoType.Identification,
                    [ResourceCipher.ReadString(116)], ResourceCipher.ReadString(238), ResourceCipher.ReadString(254)),
                new MetricInfoDto("sourceStatus", MetricInfoType.Classification, resolutions.Classifications,
                    "Source Status", "The current status of the Source.", ["online", "offline"]),
                new MetricInfoDto(ResourceCipher.ReadString(410), MetricInfoType.Identification,
                    resolutions.Identifications, ResourceCipher.ReadString(444), ResourceCipher.ReadString(478)),
                new MetricInfoDto(ResourceCipher.ReadString(530), MetricInfoType.Measurement,
                    resolutions.Measurements, ResourceCipher.ReadString(570), ResourceCipher.ReadString(610)),
                new MetricInfoDto(ResourceCipher.ReadString(668), MetricInfoType.Measurement,
                    resolutions.Measurements, ResourceCipher.ReadString(710), ResourceCipher.ReadString(752)),
                new MetricInfoDto(ResourceCipher.ReadString(812), MetricInfoType.Image,
                    resolutions.Images, ResourceCipher.ReadString(824), ResourceCipher.ReadString(836))
            ]);
        }

        if (features.Contains(FeatureType.HealthStatus))
        {
            // Before the first heartbeat it is unknown which resources the device reports, so
            // every health metric is listed.
            var noHeartbeat = deviceInfo.LastHeartbeat == null;

            // Example: a heartbeat with a CPU reading adds this entry, while one whose CPU is null
            // omits it.
            if (deviceInfo.LastHeartbeat?.Status?.ResourceUtilization?.Cpu != null || noHeartbeat)
                metrics.Add(new MetricInfoDto("edge/cpuLoad", MetricInfoType.Measurement,
                    resolutions.Measurements, "Edge CPU Load", "The current CPU load on the Cognex Edge."));

            // If Status or ResourceUtilization is null, the null-conditional chain yields null,
            // and null != 0 is true, so the disk entry is still added.
            if (deviceInfo.LastHeartbeat?.Status?.ResourceUtilization?.Disks.Count != 0 || noHeartbeat)
                metrics.Add(new MetricInfoDto(ResourceCipher.ReadString(968), MetricInfoType.Measurement,
                    resolutions.Measurements, ResourceCipher.ReadString(990), ResourceCipher.ReadString(1014)));

            if (deviceInfo.LastHeartbeat?.Status?.ResourceUtilization?.Memory != null || noHeartbeat)
                metrics.Add(new MetricInfoDto("edge/memory", MetricInfoType.Measurement,
                    resolutions.Measurements, "Edge Memory", "The current memory usage on the Cognex Edge."));

            if (deviceInfo.LastHeartbeat?.Status?.ResourceUtilization?.Temperature != null || noHeartbeat)
                metrics.Add(new MetricInfoDto("edge/temperatures", MetricInfoType.Measurement,
                    resolutions.Measurements, "edge/temperatures",
                    "The current temperatures reported by the Cognex Edge."));
        }

        // Children are mapped with a deferred Select, so their conversion runs when the sequence
        // is enumerated, typically during serialization. The last argument is the time elapsed
        // since the last heartbeat, measured against the current UTC clock.
        return new SourceNodeDto(
            deviceInfo.Identity.UniqueId,
            deviceInfo.GetDisplayName(),
            deviceInfo.Identity.Type,
            deviceInfo.GetDescription(),
            metrics,
            deviceInfo.Children.Select(x => x.ToDto(resolutions)),
            new Dictionary<string, string>(),
            DateTime.UtcNow.Subtract(deviceInfo.LastHeartbeatTime)
        );
    }

    /// <summary>
    /// The metadata value is a JSON object keyed by metric id, and each key becomes the DTO's
    /// metric id.
    /// </summary>
    private static List<MetricInfoDto> GetMetricDetails(IShadowDeviceInfo deviceInfo, DataResolutions resolutions)
    {
        // A device without this metadata entry yields an empty list rather than failing.
        if (!deviceInfo.Data.TryGetValue(ShadowGlobals.Source.Metadata.MetricDetails, out var metricDetails))
            return [];

        // A JSON literal null deserializes to null, which the next check turns into an empty list.
        var parsed = JsonSerializer.Deserialize<Dictionary<string, MetricDetails>>(metricDetails.Value,
            JsonOptions.Default);
        if (parsed == null) return [];

        return parsed.Select(kvp =>
                new MetricInfoDto(kvp.Key, kvp.Value.Type.ToDtoType(), kvp.Value.Type.ToSupportedResolutions(resolutions),
                    kvp.Value.Name, kvp.Value.Description, kvp.Value.Categories))
            .ToList();
    }

    /// <summary>
    /// ResultSequence shares the counter resolutions; any unmapped type throws
    /// ArgumentOutOfRangeException, which aborts the whole DTO conversion.
    /// </summary>
    private static string[] ToSupportedResolutions(this MetricType metricType, DataResolutions resolutions)
    {
        return metricType switch
        {
            MetricType.Measurement => resolutions.Measurements,
            MetricType.Classification => resolutions.Classifications,
            MetricType.Identification => resolutions.Identifications,
            MetricType.Counter => resolutions.Counters,
            MetricType.Text => resolutions.Text,
            MetricType.Image => resolutions.Images,
            MetricType.ResultSequence => resolutions.Counters,
            _ => throw new ArgumentOutOfRangeException(nameof(metricType), metricType, null)
        };
    }

    /// <summary>
    /// Maps each metric type to the DTO enum member of the same name; an unmapped value throws.
    /// </summary>
    private static MetricInfoType ToDtoType(this MetricType metricType)
    {
        return metricType switch
        {
            MetricType.Measurement => MetricInfoType.Measurement,
            MetricType.Classification => MetricInfoType.Classification,
            MetricType.Identification => MetricInfoType.Identification,
            MetricType.Counter => MetricInfoType.Counter,
            MetricType.Text => MetricInfoType.Text,
            MetricType.Image => MetricInfoType.Image,
            MetricType.ResultSequence => MetricInfoType.ResultSequence,
            _ => throw new ArgumentOutOfRangeException(nameof(metricType), metricType, null)
        };
    }
}
