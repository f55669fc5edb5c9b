using Cognex.Edge.Messages;

namespace Neutron.DataInput;

/// <summary>
/// Processes a device's EdgeMessage, from a connection or the named pipe.
/// </summary>
public interface IDataInputV2Service
{
    void Process(EdgeMessage message);
}
