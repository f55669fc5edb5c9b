/*
 * Queues observations and events in memory and stores them as rows of one raw table, each keyed by
 * kind, id, source id and timestamp with the whole record as JSON. Both Record overloads enqueue
 * first; only when ForceSync is set do they drain the queue on a pooled connection under
 * writeLock, through one generic writer that inserts in a single transaction and then sets
 * pendingCount.
 */
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using System.Collections.Concurrent;
using System.Text.Json;

namespace Neutron.DataAccess.DuckDb;

/// <summary>
/// Is the background service for using duckdb to handle timeseries data.
/// </summary>
public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    /// <inheritdoc/>
    public async Task Record(IEnumerable<Observation> observations, bool isHistorical = false)
    {
        foreach (var observation in observations)
        {
            observationQueue.Enqueue(observation);
        }
        // Without ForceSync the records only stay queued here and this method returns without
        // touching the database.
        if (options.ForceSync == true)
        {
            await using var connection = await connectionPool.GetConnectionAsync(default);
            // writeLock keeps forced writes one at a time, so two callers never drain the same
            // queue in parallel.
            await writeLock.WaitAsync();
            try
            {
                // The count is read once here, so records enqueued by others after this point stay
                // queued; records queued earlier by other callers are written too.
                await WriteObservationsAsync(observationQueue.Count, connection, default);
            }
            finally
            {
                writeLock.Release();
            }
        }
    }

    /// <inheritdoc/>
    public async Task Record(IEnumerable<EventInputValue> events)
    {
        foreach (var value in events)
        {
            eventQueue.Enqueue(value);
        }
        if (options.ForceSync == true)
        {
            await using var connection = await connectionPool.GetConnectionAsync(default);
            await writeLock.WaitAsync();
            try
            {
                // Same pattern as the observation overload, on the event queue.
                await WriteEventsAsync(eventQueue.Count, connection, default);
            }
            finally
            {
                writeLock.Release();
            }
        }
    }

    /// <summary>
    /// Writes up to observationCount queued observations, whole as JSON, in one transaction, and
    /// asks for a checkpoint.
    /// </summary>
    private Task WriteObservationsAsync(int observationCount, PooledDuckDbConnection conn, CancellationToken stoppingToken) =>
        WriteRecordsAsync("observation", observationQueue, observationCount, o => (o.Id, o.SourceInfo.Id, o.Timestamp), conn, stoppingToken);

    /// <summary>
    /// Writes up to eventCount queued events, whole as JSON, in one transaction, and asks for a
    /// checkpoint.
    /// </summary>
    private Task WriteEventsAsync(int eventCount, PooledDuckDbConnection conn, CancellationToken stoppingToken) =>
        WriteRecordsAsync("event", eventQueue, eventCount, e => (e.Id, e.SourceInfo.Id, e.Timestamp), conn, stoppingToken);

    private async Task WriteRecordsAsync<T>(string kind, ConcurrentQueue<T> queue, int count,
        Func<T, (Guid Id, string SourceId, DateTime Timestamp)> key, PooledDuckDbConnection conn, CancellationToken stoppingToken)
    {
        await using var transaction = await conn.BeginTransactionAsync();
        await using var command = conn.CreateCommand();
        command.CommandText = "INSERT INTO " + RawRecord.TableName + " (kind, id, source_id, timestamp, data) VALUES ($1, $2, $3, $4, $5);";
        // The loop stops at count or when the queue runs dry, so a count of 3 with 2 records
        // inserts 2; a count of 0 still commits an empty transaction.
        for (var index = 0; index < count && queue.TryDequeue(out var record); index++)
        {
            var (id, sourceId, timestamp) = key(record);
            // The command is reused per row, so old parameters must go, or $1 to $5 would bind to
            // the first row's values.
            command.Parameters.Clear();
            command.Parameters.Add(new DuckDBParameter(kind));
            command.Parameters.Add(new DuckDBParameter(id));
            command.Parameters.Add(new DuckDBParameter(sourceId));
            // A timestamp without a kind is already UTC; a local one is converted.
            command.Parameters.Add(new DuckDBParameter(timestamp.Kind == DateTimeKind.Unspecified ? timestamp : timestamp.ToUniversalTime()));
            command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(record, JsonOptions)));
            await command.ExecuteNonQueryAsync(stoppingToken);
        }
        // If an insert throws, the commit and the pendingCount step below are skipped.
        await transaction.CommitAsync(stoppingToken);
        // Setting 1 rather than adding means several writes before it is read leave the same
        // value.
        Interlocked.Exchange(ref pendingCount, 1);
    }
}
