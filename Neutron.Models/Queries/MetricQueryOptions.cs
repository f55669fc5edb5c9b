using Neutron.Models.Observations;

namespace Neutron.Models.Queries;

/// <summary>
/// One metric of a query, asked of every source the query names; a FetchLimit of 0 means no limit.
/// </summary>
public record MetricQueryOptions(string Metric, MetricType Type, string Resolution, int FetchLimit = 0);
