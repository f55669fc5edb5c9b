using System;
using System.IO;
using System.Net.Http;
using System.Net.ServerSentEvents;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// Server-Sent Events client for receiving data via SSE protocol.
/// </summary>
public class ServerSentEventsClient : IConnectionClient
{
    private readonly Uri _uri;
    private readonly CancellationTokenSource _cancellationTokenSource;
    private readonly ILogger? _logger;

    /// <summary>
    /// Raised when a message is received from the server.
    /// </summary>
    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;

    /// <summary>
    /// Raised when the connection to the server is disconnected.
    /// </summary>
    public event EventHandler<ClientDisconnectedEventArgs>? ClientDisconnected;

    /// <summary>
    /// Gets the URI of the server this client is connected to.
    /// </summary>
    public Uri Uri => _uri;

    /// <summary>
    /// Initializes a new instance of the <see cref="ServerSentEventsClient"/> class.
    /// </summary>
    /// <param name="uri">The URI of the SSE server.</param>
    /// <param name="logger">Optional logger instance.</param>
    public ServerSentEventsClient(Uri uri, ILogger? logger)
    {
        _cancellationTokenSource = new CancellationTokenSource();
        _logger = logger;
        _uri = uri;
    }

    /// <summary>
    /// Connects to the SSE server and starts listening for events.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public Task ConnectAsync()
    {
        // The loop runs in the background and is not awaited, so the returned task completes
        // before any connection is made and connection errors never reach the caller.
        _ = Task.Run(ReceiveEventsAsync, _cancellationTokenSource.Token);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Disconnects from the SSE server.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    public async Task DisconnectAsync()
    {
        // Cancelling first makes the loop stop reconnecting; the disconnect event is raised here
        // only, not when the stream drops.
        await _cancellationTokenSource.CancelAsync();
        ClientDisconnected?.Invoke(this, new ClientDisconnectedEventArgs(_uri));
    }

    /// <summary>
    /// Continuously receives events from the SSE stream with automatic reconnection.
    /// </summary>
    private async Task ReceiveEventsAsync()
    {
        while (!_cancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                // A fresh HttpClient per attempt, disposed when the attempt ends.
                using var httpClient = new HttpClient();
                httpClient.Timeout = TimeSpan.FromSeconds(30);

                _logger?.LogInformation("Connecting to SSE server: {uri}", _uri);

                await using var responseStream = await httpClient.GetStreamAsync(_uri, _cancellationTokenSource.Token);

                _logger?.LogInformation("Connected to SSE server: {uri}", _uri);

                // Parse SSE event stream
                await foreach (var sseEvent in SseParser.Create(responseStream)
                    .EnumerateAsync(_cancellationTokenSource.Token))
                {
                    // Only events typed "message" reach listeners; events of any other type are
                    // read and dropped.
                    if (sseEvent.EventType == "message")
                    {
                        // A bad Base64 payload or a throwing handler is caught per event, so one
                        // bad event never drops the connection.
                        try
                        {
                            // SSE data is a Base64 string, decode to byte[] for consumer code parity
                            var payload = Convert.FromBase64String(sseEvent.Data);
                            MessageReceived?.Invoke(this, new MessageReceivedEventArgs(payload));
                        }
                        catch (Exception exc)
                        {
                            _logger?.LogError(exc, "Error processing SSE message from {uri}: {exception}",
                                _uri, exc);
                        }
                    }
                }

                // The server closed the stream normally; the loop waits and reconnects.
                _logger?.LogInformation("SSE stream ended for {uri}", _uri);
            }
            catch (TaskCanceledException exc)
            {
                _logger?.LogTrace("SSE connection task was cancelled for {uri}.", _uri, exc.Message);
            }
            catch (Exception exc)
            {
                _logger?.LogError("Error occurred during SSE connection with {uri}: {exception}",
                    _uri, exc.Message);
            }

            // The delay takes the same token, so a cancel during the wait throws
            // TaskCanceledException out of the loop; that is how the background task ends once
            // stopped.
            await Task.Delay(TimeSpan.FromSeconds(10), _cancellationTokenSource.Token);
        }
    }
}
