using System;

namespace Neutron.DataInput.Connections;

/// <summary>
/// Uri is a readonly field, fixed to the constructor argument at creation.
/// </summary>
public class ClientDisconnectedEventArgs(Uri uri) : EventArgs
{
    /// <summary>
    ///     The disconnected client Uri.
    /// </summary>
    public readonly Uri Uri = uri;
}
