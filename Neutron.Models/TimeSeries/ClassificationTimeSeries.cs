/*
 * Time series of classification values; it adds nothing beyond TimeSeriesBase.
 */
using Neutron.Models.Observations;

namespace Neutron.Models.TimeSeries;

public class ClassificationTimeSeries : TimeSeriesBase<ClassificationValue>
{
}
