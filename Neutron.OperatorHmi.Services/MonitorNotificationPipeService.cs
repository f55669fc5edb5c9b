/*
 * Runs a single-instance named-pipe server so that one connected client can be told about new
 * monitor deployments. Start waits for a client, then loops until cancellation: when the client
 * closes its end, the pipe is disposed, rebuilt and the next client awaited.
 * NotifyNewMonitorDeployment reads the shared _rxMessages field and calls the client only while
 * that pipe reports Connected. On Windows the pipe is created with a single read/write access
 * rule; elsewhere the library creates it by name.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Neutron.Utils;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using System.IO.Pipes;
using Microsoft.Extensions.Logging;

namespace Neutron.OperatorHmi.Services;

public class MonitorNotificationPipeService : INotificationPipeService
{
	/// <summary>
	/// Replaced by Start after every client disconnect, so each pipe instance serves one client
	/// session.
	/// </summary>
	private PipeServerWithCallback<IMonitorNotification, IMonitorNotification> _rxMessages;
	private readonly ILogger<MonitorNotificationPipeService> _logger;
	public MonitorNotificationPipeService(ILogger<MonitorNotificationPipeService>? logger = null)
	{
		_logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<MonitorNotificationPipeService>();
		_rxMessages = SetupPipe();
	}

	/// <summary>
	/// Returns to the caller at its first await; being async void, its failures surface only
	/// through the logging in the catch blocks.
	/// </summary>
	public async void Start(CancellationToken stoppingToken)
	{
		// A canceled wait is only logged inside WaitForConnection, so the loop condition then sees
		// cancellation and exits.
		await WaitForConnection(stoppingToken);

		try
		{
			while (!stoppingToken.IsCancellationRequested)
			{
				await _rxMessages.WaitForRemotePipeCloseAsync(stoppingToken);

				_logger.LogDebug("Client has closed...disposing and recreating pipe...");
				_rxMessages.Dispose();

				_rxMessages = SetupPipe();

				await WaitForConnection(stoppingToken);
			}
		}
		catch (OperationCanceledException ex)
		{
			_logger.LogWarning(ex, "Operation canceled while handling Hmi client connection.");
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error while handling Hmi client connection.");
		}

		// Skips disposal when the pipe already reports Closed.
		if (_rxMessages.State != PipeState.Closed)
		{
			_rxMessages.Dispose();
			_logger.LogDebug("Pipe Service stopping...");
		}
	}


	public async void NotifyNewMonitorDeployment()
	{
		// The pipe is read once, as Start may replace it meanwhile; a client that drops mid-call is logged.
		var rxMessages = _rxMessages;
		if (rxMessages.State == PipeState.Connected)
		{
			try
			{
				await rxMessages.InvokeAsync(h => h.OnNewMonitorDeploymentHandler(), CancellationToken.None);
				_logger.LogDebug("New monitor discovery notification forwarded successfully.");
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error while forwarding monitor deployment notification.");
			}
		}
		else
		{
			_logger.LogInformation("No Hmi client connected, monitor deployment notification not forwarded.");
		}
	}

	private async Task WaitForConnection(CancellationToken stoppingToken)
	{
		_logger.LogDebug("Waiting for Hmi client connection...");
		try
		{
			await _rxMessages.WaitForConnectionAsync(stoppingToken);
			_logger.LogDebug("Handling Hmi client connection...");
		}
		catch (OperationCanceledException ex)
		{
			_logger.LogWarning(ex, "Operation canceled while waiting for Hmi client connection.");
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error while waiting for Hmi client connection.");
		}
	}
	
	/// <summary>
	/// Only one server instance is allowed, so the previous pipe must be disposed before this is
	/// called again, as Start does.
	/// </summary>
	private PipeServerWithCallback<IMonitorNotification, IMonitorNotification> SetupPipe()
	{
		_logger.LogDebug("Starting pipe to rx monitor deployment notifications.");

		if (OperatingSystem.IsWindows())
		{
			var ps = new PipeSecurity();

			// Add an entry for the account the server runs under alone
			ps.AddAccessRule(new PipeAccessRule(GlobalCons.MonitorNotification.PIPEUSER,
				PipeAccessRights.ReadWrite,
				System.Security.AccessControl.AccessControlType.Allow));

			// Create the pipe		
			var np = NamedPipeServerStreamAcl.Create(GlobalCons.MonitorNotification.NOTIFICATIONPIPE,
				PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
				0, 0, ps, HandleInheritability.None, 0);


			return new PipeServerWithCallback<IMonitorNotification, IMonitorNotification>(
				new NetJsonPipeSerializer(),
				np,
				() => new EmptyMonitorNotification());
		}

		return new PipeServerWithCallback<IMonitorNotification, IMonitorNotification>(
			new NetJsonPipeSerializer(),
			GlobalCons.MonitorNotification.NOTIFICATIONPIPE,
			() => new EmptyMonitorNotification(),
			options: PipeOptions.Asynchronous,
			maximumNumberOfServerInstances: 1);
	}

	private class EmptyMonitorNotification : IMonitorNotification
	{
		public void OnNewMonitorDeploymentHandler()
		{
		}
	}
}
