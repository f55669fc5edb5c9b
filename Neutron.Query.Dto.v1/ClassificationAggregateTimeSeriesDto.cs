/*
 * Specializes the generic time-series base for classification aggregate values, adding no members
 * of its own.
 */
namespace Neutron.Query.Dto.v1
{
    /// <summary>
    /// Time-series DTO for classification aggregate data
    /// </summary>
    public class ClassificationAggregateTimeSeriesDto : TimeSeriesDtoBase<ClassificationAggregateValueDto>
    {
        public ClassificationAggregateTimeSeriesDto() : base() { }
    }
}
