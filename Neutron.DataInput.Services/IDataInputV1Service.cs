using Neutron.Models.Events;
using Neutron.Models.Observations;

namespace Neutron.DataInput;

/// <summary>
/// Records observations and events that come in over HTTP or, marked internal, from device messages.
/// </summary>
public interface IDataInputV1Service
{
    Task Process(Observation[] observations, bool isHistorical = false, bool isInternal = false);

    Task Process(EventInputValue[] eventInputs);
}
