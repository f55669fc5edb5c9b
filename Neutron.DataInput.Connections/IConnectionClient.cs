/*
 * Async connect and disconnect contract for one Uri, raising events for received messages and
 * disconnections.
 */
using System;
using System.Threading.Tasks;

namespace Neutron.DataInput.Connections;

public interface IConnectionClient
{
    event EventHandler<MessageReceivedEventArgs> MessageReceived;
    event EventHandler<ClientDisconnectedEventArgs> ClientDisconnected;
    Uri Uri { get; }
    Task ConnectAsync();
    Task DisconnectAsync();
}
