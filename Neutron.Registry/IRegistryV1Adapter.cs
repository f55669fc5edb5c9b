using Neutron.Models.Observations;

namespace Neutron.Registry;

/// <summary>
/// Defines the contract for an adapter that converts an RMS Registry's ShadowDeviceInfo to the V1 Registry behavior.
/// </summary>
public interface IRegistryV1Adapter
{
	/// <summary>
	/// Feeds one device observation into the older registry; the observation is the only input this
	/// contract defines.
	/// </summary>
	void UpdateFromObservation(Observation observation);
}
