using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;

namespace Neutron.Registry;

/// <summary>
/// An immutable value in the shadow document using a JsonNode for the value.
///
/// Represents a value in the external world, modified by this device.
/// </summary>
public class ShadowValue
{
    /// <summary>
    /// The node reference is stored as given, so the value is only as immutable as callers leave
    /// the node; edits to it through another reference show up here.
    /// </summary>
    private readonly JsonNode _value;
    /// <summary>
    /// DateTime keeps whatever Kind the caller passed; nothing here converts it.
    /// </summary>
    private readonly DateTime _lastChange;

    /// <summary>
    /// Create a new shadow value
    /// </summary>
    /// <param name="value"></param>
    /// <param name="lastChange"></param>

    public ShadowValue(JsonNode value, DateTime lastChange)
    {
        _value = value;
        _lastChange = lastChange;
    }

    /// <summary>
    /// The value
    /// </summary>
    public JsonNode Value
    {
        get => _value;
    }

    /// <summary>
    /// The last time this entry changed on the server
    /// </summary>
    public DateTime LastChange
    {
        get => _lastChange;
    }
}
