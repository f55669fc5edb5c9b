namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// Exception thrown if any method is called with a URI thats not registered
/// as a client.
/// </summary>
/// <param name="uri">
/// Uri that is missing a registered connection client.
/// </param>
public class ConnectionClientNotExistException(Uri uri) :
    Exception($"Connection Client for Uri: {uri} does not exist.")
{
}
