/*
 * Declares a callback contract for new monitor deployments and a shared pipe name constant.
 */
namespace Neutron.Utils
{
    public interface IMonitorNotification
    {
        void OnNewMonitorDeploymentHandler();
    }

    public static class MonitorNotificationPipeInfo
    {
        public const string Name = "operatorhmi-monitor-pipe";
    }
}
