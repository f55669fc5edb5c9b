using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.TimeSeries;

namespace Neutron.Query;

/// <summary>
/// Declares a service responsible for querying observations from persistent storage.
/// </summary>
public interface IDataQueryService
{
    /// <summary>
    /// Gets details about an observation by its ID.
    /// </summary>
    /// <param name="id">The ID of the observation.</param>
    public Task<Observation> GetObservationById(Guid id);

    /// <summary>
    /// Executes an query request for a metrics code or instrument.
    /// </summary>
    /// <param name="dataSources">
    ///     A list of the name of the data sources (instruments) from which the measurements 
    ///     will be taken (ex. VICTR_1 or NE101)
    /// </param>
    /// <param name="metrics">
    ///     The query options of the metrics to query.
    /// </param>
    /// <param name="timeStart">The start time filter range.</param>
    /// <param name="timeEnd">The end time filter range.</param>
    /// <returns>The resulting time series.</returns>
    public Task<IEnumerable<ITimeSeries>> ExecuteMetricsQuery(
	    IEnumerable<string> dataSources, 
	    IEnumerable<MetricQueryOptions> metrics,
	    DateTime timeStart, 
	    DateTime timeEnd
	);

    /// <summary>
    /// Executes an query request to look for incoming observations.
    /// </summary>
    /// <param name="queries">
    ///     The query options.
    /// </param>
    /// <returns>The results of the queries.</returns>
    public Task<IEnumerable<ObservationsQueryResult>> QueryObservations(IEnumerable<ObservationsQueryOptions> queries);
}
