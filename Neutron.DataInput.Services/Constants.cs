using Cryptography;

namespace Neutron.DataInput.Common;

public static class Constants
{
    /// <summary>
    /// Metric ids of a device's heartbeat telemetry, the ones the registry advertises for its health status.
    /// </summary>
    public static class LocalSystemKeys
    {
        public const string CpuUsed = "edge/cpuLoad";
        public const string MemoryUsed = "edge/memory";
        public static readonly string DiskUsed = ResourceCipher.ReadString(968);
        public const string Temperature = "edge/temperatures";
    }
}
