/*
 * Adds a connection flag to monitor content, settable only during object initialization.
 */
using System.Text.Json.Nodes;

namespace Neutron.OperatorHmi.Dto.v1;

public class MonitorContentInfoDto : MonitorContentDto
{
    public bool IsConnected { get; init; }
}
