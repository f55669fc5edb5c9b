/*
 * Keeps the live copy of one device: its latest model and identity, heartbeat, parent identity,
 * child ids and one snapshot per sync key. UpdateModel and RecordHeartbeat replace fields under a
 * shared lock, data values live in a concurrent dictionary changed without that lock, and
 * BuildState turns everything into a ShadowDeviceState. Data keys are created only from a model,
 * so sync changes for keys that no model has supplied yet are ignored.
 */
using System.Collections.Concurrent;
using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Status;
using Cognex.Edge.Messages.Sync;
using Neutron.Registry.Services;
using Sync.Snapshots;

namespace Neutron.Registry.Sync;
// Represents the data of a device
// Contains the most recent model, data, children, and parent identity
internal class DeviceShadow
{
    private readonly object _lock = new();

    private readonly ConcurrentDictionary<string, JsonValueSnapshot> _data = new();

    // Identity of the object that this is a model for
    private ShadowIdentity _shadowIdentity;

    // Identity of the parent device, if any
    private ShadowIdentity? _parentIdentity;

    // Identities of child devices
    private IEnumerable<string> _children;

    private EdgeModel _model;

    private DateTime _lastModelUpdate;
    private DateTime _lastHeartbeat;

    private Heartbeat? _heartbeat;

    private readonly bool _isWatchDogType = false;

    public DeviceShadow(EdgeModel model, bool isWatchDogType, DeviceIdentity? parentIdentity)
    {
        _isWatchDogType = isWatchDogType;
        _shadowIdentity = new ShadowIdentity(model.Identity);
        _parentIdentity = parentIdentity is not null ? new ShadowIdentity(parentIdentity) : null;

        _model = model;

        _children = model.Children.Select(x => x.Identity.UniqueId);

        _lastModelUpdate = DateTime.UtcNow;
        _lastHeartbeat = DateTime.UtcNow;

        // Loads the model's data entries into the snapshot dictionary; the fields set above are
        // set again there.
        UpdateModel(model);
    }

    public bool IsRoot() => _isWatchDogType;

    public void UpdateModel(EdgeModel model)
    {
        lock (_lock)
        {
            _model = model;
            _shadowIdentity = new ShadowIdentity(model.Identity);
            _lastModelUpdate = DateTime.UtcNow;

            // This is a deferred query, so the child ids are produced from this model each time
            // the sequence is enumerated.
            _children = model.Children.Select(x => x.Identity.UniqueId);
        }

        foreach (var data in model.Data)
        {
            // A key seen before keeps its snapshot object, reloaded with LoadInitial; keys absent
            // from the new model are left in place.
            _data.AddOrUpdate(data.SyncKey, new JsonValueSnapshot(data), (key, oldValue) =>
            {
                oldValue.LoadInitial(data);
                return oldValue;
            });
        }
    }

    public void ApplyChanges(SyncEvent syncEvent)
    {
        foreach (var change in syncEvent.Changes)
        {
            if (_data.TryGetValue(change.SyncKey, out var syncData))
            {
                syncData.ApplyChange(change);
            }
        }
    }

    public void RecordHeartbeat(Heartbeat heartbeat)
    {
        lock (_lock)
        {
            _lastHeartbeat = DateTime.UtcNow;
            _heartbeat = heartbeat;
        }
    }

    public ShadowDeviceState BuildState()
    {
        Dictionary<string, ShadowValue> values = new();
        // Data is copied before the lock is taken, so the values and the model fields come from
        // two separate reads.
        foreach (var (syncKey, value) in _data)
        {
            values[syncKey] = new(value.GetJsonValue(), value.GetTimestamp());
        }

        lock (_lock)
        {
            return new(_shadowIdentity, _model, _heartbeat, values, _children, _lastModelUpdate, _lastHeartbeat, _parentIdentity);
        }
    }
}
