/*
 * Wraps an injected WebSocket client that connects to one URI, reads messages in the background
 * and reports them through events. ConnectAsync finishes the handshake and then starts the receive
 * loop without awaiting it. The loop joins message fragments, passes binary payloads to
 * MessageReceived, and raises ClientDisconnected when a close frame arrives or the socket fails.
 * DisposeAsync goes through DisconnectAsync.
 */
using System.Net.WebSockets;
using Microsoft.Extensions.Logging;

namespace Neutron.DataInput.Connections.Services;

public class WebSocketClient(
    IClientWebSocket webSocket,
    Uri uri,
    ILogger logger)
    : IConnectionClient, IAsyncDisposable
{
    private readonly CancellationTokenSource
        _cancellationTokenSource = new();

    public Uri Uri { get; } = uri;
    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;

    public event EventHandler<ClientDisconnectedEventArgs>? ClientDisconnected;

    public async Task ConnectAsync()
    {
        logger.LogInformation("Connecting to {uri}",
            uri);

        await webSocket.ConnectAsync(uri,
            _cancellationTokenSource.Token);

        logger.LogInformation("Connected to {uri}",
            uri);

        // The receive task is discarded, so ConnectAsync returns right after the handshake;
        // ReceiveMessagesAsync catches WebSocketException itself for this reason.
        _ = Task.Run(ReceiveMessagesAsync);
    }

    public async Task DisconnectAsync()
    {
        // The close handshake is sent only while the socket is Open, but it is disposed and
        // ClientDisconnected is raised in every case.
        if (webSocket.State == WebSocketState.Open)
        {
            await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure,
                "Closing",
                _cancellationTokenSource.Token);
        }

        webSocket.Dispose();
        ClientDisconnected?.Invoke(this,
            new ClientDisconnectedEventArgs(uri));
    }

    private async Task ReceiveMessagesAsync()
    {
        try
        {
            await ReceiveLoopAsync(_cancellationTokenSource.Token);
        }
        catch (WebSocketException e)
        {
            logger.LogError(e,
                "WebSocket error: {e}",
                e);

            ClientDisconnected?.Invoke(this,
                new ClientDisconnectedEventArgs(uri));
        }
    }

    private async Task ReceiveLoopAsync(CancellationToken cancellationToken)
    {
        while (webSocket.State == WebSocketState.Open)
        {
            // A message longer than the buffer takes several reads; for example, 20000 bytes
            // arrive as 8192, 8192 and 3616, each appended until EndOfMessage.
            byte[] buffer = new byte[8192];
            List<byte> data = new();
            WebSocketReceiveResult result;

            do
            {
                result = await webSocket.ReceiveAsync(
                    new ArraySegment<byte>(buffer),
                    cancellationToken);

                data.AddRange(buffer.Take(result.Count));
            }
            while (!result.EndOfMessage);

            if (result.MessageType == WebSocketMessageType.Close &&
                webSocket.State != WebSocketState.Closed)
            {
                await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure,
                    "Closing",
                    cancellationToken);

                logger.LogInformation($"Connection closed to {uri}");

                ClientDisconnected?.Invoke(this,
                    new ClientDisconnectedEventArgs(uri));
                return;
            }

            // Text messages are read in full but are not passed on.
            if (result.MessageType == WebSocketMessageType.Binary)
            {
                // A handler exception is logged here so that it does not end the receive loop.
                try
                {
                    MessageReceived?.Invoke(this,
                        new MessageReceivedEventArgs(data.ToArray()));
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Callback exception");
                }
            }
        }

        // Reached when the state leaves Open without a close frame being handled above.
        if (webSocket.State == WebSocketState.CloseReceived ||
            webSocket.State == WebSocketState.Closed ||
            webSocket.State == WebSocketState.Aborted)
        {
            await DisconnectAsync();
        }
    }

    public async ValueTask DisposeAsync()
    {
        await DisconnectAsync();
        GC.SuppressFinalize(this);
    }
}
