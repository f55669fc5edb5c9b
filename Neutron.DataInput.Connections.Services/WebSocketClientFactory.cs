/*
 * Creates WebSocket-based connection clients for a given server address and logger.
 */
using Microsoft.Extensions.Logging;
using System.Net.WebSockets;

namespace Neutron.DataInput.Connections.Services;

public class WebSocketClientFactory : IConnectionClientFactory
{
	public IConnectionClient CreateClient(Uri serverAddress, ILogger logger)
	{
		// Every call builds a new ClientWebSocket, so clients never share a socket.
		return new WebSocketClient(new ClientWebSocketAdapter(new ClientWebSocket()), serverAddress, logger);
	}
}
