/*
 * Holds a window's dashboard as an untyped JSON tree, null until assigned.
 */
using System.Text.Json.Nodes;

namespace Neutron.OperatorHmi.Dto.v1;

public class WindowContentDto
{
    private JsonNode? dashboard;

    public JsonNode? Dashboard
    {
        get { return dashboard; }
        set { dashboard = value; }
    }
}
