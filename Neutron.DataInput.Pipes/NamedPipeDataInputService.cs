/*
 * Hosts a pipe server that receives protobuf-encoded EdgeMessage values and passes each one to the
 * data input service. The constructor builds the server, attaches its event handlers and uses
 * ProtoFormatter to decode incoming bytes. On Windows it also limits pipe access to the current
 * account. ExecuteAsync starts listening when the host runs, every received message goes through
 * OnMessageReceived, and StopAsync stops the server and then disposes it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using H.Pipes;
using H.Pipes.AccessControl; // For SetPipeSecurity
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Neutron.DataInput;
using Cognex.Edge.Messages; // For EdgeMessage
using Neutron.DataInput.Pipes.Internal;
using System.IO.Pipes; // For PipeAccessRights, PipeAccessRule and PipeSecurity
using System.Runtime.InteropServices; // For RuntimeInformation and OSPlatform


namespace Neutron.DataInput.Pipes
{
    /// <summary>
    /// A background service that listens for Data Input messages on a named pipe.
    /// </summary>
    public class NamedPipeDataInputService : BackgroundService
    {
        private readonly IDataInputV2Service _dataInputV2;
        private readonly PipeServer<EdgeMessage> _server;
        private readonly ILogger<NamedPipeDataInputService> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeDataInputService"/> class.
        /// </summary>
        /// <param name="dataInputV2">A service for processing Data Input messages.</param>
        /// <param name="pipeFactory">A factory that creates Data Input pipes.</param>
        /// <param name="logger">A logger for logging events..</param>
        public NamedPipeDataInputService(IDataInputV2Service dataInputV2, INamedPipeFactory pipeFactory, ILogger<NamedPipeDataInputService>? logger = null)
        {
            _dataInputV2 = dataInputV2;
            _logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<NamedPipeDataInputService>();

            // Only the pipe name comes from the factory; ProtoFormatter turns each incoming byte
            // frame into an EdgeMessage.
            _server = new PipeServer<EdgeMessage>(pipeFactory.GetPipeName(), new ProtoFormatter());
            _server.ClientConnected += (sender, args) => logger?.LogInformation("Client connected.");
            _server.ClientDisconnected += (sender, args) => logger?.LogInformation("Client disconnected.");
            _server.ExceptionOccurred += (sender, args) => logger?.LogError(args.Exception, "Error in pipe server");
            // The handlers are attached in the constructor, before ExecuteAsync starts the server,
            // so they are in place for the first connection and message.
            _server.MessageReceived += (sender, args) => OnMessageReceived(args.Message);

            // This runs in the constructor, before the server starts, so the ACL is already set
            // when the server creates its pipes.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Only the account the server runs under may read and write the pipe on Windows
                var pipeSecurity = new PipeSecurity();
                pipeSecurity.AddAccessRule(new PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow)); // Explicitly allow current user
                _server.SetPipeSecurity(pipeSecurity);
            }
        }

        /// <summary>
        /// Logs at trace level and then forwards the message; a null message is dropped without any
        /// logging.
        /// </summary>
        private void OnMessageReceived(EdgeMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Metadata messages also log the trigger id, which is null when no Trigger is set.
            if (message.MessageContentCase == EdgeMessage.MessageContentOneofCase.Metadata)
            {
                _logger.LogTrace("Received Data Input Metadata for Source [{sourceId}] and Trigger [{triggerId}] at [{timestamp}]",
                    message.SourceId, message.Trigger?.Id, message.Timestamp);
            }
            else
            {
                _logger.LogTrace("Received Data Input {messageTypeName} for Source [{sourceId}] and Timestamp [{timestamp}]",
                    message.MessageContentCase.ToString(), message.SourceId, message.Timestamp);
            }

            // Every non-null message reaches Process, whatever its content case; this method
            // filters nothing by type.
            _dataInputV2.Process(message);
        }

        /// <inheritdoc/>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            await _server.StartAsync(stoppingToken);
        }

        /// <inheritdoc/>
        public override async Task StopAsync(CancellationToken stoppingToken)
        {
            // The server is stopped first and then disposed, so its resources are released when
            // the host shuts the service down.
            await _server.StopAsync(stoppingToken);
            await _server.DisposeAsync();
        }
    }
}
