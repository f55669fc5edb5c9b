/*
 * Exposes a read-only view of one device, copied field by field from a ShadowDeviceState plus a
 * child array supplied by the caller, with the display name and description looked up in the
 * device's "_internalValues" data entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Status;
using Neutron.Registry;

namespace Neutron.Registry.Services;
// Stores information about an edge device
public class ShadowDeviceInfo : IShadowDeviceInfo
{
    public DateTime LastHeartbeatTime { get; init; }
    public DateTime LastModelUpdateTime { get; init; }

    public ShadowIdentity Identity { get; init; }
    public ShadowIdentity? ParentIdentity { get; init; }
    /// <summary>
    /// When the "_internalValues" entry exists, the result comes only from its "_anames" property,
    /// so a missing or null property yields null rather than Identity.DefaultName; the default name
    /// is used only when the entry itself is absent.
    /// </summary>
    public string? GetDisplayName()
    {
        return Data.TryGetValue("_internalValues", out var value)
            ? value.Value?["_anames"]?.GetValue<string>()
            : Identity.DefaultName;
    }

    public string? GetDescription()
        => Data.TryGetValue("_internalValues", out var value)
            ? value.Value?["_adescriptions"]?.GetValue<string>()
            : null;

    public IReadOnlyDictionary<string, ShadowValue> Data { get; init; }
    public IShadowDeviceInfo[] Children { get; init; }
    public DateTime? LastUpdateTime { get; init; }
    public EdgeModel Model { get; init; }
    public Heartbeat? LastHeartbeat { get; init; }

    // Acts as a Translator from ShadowDeviceState to ShadowDeviceInfo
    public ShadowDeviceInfo(ShadowDeviceState state, IShadowDeviceInfo[] children)
    {
        Identity = state.Identity;
        ParentIdentity = state.ParentIdentity;
        Data = state.Data;
        Children = children;
        LastHeartbeatTime = state.LastHeartbeatTime;
        // LastUpdateTime and LastModelUpdateTime both take the state's model-update time, while
        // the heartbeat time is kept separately.
        LastUpdateTime = state.LastModelUpdate;
        LastModelUpdateTime = state.LastModelUpdate;
        Model = state.Model;
        LastHeartbeat = state.LastHeartbeat;
    }
}
