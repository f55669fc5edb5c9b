/*
 * Samples the current process's working set and virtual memory size on a fixed period. As the
 * options enable each, it writes them to the log and to two event counters. The hosted loop reads
 * a fresh Process each tick and hands both numbers to the single ResourceEventSource instance,
 * whose counters aggregate them for listeners.
 */
using System.Diagnostics;
using System.Diagnostics.Tracing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Neutron.Common.Services;

/// <summary>
/// Every Period milliseconds, logs the process's memory and virtual memory size and publishes them
/// as event counters, as ResourceMonitorOptions enable each.
/// </summary>
public class ResourceMonitorService(IOptions<ResourceMonitorOptions> options, ILogger<ResourceMonitorService> logger) : BackgroundService
{
    private readonly ResourceMonitorOptions _options = options.Value;

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // PeriodicTimer rejects a zero or negative period, so Period must be at least one
        // millisecond.
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(_options.Period));

        // The do-while takes the first sample at startup, before the first tick. Canceling
        // stoppingToken ends the wait with an OperationCanceledException, which stops the loop.
        do
        {
            // A new Process is created each tick and disposed at the end of the iteration, so the
            // values are read anew every time.
            using var process = Process.GetCurrentProcess();

            if (_options.LoggingEnabled)
            {
                logger.LogInformation("Process memory: {WorkingSet} bytes, virtual memory size: {VirtualMemorySize} bytes",
                    process.WorkingSet64, process.VirtualMemorySize64);
            }

            if (_options.MetricsEnabled)
            {
                ResourceEventSource.Log.Publish(process.WorkingSet64, process.VirtualMemorySize64);
            }
        }
        while (await timer.WaitForNextTickAsync(stoppingToken));
    }
}

/// <summary>
/// Event counters of the process's resources, read with dotnet-counters.
/// </summary>
[EventSource(Name = "Neutron.ResourceMonitor")]
public sealed class ResourceEventSource : EventSource
{
    /// <summary>
    /// This is the one shared instance, and the constructor is private, so every publish goes
    /// through Log.
    /// </summary>
    public static readonly ResourceEventSource Log = new();

    /// <summary>
    /// An EventCounter summarizes the values written in each interval, such as mean, minimum and
    /// maximum, rather than keeping only the last one.
    /// </summary>
    private readonly EventCounter _memory;
    private readonly EventCounter _virtualMemory;

    private ResourceEventSource()
    {
        _memory = new EventCounter("process-memory", this) { DisplayName = "Process memory", DisplayUnits = "B" };
        _virtualMemory = new EventCounter("virtual-memory", this) { DisplayName = "Virtual memory", DisplayUnits = "B" };
    }

    public void Publish(long memory, long virtualMemory)
    {
        _memory.WriteMetric(memory);
        _virtualMemory.WriteMetric(virtualMemory);
    }
}
