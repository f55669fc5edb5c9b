using Neutron.Models.Observations;

namespace Neutron.Models.Observations.Utils;

/// <summary>
/// Extension methods for Observation and arrays of Observations.
/// </summary>
public static class ObservationExtensions
{
    /// <summary>
    /// Returns the total number of metric/data items in the observation (measurements, classifications, identifications, images, errors).
    /// </summary>
    public static int MetricsCount(this Observation observation) => 
        (observation.Measurements?.Count ?? 0) +
        (observation.Classifications?.Count ?? 0) +
        (observation.Identifications?.Count ?? 0) +
        (observation.Images?.Count ?? 0) +
        (observation.Errors?.Length ?? 0);

    /// <summary>
    /// Returns the total number of metric/data items across all observations in the array.
    /// </summary>
    public static int MetricsCount(this Observation[] observations)
    {
        // Starting at zero makes an empty array return 0.
        int count = 0;
        // A null array or a null element throws here, since each element's counts are read
        // directly; an empty array skips the loop.
        foreach (var obs in observations)
            count += obs.MetricsCount();
        // The sum is not overflow-checked by default, so very large totals wrap past int.MaxValue.
        return count;
    }
}
