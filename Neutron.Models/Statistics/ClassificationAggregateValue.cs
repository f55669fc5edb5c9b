/*
 * Immutable aggregate holding a total count, per-category counts keyed by string, and an optional
 * error count.
 */
using System.Collections.Generic;

namespace Neutron.Models.Statistics;

public record ClassificationAggregateValue(long Count, Dictionary<string, long> CategoryCounts, long? ErrorCount) : IDataValue;
