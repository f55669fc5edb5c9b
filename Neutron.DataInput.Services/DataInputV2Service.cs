/*
 * Routes each incoming edge message by its content case. Event notifications and trigger
 * observations go to the V1 input service, while heartbeats, recipes and sync events update the
 * shadow registry. Heartbeats also produce a resource-utilization observation. All work runs on
 * the caller's thread inside Process, except trigger processing, which runs on the thread pool.
 * The hosted-service loop itself does nothing.
 */
using Cognex.Edge.Messages;
using Google.Protobuf;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Neutron.DataInput.Common;
using Neutron.Models.Observations;
using Neutron.Registry;

namespace Neutron.DataInput.Services;

/// <summary>
/// Provides a mechanism for registering DataInput messages to Neutron.
/// </summary>
public class DataInputV2Service : BackgroundService, IDataInputV2Service
{
    private readonly ILogger<DataInputV2Service> logger;
    /// <summary>
    /// Every event and observation produced here, including heartbeat telemetry, is handed to this
    /// service.
    /// </summary>
    private readonly IDataInputV1Service dataInputV1Service;
    private readonly IShadowRegistry registry;

    /// <summary>
    /// Constructor
    /// </summary>
    public DataInputV2Service(
        IDataInputV1Service v1Input,
        IShadowRegistry registry,
        ILogger<DataInputV2Service>? logger = null)
    {
        // Falling back to a no-op logger lets the trigger failure handler log without a null
        // check.
        this.logger = logger ?? new NullLogger<DataInputV2Service>();
        this.dataInputV1Service = v1Input;
        this.registry = registry;
    }

    /// <summary>
    /// Dispatches on the oneof case, so exactly one branch runs per message. Events and telemetry
    /// are processed before it returns, so their failures reach the caller.
    /// </summary>
    public void Process(EdgeMessage message)
    {
        switch (message.MessageContentCase)
        {
            case EdgeMessage.MessageContentOneofCase.EventNotification:
                dataInputV1Service.Process(ConversionUtils.ToEventInputValue(message.SourceId, message.EventNotification)).GetAwaiter().GetResult();
                break;

            case EdgeMessage.MessageContentOneofCase.Trigger:
                // The observation is built before Task.Run, so a conversion failure still throws
                // to the caller; only the processing is detached.
                var observation = message.Trigger.ToObservation(message.SourceId);
                // Task.Run keeps the processing going even though the caller does not await it, so a
                // failure is logged here.
                Task.Run(async () =>
                {
                    await dataInputV1Service.Process(new[] { observation }, isInternal: true);
                }).ContinueWith(task => logger.LogError(task.Exception, "Failed to process trigger of {sourceId}", message.SourceId),
                    TaskContinuationOptions.OnlyOnFaulted);
                break;

            case EdgeMessage.MessageContentOneofCase.Heartbeat:
                // The registry is updated first, so a telemetry failure that propagates afterwards
                // leaves the registry change in place.
                registry.ProcessHeartbeat(message.SourceId, message.Heartbeat);
                ProcessDeviceSystemTelemetry(message);
                break;

            case EdgeMessage.MessageContentOneofCase.Recipe:
                registry.CreateOrUpdate(message.EdgeModel);
                break;

            case EdgeMessage.MessageContentOneofCase.SyncEvent:
                registry.UpdateStateValue(message.SourceId, message.SyncEvent);
                break;

            // Edge Neutron does not take any of the following action.
            // It is up to a device to make a decision.
            case EdgeMessage.MessageContentOneofCase.State:
            case EdgeMessage.MessageContentOneofCase.Command:
            case EdgeMessage.MessageContentOneofCase.CommandResponse:
            default:
                break;
        }
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Returning a completed task means the hosted service runs no loop of its own; all work
        // arrives through Process calls.
        return Task.CompletedTask;
    }

    private void ProcessDeviceSystemTelemetry(EdgeMessage message)
    {
        // Without resource utilization no observation is sent. If it is present but every section
        // is null, an observation with an empty measurement set is still sent.
        if (message.Heartbeat.Status.ResourceUtilization is null)
            return;

        var resourceUtilization = message.Heartbeat.Status.ResourceUtilization;
        var measurements = new Dictionary<string, MeasurementValue>();

        if (resourceUtilization.Cpu is not null)
        {
            measurements.Add(Constants.LocalSystemKeys.CpuUsed, new MeasurementValue(resourceUtilization.Cpu.PercentUsed));
        }

        if (resourceUtilization.Memory is not null)
        {
            // Example: 512 MB used of 2048 MB gives 25. A zero TotalMb makes the double division
            // yield NaN or infinity rather than throw.
            var memoryUsedPercent = ((double)resourceUtilization.Memory.UsedMb / (double)resourceUtilization.Memory.TotalMb) * 100;
            measurements.Add(Constants.LocalSystemKeys.MemoryUsed, new MeasurementValue(memoryUsedPercent));
        }

        if (resourceUtilization.Disks is not null && resourceUtilization.Disks.Count > 0)
        {
            // Add overall disk usage
            // Disks reported in GB are counted in MB (1 GB = 1024 MB), so both units add up.
            var totalUsed = resourceUtilization.Disks.Sum(disk => disk.IsValidMb ? disk.UsedMb : disk.UsedGb * 1024);
            var totalCapacity = resourceUtilization.Disks.Sum(disk => disk.IsValidMb ? disk.TotalMb : disk.TotalGb * 1024);
            // Example: one disk at 500 of 1000 MB plus one at 1 of 2 GB gives 1524 of 3048 MB,
            // which is 50 percent.
            var diskUsedPercent = ((double)totalUsed / (double)totalCapacity) * 100;

            measurements.Add(Constants.LocalSystemKeys.DiskUsed, new MeasurementValue(diskUsedPercent));
        }

        if (resourceUtilization.Temperature is not null)
        {
            // Only the critical-high limit is set, from the reported critical temperature; the
            // other three limits stay null.
            measurements.Add(Constants.LocalSystemKeys.Temperature, new MeasurementValue(
                Value: resourceUtilization.Temperature.TemperatureC,
                Limits: new MeasurementLimits(null, null, null,
                    CriticalHigh: resourceUtilization.Temperature.TemperatureCriticalC)));
        }

        // Each heartbeat yields a fresh id, and the timestamp comes from the message rather than
        // the local clock.
        var observation = new Observation(
            Id: Guid.NewGuid(),
            Timestamp: message.Timestamp.ToDateTime(),
            SourceInfo: new SourceInfo(Id: message.SourceId),
            ParentId: null,
            JobId: null,
            Errors: null,
            Measurements: measurements);
        // Blocking here keeps heartbeat handling synchronous, so a telemetry failure surfaces from
        // Process.
        dataInputV1Service.Process(new[] { observation }, isInternal: true).GetAwaiter().GetResult();
    }
}
