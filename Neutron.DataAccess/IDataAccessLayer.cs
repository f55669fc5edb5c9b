/*
 * Defines the asynchronous storage contract for recording observations and events, querying
 * metrics and observations, and reading or setting retention and database size limits.
 */
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess;

public interface IDataAccessLayer
{
    DataResolutions GetSupportedResolutions();

    Task Record(IEnumerable<Observation> observations, bool isHistorical = false);

    Task Record(IEnumerable<EventInputValue> events);

    Task<Observation?> GetObservationById(Guid id);

    /// <summary>
    /// Every metric option in the batch is queried over the same shared start-to-end time window.
    /// </summary>
    Task<IEnumerable<ITimeSeries>> QueryMetrics(IEnumerable<QueryMetricOptions> metrics, DateTime timeStart, DateTime timeEnd);

    Task<RetentionPeriod> GetRetentionPeriod();

    Task SetRetentionPeriod(RetentionPeriod retentionPeriod, bool ifNotExist = false);

    Task ClearDatabase();

    Task<IEnumerable<ObservationsQueryResult>> QueryObservations(IEnumerable<ObservationsQueryOptions> queries);

    Task<long?> GetDatabaseSizeMiB();

    Task<long?> GetDatabaseSizeLimitMiB();

    /// <summary>
    /// The limit parameter and both size getters use nullable values, so the contract lets a size
    /// or limit be absent.
    /// </summary>
    Task SetDatabaseSizeLimitMiB(long? limitMiB, bool ifNotExist = false);
}
