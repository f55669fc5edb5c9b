/*
 * Carries one window's content; Window starts as an empty instance rather than null.
 */
using System.Text.Json.Nodes;

namespace Neutron.OperatorHmi.Dto.v1;

public class MonitorContentDto
{
    public WindowContentDto Window { get; set; } = new WindowContentDto();
}
