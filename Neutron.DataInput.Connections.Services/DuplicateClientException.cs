namespace Neutron.DataInput.Connections.Services;

/// <summary>
/// Exception thrown if the same URI is attempted to be connected to twice.
/// </summary>
/// <param name="uri">
/// Uri that's duplicated.
/// </param>
public class DuplicateClientException(Uri uri) :
    Exception($"Duplicate client for URI: {uri}")
{
}
