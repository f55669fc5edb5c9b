using System.Collections.Generic;
using Neutron.Models.Observations;

namespace Neutron.Models.Queries;

/// <summary>
/// The observations found for one query, with the options that asked for them.
/// </summary>
public class ObservationsQueryResult
{
    public ObservationsQueryOptions Options { get; init; }

    public IEnumerable<Observation> Series { get; init; } = [];
}
