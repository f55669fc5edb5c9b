/*
 * Reads the global retention settings from DuckDB and routes batches of metric queries to the
 * right retrieval method. If the connection check fails or the table has no row, retention falls
 * back to the configured defaults. Query times are converted to UTC first, and results come back
 * in the same order as the queries.
 */
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using Data.Extensions;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.Models;
using Neutron.Models.Observations;
using Neutron.Models.Statistics;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    public async Task<RetentionPeriod> GetGlobalRetentionPeriodAsync()
    {
        await using var readerConnection = await connectionPool.GetConnectionAsync();
        // A failed check returns the configured defaults, using the aggregate days for both of the
        // last two fields.
        if (!await CheckConnection(readerConnection))
            return new RetentionPeriod(rawRetentionDays, aggregateRetentionDays, aggregateRetentionDays);

        await using var command = readerConnection.CreateCommand();
        command.CommandText = @"SELECT default_ms_retention, default_hr_retention FROM neutron_global_retention LIMIT 1";
        await using var reader = await command.ExecuteReaderAsync();
        if (!reader.HasRows)
            return new RetentionPeriod(rawRetentionDays, aggregateRetentionDays, aggregateRetentionDays);

        await reader.ReadAsync();
        // A NULL column falls back to the configured default for that column.
        var msRetention = reader.GetFieldOrDefault<double?>(0) ?? rawRetentionDays;
        var hrRetention = reader.GetFieldOrDefault<double?>(1) ?? aggregateRetentionDays;

        return new RetentionPeriod(msRetention, hrRetention, hrRetention);
    }

    public async Task<IEnumerable<ITimeSeries>> UnifiedMetricRetrievalAsync(DateTime timeStart, DateTime timeEnd,
        IEnumerable<QueryMetricOptions> queries)
    {
        var results = new List<ITimeSeries>();

        // Only Local times are converted; Unspecified times pass through unchanged.
        if (timeStart.Kind == DateTimeKind.Local)
            timeStart = timeStart.ToUniversalTime();

        if (timeEnd.Kind == DateTimeKind.Local)
            timeEnd = timeEnd.ToUniversalTime();

        foreach (var qry in queries)
        {
            // Events use the event path only at "ms". Any other resolution, events included, goes
            // to RetrieveTimeSeries.
            if (qry.MetricType == MetricType.Event && qry.Resolution == "ms")
                results.Add(await QueryEventSeriesAsync(qry, timeStart, timeEnd));
            else if (qry.Resolution == "ms")
                results.Add(await GetMetricAsync(qry, timeStart, timeEnd));
            else
                results.Add(await RetrieveTimeSeries(qry, timeStart, timeEnd));
        }

        // Each query is awaited in turn, so results keep the input order.
        return results;
    }
}
