/*
 * Wraps a System.Net.WebSockets ClientWebSocket behind IClientWebSocket so callers depend on the
 * interface. Each member passes its arguments unchanged to the wrapped socket and returns that
 * socket's task or value directly, adding no state of its own.
 */
using System.Net.WebSockets;

namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// Default implementation of the <see cref="IClientWebSocket"/> interface.
/// Delegates to the ClientWebSocket class in the System.Net.WebSockets library.
/// </summary>
/// <param name="clientWebSocket">
/// <see cref="ClientWebSocket"/> object used to delegate method calls.
/// </param>
public class ClientWebSocketAdapter(
    ClientWebSocket clientWebSocket
) : IClientWebSocket
{
    /// <summary>
    /// The same socket is disposed by Dispose, so its lifetime ends with this adapter.
    /// </summary>
    private readonly ClientWebSocket _clientWebSocket = clientWebSocket;

    /// <summary>
    /// Read from the wrapped socket on each access, so it reflects every connect, close or failure.
    /// </summary>
    public WebSocketState State => _clientWebSocket.State;

    public Task ConnectAsync(Uri uri, CancellationToken cancellationToken)
    {
        return _clientWebSocket.ConnectAsync(uri, cancellationToken);
    }

    public Task CloseAsync(
        WebSocketCloseStatus closeStatus,
        string? statusDescription,
        CancellationToken cancellationToken
    ) {
        return _clientWebSocket.CloseAsync(
            closeStatus,
            statusDescription,
            cancellationToken
        );
    }

    public Task<WebSocketReceiveResult> ReceiveAsync(
        ArraySegment<byte> buffer,
        CancellationToken cancellationToken
    ) {
        // The task can complete with only part of a message; callers check EndOfMessage and Count
        // to reassemble longer messages.
        return _clientWebSocket.ReceiveAsync(buffer, cancellationToken);
    }

    public Task SendAsync(
        ArraySegment<byte> buffer,
        WebSocketMessageType messageType,
        bool endOfMessage,
        CancellationToken cancellationToken
    ) {
        // Passing endOfMessage as false lets one message be sent over several calls.
        return _clientWebSocket.SendAsync(
            buffer,
            messageType,
            endOfMessage,
            cancellationToken
        );
    }

    public void Dispose()
    {
        _clientWebSocket.Dispose();
    }
}
