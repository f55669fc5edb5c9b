using System.Net.WebSockets;

namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// The members of a client WebSocket that <see cref="WebSocketClient"/> uses.
/// </summary>
public interface IClientWebSocket : IDisposable
{
    WebSocketState State { get; }

    Task ConnectAsync(Uri uri, CancellationToken cancellationToken);

    Task CloseAsync(
        WebSocketCloseStatus closeStatus,
        string? statusDescription,
        CancellationToken cancellationToken
    );

    Task<WebSocketReceiveResult> ReceiveAsync(
        ArraySegment<byte> buffer,
        CancellationToken cancellationToken
    );
}
