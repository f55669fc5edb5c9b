namespace Neutron.OperatorHmi.Services.Monitors;

/// <summary>
/// Lists the screens attached to this machine.
/// </summary>
public interface IScreenInfoService
{
    ScreenInfo[] GetAllScreens();
}
