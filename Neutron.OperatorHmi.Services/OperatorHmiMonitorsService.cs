/*
 * Stores the operator monitor layout and reports it back. UpdateMonitors parses every incoming
 * dashboard and saves each to the dashboard store. It then replaces the whole LiteDB monitor
 * collection with one settings record per dashboard, in the given order, and notifies the pipe.
 * GetMonitors reads those records back, loads their dashboards and marks each monitor connected by
 * its position against the screens currently found. The two share the LiteDB collection under one
 * lock, and the hosted part only starts the notification pipe.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using LiteDB;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Neutron.Dashboards;
using Neutron.Dashboards.Models;
using Neutron.OperatorHmi.Models;
using Neutron.OperatorHmi.Models.Internal;
using Neutron.OperatorHmi.Services.Monitors;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Neutron.OperatorHmi.Services;

/// <summary>
/// Keeps the monitors of the operator screens: each monitor's dashboard in the dashboard store and its settings in
/// LiteDB, in the order they were deployed (the n-th monitor is connected when there is an n-th screen). Starts the
/// notification pipe and tells the connected operator client of each deployment.
/// </summary>
public class OperatorHmiMonitorsService : BackgroundService, IOperatorHmiMonitorsService
{
    /// <summary>
    /// Web defaults give camelCase names and case-insensitive reading. Null members are left out
    /// when a dashboard is written to a node.
    /// </summary>
    private static readonly JsonSerializerOptions DashboardJsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private readonly IDashboardStorage _dashboardStorage;
    private readonly INotificationPipeService _notificationPipeService;
    private readonly IScreenInfoService _screenInfoService;
    private readonly ILiteCollection<MonitorSettings> _monitors;
    private readonly ILogger<OperatorHmiMonitorsService> _logger;
    /// <summary>
    /// Makes the delete-and-insert in UpdateMonitors one step for GetMonitors, so a reader never
    /// sees an empty or half-written list.
    /// </summary>
    private readonly object _lock = new();

    public OperatorHmiMonitorsService(
        ILiteDatabase database,
        IDashboardStorage dashboardStorage,
        INotificationPipeService notificationPipeService,
        IScreenInfoService screenInfoService,
        ILogger<OperatorHmiMonitorsService>? logger = null)
    {
        _dashboardStorage = dashboardStorage;
        _notificationPipeService = notificationPipeService;
        _screenInfoService = screenInfoService;
        _logger = logger ?? new NullLogger<OperatorHmiMonitorsService>();
        _monitors = database.GetCollection<MonitorSettings>("OperatorHmiMonitors");
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Starts the pipe and returns at once, because the service has no loop of its own.
        _notificationPipeService.Start(stoppingToken);
        return Task.CompletedTask;
    }

    public async Task<IEnumerable<MonitorContentInfo>> GetMonitors()
    {
        MonitorSettings[] monitors;
        lock (_lock)
        {
            // ToArray materializes the records inside the lock. The awaited dashboard reads below
            // run outside it, since await is not allowed inside a lock block.
            monitors = _monitors.FindAll().ToArray();
        }
        ScreenInfo[] screens = _screenInfoService.GetAllScreens();

        var result = new List<MonitorContentInfo>();
        for (int i = 0; i < monitors.Length; i++)
        {
            // A DashboardId that is not a GUID gives a null dashboard instead of an error, and the
            // monitor is still listed.
            Dashboard? dashboard = Guid.TryParse(monitors[i].Window.DashboardId, out Guid id)
                ? await _dashboardStorage.GetDashboard(id)
                : null;
            // IsConnected pairs monitors with screens by position. For example, with three
            // monitors and two screens, monitors 0 and 1 are connected and monitor 2 is not.
            result.Add(new MonitorContentInfo
            {
                Window = new WindowContent
                {
                    Dashboard = dashboard == null ? null : JsonSerializer.SerializeToNode(dashboard, DashboardJsonOptions),
                },
                IsConnected = i < screens.Length,
            });
        }
        return result;
    }

    public async Task UpdateMonitors(MonitorContent[] viewDeployOptions)
    {
        // Every dashboard is read before anything is stored, so one that is not a dashboard changes nothing.
        Dashboard[] dashboards = viewDeployOptions
            .Select(monitor => monitor.Window.Dashboard.Deserialize<Dashboard>(DashboardJsonOptions)
                ?? throw new ArgumentException("A monitor has no dashboard."))
            .ToArray();

        var monitors = new List<MonitorSettings>();
        foreach (Dashboard dashboard in dashboards)
        {
            // A dashboard without an id gets a new one before it is stored, so the settings record
            // below points at the id that was actually saved.
            if (dashboard.Id == Guid.Empty)
            {
                dashboard.Id = Guid.NewGuid();
            }
            // Dashboards are saved one by one before the monitor records change. If a save throws,
            // the earlier ones stay saved but the old monitor list is kept.
            await _dashboardStorage.CreateOrUpdateDashboard(dashboard);
            monitors.Add(new MonitorSettings
            {
                Window = new WindowConfig { DashboardId = dashboard.Id.ToString() },
                Version = dashboard.Version,
            });
        }

        lock (_lock)
        {
            // An empty input clears every monitor, and the log then reports a count of 0.
            _monitors.DeleteAll();
            _monitors.InsertBulk(monitors);
        }
        _logger.LogInformation("{count} monitors deployed.", monitors.Count);

        // The pipe is notified only after the new list is stored, so a client that reads on notice
        // gets the new deployment.
        _notificationPipeService.NotifyNewMonitorDeployment();
    }
}
