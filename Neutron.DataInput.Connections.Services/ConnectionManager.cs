using Microsoft.Extensions.Logging;
using Cognex.Edge.Messages;
using Google.Protobuf;
using Microsoft.Extensions.Hosting;
using Neutron.DataInput;
using System.Collections.Concurrent;

namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// Service that creates and manages <see cref="IConnectionClient"/>s. Attempting to
/// create a client for a URI that already has a client throws a
/// <see cref="DuplicateClientException"/>.
/// </summary>
/// <param name="loggerFactory">
/// Logger Factory used to create loggers.
/// </param>
/// <param name="dataInputV2">
/// Data input service that will process input messages. 
/// </param>
public class ConnectionManager(
    ILoggerFactory loggerFactory,
    IDataInputV2Service dataInputV2,
    IConnectionClientFactory webSocketFactory
) : BackgroundService, IConnectionManager
{
    private readonly ILoggerFactory _loggerFactory = loggerFactory;
    private readonly ILogger<ConnectionManager> _logger = loggerFactory
        .CreateLogger<ConnectionManager>();
    /// <summary>
    /// All registed connection clients that will receive input messages that will
    /// provide said messages to the input service.
    /// </summary>
    private readonly ConcurrentDictionary<Uri, IConnectionClient> _connectionClients
        = [];
    private readonly IDataInputV2Service _dataInputV2 = dataInputV2;
    private readonly IConnectionClientFactory _connectionClientFactory = webSocketFactory;

    /// <inheritdoc />
    public async Task AddClient(string uriString)
    {
        var uri = new Uri(uriString);

        // This check and the later TryAdd are not atomic, so two concurrent calls for the same URI
        // can both pass here; the second TryAdd then returns false and its connected client is not
        // tracked.
        if (_connectionClients.ContainsKey(uri))
        {
            _logger.LogWarning("Duplicate client for URI: {Uri}", uri);
            throw new DuplicateClientException(uri);
        }

        // Any scheme other than ws, wss, http or https is refused.
        switch (uri.Scheme)
        {
            case "ws":
            case "wss":
                var webSocket = _connectionClientFactory.CreateClient(
                    uri,
                    _loggerFactory.CreateLogger<IConnectionClient>()
                );
                // Handlers are attached before connecting so messages or a disconnect raised
                // during or right after the handshake are not missed.
                webSocket.MessageReceived += HandleConnectionClientMessageReceived;
                webSocket.ClientDisconnected += HandleConnectionClientDisconnected;

                // The client is stored only after a successful connect; if ConnectAsync throws,
                // nothing is added and the exception reaches the caller.
                await webSocket.ConnectAsync();

                _connectionClients.TryAdd(uri, webSocket);
                break;
            case "http":
            case "https":
                var serverSentEvent = new ServerSentEventsClient(
                    uri,
                    _loggerFactory.CreateLogger<ServerSentEventsClient>()
                );
                serverSentEvent.MessageReceived += HandleConnectionClientMessageReceived;
                serverSentEvent.ClientDisconnected += HandleConnectionClientDisconnected;

                await serverSentEvent.ConnectAsync();

                _connectionClients.TryAdd(uri, serverSentEvent);
                break;
            default:
                throw new NotSupportedException($"Unsupported scheme: {uri.Scheme}");
        }
    }

    /// <inheritdoc />
    public async Task DisconnectClientAsync(string uriString)
    {
        var uri = new Uri(uriString);
        var connectionClient = _connectionClients.GetValueOrDefault(uri);

        if (connectionClient is null)
        {
            _logger.LogInformation("Disconnect skipped.", uri);
            throw new ConnectionClientNotExistException(uri);
        }

        // The entry is not removed here; removal happens when the client raises
        // ClientDisconnected.
        await connectionClient.DisconnectAsync();
    }

    /// <inheritdoc />
    public List<IConnectionClient> GetActiveClients()
    {
        // ToList on the dictionary takes a snapshot first, so the result is unaffected by clients
        // added or removed afterwards.
        return _connectionClients
            .ToList()
            .Select(c => c.Value)
            .ToList();
    }

    /// <summary>
    /// Event that occurs when a <see cref="IConnectionClient"/> receives an
    /// input message.
    /// Passes the input message to the <see cref="IDataInputV2Service"/> who's
    /// responsibility is to process the message accordingly.
    /// </summary>
    /// <param name="sender">
    /// The <see cref="IConnectionClient"/> that sent the message.
    /// </param>
    /// <param name="args">
    /// Event Arguments containing the input message.
    /// </param>
    private void HandleConnectionClientMessageReceived(
        object? sender,
        MessageReceivedEventArgs args
    ) {
        // Sender may not be an IConnectionClient, in which case the log prefix becomes just ":".
        var client = sender as IConnectionClient;
        var uriLogString = $"{client?.Uri?.Host}:{client?.Uri?.Port}";

        // Errors are logged and swallowed so one bad message cannot fault the client's receive
        // loop that raised the event.
        try
        {
            var edgeMessage = EdgeMessage.Parser.ParseFrom(args.Message);
            if (edgeMessage.MessageContentCase == EdgeMessage.MessageContentOneofCase.Trigger)
            {
                _logger.LogTrace(
                    "{uri}: Parsed trigger message from: {@SourceId}, of timestamp: " +
                    "{@Timestamp}, of trigger id: {@SequenceId}, id: {@id}",
                    uriLogString,
                    edgeMessage.SourceId,
                    edgeMessage.Timestamp,
                    edgeMessage.Trigger.SequenceId,
                    edgeMessage.Trigger.Id
                );
            }
            else
            {
                _logger.LogTrace(
                    "{uri}: Parsed message from: {@SourceId}, of " +
                    "timestamp: {@Timestamp}, of type: {@type}",
                    uriLogString,
                    edgeMessage.SourceId,
                    edgeMessage.Timestamp,
                    edgeMessage.MessageContentCase.ToString()
                );
            }
            // Process runs synchronously on the client's event thread, so slow processing delays
            // that client's next message.
            _dataInputV2.Process(edgeMessage);
        }
        catch (InvalidProtocolBufferException e)
        {
            _logger.LogError(
                e,
                "{uri}: Error parsing received message",
                uriLogString
            );
        }
        catch (Exception e)
        {
            _logger.LogError(
                e,
                "{uri}: Unhandled exception when parsing input data",
                uriLogString
            );
        }
    }

    /// <summary>
    /// Event that occurs when a <see cref="IConnectionClient"/> disconnects.
    /// </summary>
    /// <param name="sender">
    /// The <see cref="IConnectionClient"/> that disconnected.
    /// </param>
    /// <param name="args">
    /// Event Arguments containing the Uri of the disconnected client.
    /// </param>
    private void HandleConnectionClientDisconnected(
        object? sender,
        ClientDisconnectedEventArgs args
    ) {
        // Keyed by the URI carried in the event args, not the sender; if it does not match the
        // stored key, nothing is removed.
        _connectionClients.TryRemove(args.Uri, out _);
        _logger.LogInformation("Removed client on uri: {Uri}", args.Uri);
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("Connection Manager is waiting...");

        // Completes at once: the manager does no background work and only reacts to calls and
        // client events.
        return Task.CompletedTask;
    }
}
