/*
 * Content model whose window holds an optional JSON dashboard node; the info subclass adds a
 * connection flag that is set only at object initialization.
 */
using System.Text.Json.Nodes;

namespace Neutron.OperatorHmi.Models;

public class MonitorContent
{
    public WindowContent Window { get; set; }

    public MonitorContent()
    {
        Window = new WindowContent();
    }
}

public class MonitorContentInfo : MonitorContent
{
    public bool IsConnected { get; init; }

    public MonitorContentInfo()
    {
    }
}

public class WindowContent
{
    public JsonNode? Dashboard { get; set; }
}
