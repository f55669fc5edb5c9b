/*
 * Keeps a concurrent map from device unique id to DeviceShadow and turns it into IShadowDeviceInfo
 * trees for callers. Models arrive through CreateOrUpdate, which walks each model tree
 * depth-first, registers or updates every device and drops children that disappeared. State
 * changes and heartbeats go to existing shadows by id and are ignored for unknown ids. The root
 * device built from NeutronInstanceInfo is created in the constructor and again on Reset, and
 * CleanRegistry spares it. Reads build new info objects from BuildState on each call, so they
 * reflect the registry at that moment.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Neutron.Models;
using Neutron.Registry.Sync;

namespace Neutron.Registry.Services;

public class ShadowRegistry : IShadowRegistry
{
    private readonly NeutronInstanceInfo _info;
    private readonly ConcurrentDictionary<string, DeviceShadow> _registry = new();
    private readonly ILogger<ShadowRegistry> _logger;

    public ShadowRegistry(NeutronInstanceInfo info, ILogger<ShadowRegistry>? logger = null)
    {
        _info = info;
        _logger = logger ?? new NullLogger<ShadowRegistry>();

        // This goes through the public CreateOrUpdate, so ModelUpdated is raised too, but no
        // handler can be attached yet during construction.
        InitializeWithRootModel();  // Initialize with root EdgeModel
    }

    public event EventHandler<EventArgs>? ModelUpdated;

    /// <summary>
    /// Gets shadow info for a sid
    /// </summary>
    public IShadowDeviceInfo GetInfo(string sourceId) =>
        TryGetInfo(sourceId, out var output) ? output : throw new KeyNotFoundException($"Device with SourceId {sourceId} not found in registry");

    /// <summary>
    /// Lists all devices, or only the top-level ones.
    /// </summary>
    public IShadowDeviceInfo[] GetAllDevices(bool topLevelOnly)
    {
        var devices = new List<IShadowDeviceInfo>();
        
        foreach (var (id, device) in _registry)
        {
            // Entries here are returned without children; unlike TryGetInfo, no subtree is built.
            if (topLevelOnly && !device.IsRoot())
            {
                continue;
            }

            devices.Add(new ShadowDeviceInfo(
                device.BuildState(),
                [])
            );
        }

        return [.. devices];
    }

    public bool TryGetInfo(string sourceId, [MaybeNullWhen(false)] out IShadowDeviceInfo info)
    {
        if (!_registry.TryGetValue(sourceId, out var device))
        {
            info = null;
            return false;
        }

        var state = device.BuildState();

        // Create child device info list
        var childInfos = new List<IShadowDeviceInfo>();
        // Child keys with no registry entry are skipped silently, and each found child recurses,
        // so the result is the device's whole known subtree.
        foreach (var childKey in state.ChildKeys)
        {
            if (TryGetInfo(childKey, out var childInfo))
            {
                childInfos.Add(childInfo);
            }
        }

        info = new ShadowDeviceInfo(
            state,
            [.. childInfos]);
        return true;
    }

    /// <summary>
    /// Gets the root device info (instance device).
    /// </summary>
    public IShadowDeviceInfo GetRoot() =>
        TryGetInfo(_info.Id, out var root) 
            ? (_info.CanSupportMultiRoot ? GetFauxRoot() : root)
            : throw new KeyNotFoundException($"Device with SourceId {_info.Id} not found in registry");

    /// <summary>
    /// Creates or updates a device model in the registry.
    /// </summary>
    public void CreateOrUpdate(Cognex.Edge.Messages.EdgeModel model)
    {
        // The incoming model is treated as top level with no parent; its descendants get their
        // parents in the private overload. The event fires once, after the whole tree is applied.
        CreateOrUpdate(model, isTopLevel: true, parentIdentity: null);
        ModelUpdated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Updates a device's state value.
    /// </summary>
    public void UpdateStateValue(string sourceId, Cognex.Edge.Messages.Sync.SyncEvent change)
    {
        // Changes and heartbeats for ids not in the registry are dropped without error.
        if (_registry.TryGetValue(sourceId, out var device))
        {
            device.ApplyChanges(change);
        }
    }

    /// <summary>
    /// Updates a device's heartbeat.
    /// </summary>
    public void ProcessHeartbeat(string sourceId, Cognex.Edge.Messages.Status.Heartbeat heartbeat)
    {
        if (_registry.TryGetValue(sourceId, out var device))
        {
            device.RecordHeartbeat(heartbeat);
        }
    }

    /// <summary>
    /// Removes devices with last heartbeat older than the given timestamp. Never removes the root device.
    /// </summary>
    public void CleanRegistry(DateTime cutoffTime)
    {
        // Get devices to remove (excluding root)
        var toRemove = _registry
            .Where(kvp => kvp.Key != _info.Id && 
                         kvp.Value.BuildState().LastHeartbeatTime < cutoffTime)
            .Select(kvp => kvp.Key);

        // The comparison is strict: with cutoff T, a device whose last heartbeat is T stays and
        // one at T minus a second is removed. ModelUpdated is not raised here.
        foreach (var key in toRemove)
        {
            _logger.LogDebug("Cleaning device {SourceId} from registry due to inactivity", key);
            _registry.TryRemove(key, out _);
        }
    }


    /// <summary>
    /// Clears the registry and initializes it with the root device model.
    /// </summary>
    public void Reset()
    {
        _logger.LogDebug("Resetting shadow registry.");
        _registry.Clear();
        // Re-adding the root raises ModelUpdated through the public CreateOrUpdate.
        InitializeWithRootModel();
    }

    /// <summary>
    /// Removes a device and the devices under it; an unknown id throws KeyNotFoundException.
    /// </summary>
    public IShadowDeviceInfo Remove(string sourceId)
    {
        // GetInfo throws for an unknown id and captures the subtree before anything is removed;
        // that captured info is what the caller gets back.
        var info = GetInfo(sourceId);
        foreach (var child in info.Children)
        {
            // Children are removed depth-first before their parent. Each recursive call also
            // raises ModelUpdated, so removing a device with two leaf children fires the event
            // three times.
            Remove(child.Identity.UniqueId);
        }

        _registry.TryRemove(sourceId, out _);
        ModelUpdated?.Invoke(this, EventArgs.Empty);
        return info;
    }

    private void InitializeWithRootModel()
    {
        // Generate root model
        var model = new Cognex.Edge.Messages.EdgeModel
        {
            Identity = new Cognex.Edge.Messages.DeviceIdentity
            {
                UniqueId = _info.Id,
                DefaultName = _info.Name,
                Type = "system"
            }
        };

        CreateOrUpdate(model);
    }

    private IShadowDeviceInfo GetFauxRoot()
    {
        if (!_registry.TryGetValue(_info.Id, out var root))
            throw new KeyNotFoundException("Root device not found in registry");

        var rootState = root.BuildState();
        var childInfos = new List<IShadowDeviceInfo>();

        foreach (var (id, device) in _registry)
        {
            // The faux root keeps the real root's state but adopts every other top-level device,
            // with its subtree, as a child, so several roots appear under one.
            if (device.IsRoot() && id != _info.Id && TryGetInfo(id, out var childInfo))
            {
                childInfos.Add(childInfo);
            }
        }

        return new ShadowDeviceInfo(
            rootState,
            [.. childInfos]);
    }

    private void CreateOrUpdate(Cognex.Edge.Messages.EdgeModel model, bool isTopLevel, Cognex.Edge.Messages.DeviceIdentity? parentIdentity)
    {
        string[] currentChildIds = [];
        // Existing child ids are captured before the children are processed, so the orphan check
        // compares the old list with the new model.
        if (_registry.TryGetValue(model.Identity.UniqueId, out var device))
        {
            currentChildIds = [.. device.BuildState().ChildKeys];
        }

        // Process children if any
        foreach (var childModel in model.Children)
        {
            // Children are registered before their parent, each marked not top level and given
            // this model's identity as parent.
            CreateOrUpdate(childModel, false, model.Identity);
        }

        // A new id gets a new DeviceShadow; an existing id keeps the same shadow object, and
        // UpdateModel is applied to it.
        _registry.AddOrUpdate(
            model.Identity.UniqueId,
            new DeviceShadow(model, isTopLevel, parentIdentity),
            (key, oldValue) =>
            {
                oldValue.UpdateModel(model);
                return oldValue;
            });

        // Clean up orphaned children
        CleanupOrphanedChildren(model, currentChildIds);
    }

    private void CleanupOrphanedChildren(Cognex.Edge.Messages.EdgeModel parentModel, string[] currentChildIds)
    {
        // Example: if the shadow had children a and b and the new model lists b and c, the
        // recursion above has already created c and updated b, and here a is removed from the
        // registry.
        var newChildIds = parentModel.Children.Select(x => x.Identity.UniqueId).ToHashSet();
        
        foreach (var childId in currentChildIds)
        {
            if (!newChildIds.Contains(childId))
            {
                _logger.LogDebug("Removing orphaned child device {ChildId} from registry.", childId);
                _registry.TryRemove(childId, out _);
            }
        }
    }
}
