using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Status;
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Neutron.Registry;

/// <summary>
/// Describes attributes of devices currently registered in the shadow registry.
/// </summary>
public interface IShadowDeviceInfo
{
	/// <summary>
	/// Identity of this device; ParentIdentity gives the device it sits under, and Children lists
	/// the sub-devices below it.
	/// </summary>
	ShadowIdentity Identity { get; init; }
	ShadowIdentity ParentIdentity { get; init; }

	/// <summary>
	/// Gets the device display name.
	/// </summary>
	/// <returns>The device display name or <see cref="string.Empty"/> if the device name is not known.</returns>
	string GetDisplayName();

	/// <summary>
	/// Gets the device description.
	/// </summary>
	/// <returns>The device description or <see cref="string.Empty"/> if the device description is not known.</returns>
	string GetDescription();

	/// <summary>
	/// State values keyed by name, read-only to callers of this contract.
	/// </summary>
	IReadOnlyDictionary<string, ShadowValue> Data { get; init; }
	IShadowDeviceInfo[] Children { get; init; }
	/// <summary>
	/// When the model and the last heartbeat arrived; these times are what cutoff-based pruning
	/// compares against.
	/// </summary>
	DateTime LastModelUpdateTime { get; init; }
	DateTime LastHeartbeatTime { get; init; }
	EdgeModel Model { get; init; }
	Heartbeat LastHeartbeat { get; init; }
}
