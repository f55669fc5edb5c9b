namespace Neutron.Dashboards.Models;

/// <summary>
///     The configuration of one metric of a widget (see <see cref="DashboardSourceInfo" />).
/// </summary>
public record WidgetMetricConfig;
