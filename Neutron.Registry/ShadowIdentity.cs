using Cognex.Edge.Messages;

namespace Neutron.Registry;

/// <summary>
/// A ShadowIdentity is a subset of DeviceIdentity and does not change
/// </summary>
public class ShadowIdentity
{

    /// <summary>
    /// Fields are only written through private setters in the constructors, which keeps the
    /// identity fixed after construction.
    /// </summary>
    private string _uniqueId;
    private string _type;
    private string _defaultName;
    private string _model;
    private string _serialNumber;
    private string _macAddress;

    /// <summary>
    /// Create a shadow identity from a device identity
    /// </summary>
    /// <param name="identity"></param>
    public ShadowIdentity(DeviceIdentity identity)
    {
        // Every field is copied once, so later changes to the DeviceIdentity never reach this
        // snapshot.
        UniqueId = identity.UniqueId;
        Type = identity.Type;
        DefaultName = identity.DefaultName;
        Model = identity.Model;
        SerialNumber = identity.SerialNumber;
        MacAddress = identity.MacAddress;
    }

    /// <summary>
    /// Create a shadow identity from values
    /// </summary>
    /// <param name="uniqueId"></param>
    /// <param name="type"></param>
    /// <param name="defaultName"></param>
    /// <param name="model"></param>
    /// <param name="serialNumber"></param>
    /// <param name="macAddress"></param>
    public ShadowIdentity(
        string uniqueId,
        string type,
        string? defaultName = null,
        string? model = null,
        string? serialNumber = null,
        string? macAddress = null
    )
    {
        // UniqueId and Type are declared non-nullable but nothing here checks for null or empty,
        // so those rules rest on the caller.
        UniqueId = uniqueId;
        Type = type;
        // The optional details default to null when omitted, meaning the device did not report
        // them; an empty string is kept as given and stays distinct from null.
        DefaultName = defaultName;
        Model = model;
        SerialNumber = serialNumber;
        MacAddress = macAddress;
    }

    /// <summary>
    /// The device's unique id
    /// </summary>
    public string UniqueId
    {
        get => _uniqueId;
        private set => _uniqueId = value;
    }

    /// <summary>
    /// The device's type
    /// </summary>
    public string Type
    {
        get => _type;
        private set => _type = value;
    }

    /// <summary>
    /// The device's default name
    /// </summary>
    public string? DefaultName
    {
        // Null here means no default name was supplied, and readers must handle that case.
        get => _defaultName;
        private set => _defaultName = value;
    }

    /// <summary>
    /// The device's mac address
    /// </summary>
    public string? MacAddress
    {
        get => _macAddress;
        private set => _macAddress = value;
    }

    /// <summary>
    /// The device's model
    /// </summary>
    public string? Model
    {
        get => _model;
        private set => _model = value;
    }

    /// <summary>
    /// The device's serial number
    /// </summary>
    public string? SerialNumber
    {
        get => _serialNumber;
        private set => _serialNumber = value;
    }
}
