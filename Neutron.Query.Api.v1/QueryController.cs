using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.TimeSeries;
using Neutron.Query.Api.Utils;
using Neutron.Query.Dto.v1;
using Microsoft.Extensions.Logging;
using Neutron.Utils;

namespace Neutron.Query.Api.v1;

/// <summary>
/// Controller that provides endpoints to query analytics data.
/// </summary>
[ApiController]
[Route("analytics/v1")]
public class QueryController : Controller
{
    /// <summary>
    /// Instance of query service.
    /// </summary>
    private readonly IDataQueryService _queryService;

    /// <summary>
    /// Optional logger
    /// </summary>
    private readonly ILogger<QueryController>? _logger;


    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="queryService">Instance of the <see cref="IDataQueryService"/> to query data.</param>
    /// <param name="logger">Optional logger</param>
    public QueryController(IDataQueryService queryService, ILogger<QueryController>? logger = null)
    {
        _logger = logger;
        _queryService = queryService;
    }

    /// <summary>
    /// Query metrics data from time series store.
    /// </summary>
    /// <param name="options">Instance of <see cref="QueryOptionsDto"/>.</param>
    /// <returns>List of timeseries with query results.</returns>
    [HttpPost("queries",Name = "Query")]
    public async Task<ActionResult<ITimeSeriesDto[]>> QueryData([FromBody] QueryOptionsDto options)
    {
        // The activity is null when no listener is sampling this source, so every tag write below
        // checks for it first.
        using var activity = Telemetry.Core.StartActivity(nameof(QueryData), ActivityKind.Internal);

        // Set tags to tracer if exists
        if (activity != null)
            activity.SetTag("sources", string.Join(",", options.SourceIds));
        if (activity != null)
            activity.SetTag("metrics", string.Join(",", options.Metrics.Select(s=>s.Metric)));
            
        // Both bounds are converted to UTC before querying. A value of Unspecified kind is treated
        // as local time by ToUniversalTime and shifted as well.
        var dataPoints = await _queryService.ExecuteMetricsQuery(options.SourceIds, options.Metrics.Select(x=> x.ToModel()),
            options.TimeStart.ToUniversalTime(), options.TimeEnd.ToUniversalTime());

        // The query result is enumerated once here, so series_count and the response body describe
        // the same array.
        var result = (from tseries in dataPoints.ToArray() select tseries.ToDto()).ToArray();

        if(activity != null)
            activity.SetTag("series_count", result.Length);

        return Ok(result);
    }

    /// <summary>
    /// Query an observation by its id.
    /// </summary>
    /// <param name="id">The id of the observation.</param>
    [HttpGet("observations/{id:guid}", Name = "GetObservationById")]
    public async Task<ActionResult<ObservationDto>> GetObservationById([FromRoute] Guid id)
    {
        var obs = await _queryService.GetObservationById(id);
        return Ok(obs.ToDto());
    }

    /// <summary>
    /// Query observations.
    /// </summary>
    [HttpPost("observations/queries", Name = "QueryObservations")]
    public async Task<ActionResult<ObservationsQueryResultDto[]>> QueryObservations([FromBody] ObservationsQueryOptionsDto[] queries)
    {
        var observations = await _queryService.QueryObservations(queries.Select(q => q.ToModel()));
        return Ok(observations.Select(result => result.ToDto()).ToArray());
    }

