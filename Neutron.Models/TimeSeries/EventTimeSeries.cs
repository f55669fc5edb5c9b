/*
 * Time series of event values; every member comes from TimeSeriesBase.
 */
using Neutron.Models.Events;

namespace Neutron.Models.TimeSeries;

public class EventTimeSeries : TimeSeriesBase<EventValue>
{
}
