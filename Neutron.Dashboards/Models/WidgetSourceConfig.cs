namespace Neutron.Dashboards.Models;

/// <summary>
///     The configuration of a dashboard source (see <see cref="DashboardSourceInfo" />).
/// </summary>
public record WidgetSourceConfig;
