using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Status;
using Cognex.Edge.Messages.Sync;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Neutron.Registry;

/// <summary>
/// Keeps shadow copies of connected devices and their sub-devices, fed by models, sync events and
/// heartbeats.
/// </summary>
public interface IShadowRegistry
{
	/// <summary>
	/// Raised when the model changes, so listeners can re-read devices after CreateOrUpdate.
	/// </summary>
	event EventHandler<EventArgs>? ModelUpdated;

	/// <summary>
	/// Gets the specified <see cref="IShadowDeviceInfo"/> or <c>null</c> if the item is not in the registry.
	/// </summary>
	/// <param name="sourceId">The source id.</param>
	/// <returns>The device info or <c>null</c> if <paramref name="sourceId"/> is not registered.</returns>
	IShadowDeviceInfo GetInfo(string sourceId);

	/// <summary>
	/// Gets the device information for all of the devices or requested devices.
	/// </summary>
	/// <param name="topLevelOnly">True to include only top level devices.</param>
	/// <returns>The array of device information.</returns>
	IShadowDeviceInfo[] GetAllDevices(bool topLevelOnly);

	/// <summary>
	/// Returns false and leaves info null when the source id is not registered, so callers can skip
	/// a null check on GetInfo.
	/// </summary>
	bool TryGetInfo(string sourceId, [MaybeNullWhen(false)] out IShadowDeviceInfo info);


	/// <summary>
	/// The root source created or refreshed by CreateOrUpdate; other devices hang beneath it.
	/// </summary>
	IShadowDeviceInfo GetRoot();

	/// <summary>
	/// Creates or updates (for an existing root source) the root tracked source with the specified model.
	/// </summary>
	/// <param name="model">The model.</param>
	void CreateOrUpdate(EdgeModel model);

	/// <summary>
	/// Updates the state data from a sync event.
	/// </summary>
	/// <param name="sourceId">The source supplying the sync event.</param>
	/// <param name="change">The sync event change.</param>
	void UpdateStateValue(string sourceId, SyncEvent change);

	/// <summary>
	/// Updates the device with the latest heartbeat information.
	/// </summary>
	/// <param name="sourceId">The source supplying the heartbeat.</param>
	/// <param name="heartbeat">The heartbeat.</param>
	void ProcessHeartbeat(string sourceId, Heartbeat heartbeat);

	/// <summary>
	/// Removes registry devices with heartbeats older than the specified cutoff time.
	/// </summary>
	/// <param name="cutoffTime">
	/// The cutoff time for registry heartbeats. Devices with a heartbeat older than the cutoff time will be removed.
	/// </param>
	void CleanRegistry(DateTime cutoffTime);

	/// <summary>
	/// Resets the ShadowRegistry clearing out all existing sources.
	/// </summary>
	void Reset();

	/// <summary>
	/// Removes a source and the sources under it.
	/// </summary>
	/// <param name="sourceId">The source id.</param>
	/// <returns>The removed source's info.</returns>
	/// <exception cref="KeyNotFoundException"><paramref name="sourceId"/> is not registered.</exception>
	IShadowDeviceInfo Remove(string sourceId);
}
