/*
 * Reads stored observations out of DuckDB and returns one result per query, in the order the
 * queries were given. Both public entry points hand their SQL text to the private
 * QueryObservations. That method binds each query's source id, time window and fetch limit, and
 * turns each row's JSON into an Observation. FilterMetrics then trims each Observation to the
 * requested metric ids. A single pooled connection serves the whole batch, while each query gets
 * its own prepared command and reader, disposed at the end of its loop pass.
 */
#pragma warning disable CA1822 // Mark members as static
namespace Neutron.DataAccess.DuckDb;

using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using System.Buffers;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.Json;

/// <summary>
/// An implementation of <see cref="IDataAccessLayer"/> that writes observations to a DuckDB database.
/// </summary>
public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    #region IDataAccessLayer Implementation

    /// <summary>
    /// Reads the stored observations for each of the given queries.
    /// </summary>
    public Task<IEnumerable<ObservationsQueryResult>> QueryObservationsAsync(IEnumerable<ObservationsQueryOptions> queries) =>
        QueryObservations(queries, Resources.Strings.Get(16662));

    /// <summary>
    /// Reads, for each query, the source's observations in its window, oldest first, limited by
    /// FetchLimit and filtered to its metric ids as <see cref="FilterMetrics"/> does.
    /// </summary>
    public Task<IEnumerable<ObservationsQueryResult>> QueryObservations(IEnumerable<ObservationsQueryOptions> queries) =>
        QueryObservations(queries, """
                                   SELECT data FROM observations
                                   WHERE source_id = $1 AND timestamp >= $2 AND timestamp <= $3
                                   ORDER BY timestamp
                                   LIMIT $4
                                   """);

    /// <summary>
    /// Runs the given SQL for each query, with its source, window and fetch limit as parameters.
    /// </summary>
    private async Task<IEnumerable<ObservationsQueryResult>> QueryObservations(IEnumerable<ObservationsQueryOptions> queries, string sql)
    {
        // The connection is taken once and used by every query in turn, then returned when the
        // method exits.
        await using var connection = await connectionPool.GetConnectionAsync();
        var results = new List<ObservationsQueryResult>();

        foreach (var options in queries)
        {
            // A FetchLimit of 0 is bound as NULL rather than as LIMIT 0, which would return no
            // rows.
            int? fetchLimit = options.FetchLimit == 0 ? null : options.FetchLimit;

            await using var command = connection.CreateCommand();
            command.CommandText = sql;
            // Parameters are positional, so the order of these Add calls must match $1 to $4 in
            // the SQL.
            command.Parameters.Add(new DuckDBParameter(options.SourceId));
            // Local times are converted to UTC, while Utc and Unspecified values are passed
            // unchanged, so both window bounds are compared inclusively against stored timestamps.
            command.Parameters.Add(new DuckDBParameter(
                options.TimeStart.Kind == DateTimeKind.Local ? options.TimeStart.ToUniversalTime() : options.TimeStart));
            command.Parameters.Add(new DuckDBParameter(
                options.TimeEnd.Kind == DateTimeKind.Local ? options.TimeEnd.ToUniversalTime() : options.TimeEnd));
            // The Int32 type is given explicitly so the parameter is typed even when the value is
            // null.
            command.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
            await command.PrepareAsync();

            await using var reader = await command.ExecuteReaderAsync();
            var observations = new List<Observation>();

            while (await reader.ReadAsync())
            {
                // Column 0 holds the observation as JSON, and a row that deserializes to null
                // throws, discarding the results of earlier queries.
                var observation = JsonSerializer.Deserialize<Observation>(reader.GetString(0), JsonOptions)
                    ?? throw new InvalidOperationException(Resources.Strings.Get(7492));

                observation = FilterMetrics(observation, options.MetricIds);

                observations.Add(observation);
            }

            // A query that matched no rows still yields a result, with an empty Series.
            results.Add(new ObservationsQueryResult { Options = options, Series = observations });
        }

        return results;
    }

    /// <summary>
    /// Keeps only the values of the given metric ids.
    /// </summary>
    private static Observation FilterMetrics(Observation observation, string[] metricIds)
    {
        // An empty array means no filtering, and the observation is returned as read.
        if (metricIds.Length != 0)
        {
            // Each category is filtered on its own, and a category that was null stays null.
            var measurements = observation.Measurements?
                .Where(m => metricIds.Contains(m.Key))
                .ToDictionary(m => m.Key, m => m.Value);
            var classifications = observation.Classifications?
                .Where(c => metricIds.Contains(c.Key))
                .ToDictionary(c => c.Key, c => c.Value);
            var identifications = observation.Identifications?
                .Where(i => metricIds.Contains(i.Key))
                .ToDictionary(i => i.Key, i => i.Value);
            var images = observation.Images?
                .Where(i => metricIds.Contains(i.Key))
                .ToDictionary(i => i.Key, i => i.Value);

            // Categories left empty become null. For example, ids ["a"] with measurements {a, b}
            // and classifications {c} give measurements {a} and classifications null.
            observation = new Observation(
                observation.Id,
                observation.Timestamp,
                observation.SourceInfo,
                observation.ParentId,
                observation.JobId,
                observation.Errors,
                measurements?.Count > 0 ? measurements : null,
                classifications?.Count > 0 ? classifications : null,
                identifications?.Count > 0 ? identifications : null,
                images?.Count > 0 ? images : null);
        }

        return observation;
    }

    #endregion
}
