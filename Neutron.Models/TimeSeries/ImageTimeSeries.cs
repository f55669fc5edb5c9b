/*
 * Time series of image values, with no members beyond TimeSeriesBase.
 */
using Neutron.Models.Observations;

namespace Neutron.Models.TimeSeries;

public class ImageTimeSeries : TimeSeriesBase<ImageValue>
{
}
