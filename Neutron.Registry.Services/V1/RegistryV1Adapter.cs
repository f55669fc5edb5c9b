/*
 * Passes each observation through InputUtils to build an EdgeModel and hands it to the injected
 * shadow registry's CreateOrUpdate.
 */
using Neutron.Models.Observations;
using Neutron.Registry;

namespace Neutron.Registry.Services.V1;

public class RegistryV1Adapter : IRegistryV1Adapter
{
    private readonly IShadowRegistry _registry;

    public RegistryV1Adapter(IShadowRegistry registry)
    {
        _registry = registry;
    }

    public void UpdateFromObservation(Observation observation)
    {
        _registry.CreateOrUpdate(InputUtils.CreateSourceInfoFromObservation(observation));
    }
}
