using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Neutron.DataAccess;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.TimeSeries;
using static Neutron.Utils.Telemetry;

namespace Neutron.Query.Services;

/// <summary>
/// Service class for fetch operations within the API.
/// </summary>
public class QueryService : BackgroundService, IDataQueryService
{
    /// <summary>
    /// An instance of <see cref="ILogger"/> for the <see cref="QueryService"/>
    /// </summary>
    private readonly ILogger<QueryService> _logger;

    /// <summary>
    /// An instance of a compatible <see cref="IDataAccessLayer"/> instance.
    /// </summary>
    /// <remarks>
    /// This data access class will be used to pull the data from the database in <see cref="IDataAccessLayer.QueryMetrics"/>.
    /// </remarks>
    private readonly IDataAccessLayer _dataAccess;

    /// <summary>
    /// The supported resolutions are held on-hand when the query service is launched by the app. This will aid with validating that
    /// the queries requested by users have a valid resolution to execute.
    /// </summary>
    private readonly DataResolutions _supportedResolutions;

    /// <summary>
    /// Constructs the <see cref="QueryService"/>
    /// </summary>
    /// <param name="dataAccess">An instance of the <see cref="IDataAccessLayer"/>, containing the data access layer for the API</param>
    /// <param name="logger">An (optional) instance of <see cref="ILogger"/> for the service. If omitted, uses <see cref="NullLogger"/></param>
    public QueryService(IDataAccessLayer dataAccess, ILogger<QueryService> logger = null)
    {
        _logger = logger ?? new NullLogger<QueryService>();
        _dataAccess = dataAccess;
        // Resolutions are read once, at construction, so any change to what the data access layer
        // supports is not seen until a new instance is made.
        _supportedResolutions = _dataAccess.GetSupportedResolutions();
    }

    /// <summary>
    /// Executes a metrics query for all matching metrics from all matching devices
    /// that fall within the provided start and end time.
    /// </summary>
    /// <param name="dataSources">An <see cref="IEnumerable{T}"/> containing the IDs of all data sources to match</param>
    /// <param name="metrics">An array of metrics to generate time series data for</param>
    /// <param name="timeStart">The starting time to search metrics within</param>
    /// <param name="timeEnd">The ending time to search metrics within</param>
    /// <returns>An IEnumerable of <see cref="ITimeSeries"/> containing the time series for each metric</returns>
    public Task<IEnumerable<ITimeSeries>> ExecuteMetricsQuery(IEnumerable<string> dataSources, IEnumerable<MetricQueryOptions> metrics, DateTime timeStart, DateTime timeEnd)
    {
        // The activity is disposed when this method returns the task, not when the query
        // completes, so the span covers only building and starting the query.
        using var _ = Core.StartActivity(); 

        // Materialize metrics list once
        var allMetrics = metrics as MetricQueryOptions[] ?? metrics.ToArray();
        // Validation runs before any query is built, so a single unsupported resolution rejects
        // the whole request and nothing reaches the database.
        ValidateQueryMetrics(allMetrics);

        // The cross product is lazy and is not enumerated here; the data access layer enumerates
        // it, re-reading dataSources each time it does. Two sources and three metrics give six
        // queries, each source paired with every metric in request order. No data sources yields
        // no queries.
        var metricQueryOptions = dataSources.SelectMany(
                device => allMetrics,
                (device, selectedMetric) => new QueryMetricOptions(
                    device,
                    selectedMetric.Metric,
                    selectedMetric.Type,
                    selectedMetric.Resolution,
                    selectedMetric.FetchLimit
                )
            );
        
        return _dataAccess.QueryMetrics(metricQueryOptions, timeStart, timeEnd);
    }

    /// <summary>
    /// Checks if all fields within a provided set of <see cref="MetricQueryOptions"/> contain
    /// a valid resolution. Throws a <see cref="BadHttpRequestException"/> if any resolution is not valid.
    /// </summary>
    /// <param name="metrics">A collection of the metric query options</param>
    /// <exception cref="BadHttpRequestException">Thrown if requested resolution is not supported by the database</exception>
    /// <exception cref="ArgumentOutOfRangeException">Thrown if an invalid <see cref="MetricType"/> is included within any query</exception>
    private void ValidateQueryMetrics(IEnumerable<MetricQueryOptions> metrics) {
        foreach(var request in metrics ) {
            // Each metric type is checked against its own resolution list, so a resolution
            // supported for measurements can still be rejected for images. A type outside the five
            // listed throws instead of being treated as unsupported.
            var res = request.Type switch {
                MetricType.Measurement => _supportedResolutions.Measurements.Contains(request.Resolution),
                MetricType.Classification => _supportedResolutions.Classifications.Contains(request.Resolution),
                MetricType.Identification => _supportedResolutions.Identifications.Contains(request.Resolution),
                MetricType.Event => _supportedResolutions.Events.Contains(request.Resolution),
                MetricType.Image => _supportedResolutions.Images.Contains(request.Resolution),
                _ => throw new ArgumentOutOfRangeException()
            };

            // The exception type is BadHttpRequestException so the web host can report a client
            // error rather than a server fault.
            if(!res)
                throw new BadHttpRequestException($"Invalid metric resolution ({request.Resolution}) for type {request.Type}");
        }
    }

    /// <summary>
    /// Fetches a single observation matching a given ID
    /// </summary>
    /// <param name="id">The ID of the observation</param>
    public Task<Observation> GetObservationById(Guid id)
    {
        using var _ = Core.StartActivity();
        return _dataAccess.GetObservationById(id);
    }

    /// <summary>
    /// Fetches a collection of observations matching specified queries
    /// </summary>
    /// <param name="queries">The set of queries to execute</param>
    /// <returns>An IEnumerable of the query options sent with each list of related observations (<see cref="ObservationsQueryResult"/>)</returns>
    public async Task<IEnumerable<ObservationsQueryResult>> QueryObservations(IEnumerable<ObservationsQueryOptions> queries)
    {
        var res = await _dataAccess.QueryObservations(queries);
        // A new options object is built for each result, copying only these five fields. Any other
        // field on the returned options is left at its default. Select is lazy, so the copies are
        // made each time the caller enumerates the result.
        return res.Select(r => new ObservationsQueryResult {
            Options = new ObservationsQueryOptions {
                SourceId = r.Options.SourceId,
                MetricIds = r.Options.MetricIds,
                TimeStart = r.Options.TimeStart,
                TimeEnd = r.Options.TimeEnd,
                FetchLimit = r.Options.FetchLimit
            },
            Series = r.Series
        });
    }

    /// <inheritdoc />
    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The service has no background work of its own. It only logs that it started and
        // completes at once, while the query methods stay callable.
        _logger.LogInformation($"Executing {nameof(QueryService)}");

        return Task.CompletedTask;
    }
}
