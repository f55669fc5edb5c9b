using System.Threading;

namespace Neutron.OperatorHmi.Services;

/// <summary>
/// Serves the pipe through which a connected operator client is told of new monitor deployments.
/// </summary>
public interface INotificationPipeService
{
	void Start(CancellationToken stoppingToken);

	void NotifyNewMonitorDeployment();
}