    /// <summary>
    /// Query Image TS from time series store get the first image found at the mtime
    /// </summary>
    /// <param name="sourceId">Id of the source</param>
    /// <param name="metricId">Id of the metric</param>
    /// <param name="timestamp">mtime lookup</param>
    [HttpGet("image", Name = "GetImageByTimestamp")]
    public async Task<ActionResult> GetImageByTimestamp(
        [FromQuery] string sourceId,
        [FromQuery] string metricId,
        [FromQuery] DateTime timestamp)
    {

        // Each branch below assigns this exactly once, and the method has a single return point.
        ActionResult result;

        // Get and check result
        var res = await _queryService.ExecuteMetricsQuery(
            [sourceId],
            [
                new MetricQueryOptions(metricId, MetricType.Image, "RAW", 1)
            ],
            timestamp,
            timestamp + TimeSpan.FromMilliseconds(1));

        // The result is materialized so that the emptiness check and the later reads of the first
        // series walk the same sequence.
        var ts = res.ToArray();

        string? fileUri;

        // An empty result, or a first series with no data points, gives 404 rather than an error.
        if (ts.Length == 0 || ts.First().DataPoints.Any() == false)
        {
            result = NotFound("Image not found at given timestamp.");
        }
        else
        {
            // Get Uri from TS
            fileUri = ((ImageTimeSeries)ts.First()).Data.First().Value.Uri; 
            // A null, empty or whitespace-only address also gives 404, because there is nothing to
            // fetch.
            if (fileUri == null || fileUri.Trim().Length == 0)
            {
                result = NotFound("Image at timestamp has not valid uri");
            }
            else
            {
                // Get image
               
                var handler = new HttpClientHandler();
                try
                {
                    // A relative or malformed address makes this throw, and the catch below turns
                    // that into 502.
                    Uri uri = new Uri(fileUri);

                    // Only these two schemes are fetched. Any other scheme gives 400, and the
                    // stored address is echoed back in the message.
                    switch (uri.Scheme)
                    {
                        case "http+psql":
                        case "http":
                            {
                                using (var httpClient = new HttpClient(handler))
                                {
                                    // HttpClient speaks http alone, so an http+psql address is
                                    // fetched as http from the same host, port and path.
                                    HttpResponseMessage response = await httpClient.GetAsync(new UriBuilder(uri) { Scheme = "http" }.Uri);
                                    string? contentType = response.Content.Headers.ContentType?.MediaType;

                                    // A failing upstream status is passed through unchanged. For
                                    // example, a 404 from the image host is returned to the caller
                                    // as 404.
                                    if (!response.IsSuccessStatusCode)
                                    {
                                        result = Error(response.StatusCode, "Unable to retrieve image. Image location responded with status " + (int)response.StatusCode);
                                    }
                                    else if (contentType == null || !contentType.Trim().StartsWith("image/"))
                                    {
                                        // A missing content type, or one that does not start with
                                        // "image/", gives 415 even when the upstream call
                                        // succeeded.
                                        result = Error(HttpStatusCode.UnsupportedMediaType, "Unable to retrieve image. URI Scheme ('" + (contentType ?? "Not supported") + "') not supported");
                                    }
                                    else
                                    {
                                        // The upstream body is streamed back with the upstream
                                        // media type, for example "image/png", and is not buffered
                                        // here.
                                        result = new FileStreamResult(await response.Content.ReadAsStreamAsync(), contentType);
                                    }
                                }
                                break;
                            }

                        default:
                            result = BadRequest($"Failed to get image from URI: {fileUri}");
                            break;
                    }

                }
                catch (Exception e)
                {
                    // Any exception raised while fetching, including network failures, is logged
                    // together with the address and reported as 502.
                    string message = "Unable to get image from the URI: '" + fileUri+ "'";
                    _logger?.LogError(e, message);
                    result = Error(HttpStatusCode.BadGateway, message);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds an error result carrying the message and the status code.
    /// </summary>
    /// <param name="code">HTTP status code of the result.</param>
    /// <param name="message">Error message.</param>
    private static ObjectResult Error(HttpStatusCode code, string message)
    {
        // The body carries the message, the numeric code and the enum name, for example 502 and
        // "BadGateway".
        return new ObjectResult(new StatusDetails<string, int, string>(message, (int)code, code.ToString()))
        {
            // The response status is set to the same code, so the status line and the body agree.
            StatusCode = (int)code
        };
    }
}
