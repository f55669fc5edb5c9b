/*
 * Converts between pipe bytes and protobuf messages: an IMessage serializes to its wire bytes and
 * any other object to an empty array. Non-null bytes always parse as an EdgeMessage, and null
 * bytes give default.
 */
using Google.Protobuf;
using H.Formatters;
using System;

namespace Neutron.DataInput.Pipes
{
    public class ProtoFormatter : IFormatter
    {
        public byte[] Serialize(object obj)
        {
            return obj is IMessage message ? message.ToByteArray() : Array.Empty<byte>();
        }

        public T? Deserialize<T>(byte[] bytes)
        {
            return bytes == null ? default : (T)(object)Cognex.Edge.Messages.EdgeMessage.Parser.ParseFrom(bytes);
        }
    }
}
