/*
 * Holds an aggregate total and per-category counts, both required at initialization.
 */
using System.Collections.Generic;

namespace Neutron.Query.Dto.v1;

public class ClassificationAggregateValueDto
{
    public required long Count { get; init; }

    public required IReadOnlyDictionary<string, long> CategoryCounts { get; init; }
}
