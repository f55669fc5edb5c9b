using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Neutron.Dashboards.Models;

/// <summary>
///     Represents a widget that is attached to a dashboard, which typically contains both user data for the widget
///     and any additional widget-specific properties.
/// </summary>
public class DashboardWidget
{
    /// <summary>
    ///     The unique ID assigned to this widget instance. Can be set by the frontend.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    ///     The type of this widget, generally a Neutron registry type.
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    ///     The backing data of this widget - typically includes display configuration.
    /// </summary>
    public JsonNode Data { get; set; }

    /// <summary>
    ///     Properties relevant to this widget. For example, the form values of the widget's configuration form.
    /// </summary>
    public JsonNode Properties { get; set; }

    /// <inheritdoc />
    public DashboardWidget()
    {
        // Empty defaults keep Type, Data and Properties non-null even when the frontend omits
        // them.
        Type = string.Empty;
        // Data and Properties start as separate empty objects, never shared between widget
        // instances.
        Data = new JsonObject();
        Properties = new JsonObject();
    }
}
