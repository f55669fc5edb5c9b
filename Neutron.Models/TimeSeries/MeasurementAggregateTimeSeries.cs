/*
 * Time series of measurement aggregates; storage and metadata come from TimeSeriesBase.
 */
using Neutron.Models.Statistics;

namespace Neutron.Models.TimeSeries;

public class MeasurementAggregateTimeSeries : TimeSeriesBase<MeasurementAggregateValue>
{
}
