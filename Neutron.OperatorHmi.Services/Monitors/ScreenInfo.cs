/*
 * Holds a screen's device name, empty when unset, and whether it is the primary screen.
 */
namespace Neutron.OperatorHmi.Services.Monitors;

public class ScreenInfo
{
    public string DeviceName { get; init; } = string.Empty;

    public bool IsPrimary { get; init; }
}
