using System;

namespace Neutron.DataInput.Connections;

/// <summary>
/// Message returns the same array passed in, so every handler shares those bytes.
/// </summary>
public class MessageReceivedEventArgs(byte[] message) : EventArgs
{
    /// <summary>
    ///     The message received.
    /// </summary>
    public byte[] Message => message;
}
