/*
 * Time series of identification values; every member comes from TimeSeriesBase.
 */
using Neutron.Models.Observations;

namespace Neutron.Models.TimeSeries;

public class IdentificationTimeSeries : TimeSeriesBase<IdentificationValue>
{
}
