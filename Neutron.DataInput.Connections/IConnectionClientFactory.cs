using System;
using Microsoft.Extensions.Logging;

namespace Neutron.DataInput.Connections;

/// <summary>
/// Creates the client for one device address.
/// </summary>
public interface IConnectionClientFactory
{
    IConnectionClient CreateClient(Uri serverAddress, ILogger logger);
}
