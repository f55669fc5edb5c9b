/*
 * Manages clients by Uri string: adding them, disconnecting them, and listing the currently active
 * ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Neutron.DataInput.Connections;

public interface IConnectionManager
{
    Task AddClient(string uri);
    Task DisconnectClientAsync(string uri);
    List<IConnectionClient> GetActiveClients();
}
