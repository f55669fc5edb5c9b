/*
 * Time series of classification aggregates; every member comes from TimeSeriesBase.
 */
using Neutron.Models.Statistics;

namespace Neutron.Models.TimeSeries;

public class ClassificationAggregateTimeSeries : TimeSeriesBase<ClassificationAggregateValue>
{
}
