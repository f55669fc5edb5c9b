namespace Neutron.Dashboards.Models;

/// <summary>
///     Information about a dashboard source, including its configuration and any curated widgets associated with this
///     source.
/// </summary>
/// <param name="SourceConfig">The configuration of the dashboard source.</param>
/// <param name="AssociatedWidgetMetrics">
///     The previously loaded widget metric configs that are associated with this dashboard
///     source.
/// </param>
public record DashboardSourceInfo(WidgetSourceConfig SourceConfig, List<WidgetMetricConfig[]> AssociatedWidgetMetrics);
