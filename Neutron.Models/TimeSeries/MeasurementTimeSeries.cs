/*
 * Time series of measurement values; storage and metadata come from TimeSeriesBase.
 */
using Neutron.Models.Observations;

namespace Neutron.Models.TimeSeries;

public class MeasurementTimeSeries : TimeSeriesBase<MeasurementValue>
{
}
