using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using LiteDB;

namespace Neutron.Dashboards.Models;

/// <summary>
///     Represents a user's dashboard. Contains information about widgets on the dashboard, their layout, and any
///     dashboard configuration necessary.
/// </summary>
public class Dashboard
{
    /// <summary>
    ///     A unique ID for this dashboard.
    /// </summary>
    [BsonId]
    public Guid Id { get; set; }

    /// <summary>
    ///     A unique user identifier for whoever owns this dashboard
    /// </summary>
    public string ConsumerId { get; set; }

    /// <summary>
    ///     The friendly display name of this dashboard.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///     The collection of widgets that are embedded in this dashboard.
    /// </summary>
    public List<DashboardWidget> Widgets { get; set; }

    /// <summary>
    ///     A collection of arbitrary properties for use in frontend dashboards.
    /// </summary>
    public JsonNode Properties { get; set; }

    /// <summary>
    ///     The version of this dashboard. Optional.
    /// </summary>
    public string? Version { get; set; }

    /// <inheritdoc />
    public Dashboard()
    {
        // Defaults keep every non-nullable member non-null, so a dashboard read with missing
        // fields still has an empty name, owner and widget list.
        ConsumerId = "";
        Name = "";
        Widgets = [];
        // An empty JSON object rather than null lets callers add properties without a null check.
        Properties = new JsonObject();
    }
}
