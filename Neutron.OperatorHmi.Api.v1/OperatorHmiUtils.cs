/*
 * Maps the operator HMI between its transfer objects and its models. Incoming monitor content
 * becomes models, with each window's dashboard parsed into a JSON node. Monitor info goes back out
 * with its dashboard node and connection flag.
 */
using Neutron.OperatorHmi.Dto.v1;

using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Neutron.OperatorHmi.Api.v1;

public static class OperatorHmiUtils
{
    public static Models.MonitorContent ToModel(this MonitorContentDto monitorContent) =>
        new ()
        {
            Window = monitorContent.Window.ToModel(),
        };

    /// <summary>
    /// A dashboard that parses to JSON null throws, so a model window never holds a null Dashboard.
    /// </summary>
    public static Models.WindowContent ToModel(this WindowContentDto window) =>
        new ()
        {
            Dashboard = JsonSerializer.Deserialize<JsonNode>(window.Dashboard)
                ?? throw new Exception(),
        };

    public static WindowContentDto ToDto(this Models.WindowContent window) =>
        new ()
        {
            Dashboard = window.Dashboard,
        };

    public static MonitorContentInfoDto ToDto(this Models.MonitorContentInfo monitorInfo) =>
        new ()
        {
            Window = monitorInfo.Window.ToDto(),
            IsConnected = monitorInfo.IsConnected,
        };
}
