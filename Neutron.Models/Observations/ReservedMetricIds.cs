namespace Neutron.Models.Observations;

/// <summary>
/// List of reserved metric IDs
/// </summary>
public class ReservedMetricIds
{
    /// <summary>
    /// Metric ID - observation timestamp - <see cref="Observation.Timestamp"/>
    /// </summary>
    public const string ObservationTimestamp = "__observation_tstamp";
    
    /// <summary>
    /// Metric ID - job ID - <see cref="Observation.JobId"/>
    /// </summary>
    public const string ObservationJobId = "__observation_job_id";
}
