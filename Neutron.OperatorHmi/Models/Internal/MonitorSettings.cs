/*
 * Settings model whose constructors always create a window section with an empty dashboard id, so
 * neither is null after construction.
 */
namespace Neutron.OperatorHmi.Models.Internal;

public class MonitorSettings
{
    public WindowConfig Window { get; set; }
    public string Version { get; set; }

    public MonitorSettings()
    {
        Window = new WindowConfig();
    }
}

public class WindowConfig
{
    public string DashboardId { get; set; }

    public WindowConfig()
    {
        DashboardId = string.Empty;
    }
}
