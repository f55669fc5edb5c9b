using System.Text.Json.Nodes;

namespace Neutron.Dashboards.Models;

/// <summary>
///     Object used when creating dashboards to describe the properties of the new dashboard.
/// </summary>
/// <param name="ConsumerId">The owner of the newly created dashboard.</param>
/// <param name="Name">The visible name of the new dashboard.</param>
/// <param name="Widgets">An optional initial set of widgets to add to this dashboard.</param>
/// <param name="Properties">An optional set of initial properties for the new dashboard.</param>
/// <param name="RenameIfDuplicate">
///     If true and a dashboard with the requested name already exists, a new name will be
///     generated.
/// </param>
/// <param name="Id">
///     An optional ID for the dashboard. In combination with <paramref name="RenameIfDuplicate" />, if the ID conflicts with
///     an existing dashboard, the new dashboard's name will be changed.
/// </param>
/// <param name="Version">An optional version string of this dashboard.</param>
public record DashboardCreateOptions(
    string ConsumerId,
    string Name,
    List<DashboardWidget>? Widgets = null,
    JsonNode? Properties = null,
    bool? RenameIfDuplicate = false,
    Guid? Id = null,
    string? Version = null
);
