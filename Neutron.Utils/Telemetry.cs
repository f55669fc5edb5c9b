using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.Metrics;

namespace Neutron.Utils;

/// <summary>
/// The application's activity source and meter; both carry the same name, which tracing and
/// metrics subscribe to.
/// </summary>
public static class Telemetry
{
    public static readonly ActivitySource Core = new(AppInfo.ApplicationName, AppInfo.ApplicationVersion);

    private static readonly Meter meter = new(AppInfo.ApplicationName, AppInfo.ApplicationVersion);

    private static readonly ConcurrentDictionary<string, Counter<long>> counters = new();

    public static Counter<long> GetCounter(string name) => counters.GetOrAdd(name, n => meter.CreateCounter<long>(n));
}
