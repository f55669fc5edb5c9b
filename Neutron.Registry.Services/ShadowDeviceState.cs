/*
 * Holds one device's shadow as a snapshot: its identity, optional parent identity, state values,
 * child keys, model, last heartbeat, and the times of the last model update and heartbeat.
 * Everything is fixed at construction except Model, which has a public setter. ShadowRegistry gets
 * these snapshots from DeviceShadow.BuildState to build device infos, follow ChildKeys and find
 * stale devices by LastHeartbeatTime.
 */
namespace Neutron.Registry.Services;

public class ShadowDeviceState
{
    private readonly ShadowIdentity _Identity;
    private readonly ShadowIdentity? _ParentIdentity;
    private readonly Dictionary<string, ShadowValue> _Data;
    private readonly IEnumerable<string> _ChildKeys;
    private Cognex.Edge.Messages.EdgeModel _Model;
    private readonly Cognex.Edge.Messages.Status.Heartbeat _LastHeartbeat;
    private readonly DateTime _LastModelUpdate;
    private readonly DateTime _LastHeartbeatTime;

    public ShadowDeviceState(ShadowIdentity identity, 
                             Cognex.Edge.Messages.EdgeModel model,
                             Cognex.Edge.Messages.Status.Heartbeat lastHeartbeat,
                             Dictionary<string, ShadowValue> data,
                             IEnumerable<string> childKeys,
                             DateTime lastModelUpdate,
                             DateTime lastHeartbeatTime,
                             ShadowIdentity parentIdentity)
    {
        _Identity = identity;
        // The dictionary and the child-key sequence are stored as given, not copied, so later
        // changes made through the caller's references show up here.
        _Data = data;
        _ChildKeys = childKeys;
        _LastModelUpdate = lastModelUpdate;
        _LastHeartbeatTime = lastHeartbeatTime;
        Model = model;
        _LastHeartbeat = lastHeartbeat;
        _ParentIdentity = parentIdentity;
    }

    public ShadowIdentity Identity => _Identity;

    public ShadowIdentity? ParentIdentity => _ParentIdentity;

    public Dictionary<string, ShadowValue> Data => _Data;

    public IEnumerable<string> ChildKeys => _ChildKeys;

    public Cognex.Edge.Messages.EdgeModel Model { get { return _Model; }
                             set { _Model = value; }
                           }

    public Cognex.Edge.Messages.Status.Heartbeat LastHeartbeat => _LastHeartbeat;

    public DateTime LastModelUpdate => _LastModelUpdate;

    public DateTime LastHeartbeatTime => _LastHeartbeatTime;
}
