using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Neutron.Models.Events;
using Neutron.Models.Observations;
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
        // Without ForceSync, items stay queued and this method returns without writing.
        if (options.ForceSync == true)
        {
            // The connection is taken before the lock, so a caller holds a pooled connection while
            // waiting; it is disposed when the method returns.
            await using var connection = await connectionPool.GetConnectionAsync(default);
            await writeLock.WaitAsync();
            try
            {
                // Flushes as many items as are queued at this moment, which may include items
                // queued earlier or by other callers; items added after the count is read wait for
                // a later write.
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
    private async Task WriteObservationsAsync(int observationCount, PooledDuckDbConnection conn, CancellationToken stoppingToken)
    {
        await using var transaction = await conn.BeginTransactionAsync();
        await using var command = conn.CreateCommand();
        command.CommandText = "INSERT INTO " + RawRecord.Prefix + " (kind, id, source_id, timestamp, data) VALUES ('observation', $1, $2, $3, $4);";
        for (var index = 0; index < observationCount && observationQueue.TryDequeue(out var observation); index++)
        {
            command.Parameters.Clear();
            command.Parameters.Add(new DuckDBParameter(observation.Id));
            command.Parameters.Add(new DuckDBParameter(observation.SourceInfo.Id));
            command.Parameters.Add(new DuckDBParameter(observation.Timestamp.ToUniversalTime()));
            command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(observation, JsonOptions)));
            await command.ExecuteNonQueryAsync(stoppingToken);
        }
        await transaction.CommitAsync(stoppingToken);
        Interlocked.Exchange(ref pendingCount, 1);
    }

    /// <summary>
    /// Writes up to eventCount queued events, whole as JSON, in one transaction, and asks for a
    /// checkpoint.
    /// </summary>
    private async Task WriteEventsAsync(int eventCount, PooledDuckDbConnection conn, CancellationToken stoppingToken)
    {
        await using var transaction = await conn.BeginTransactionAsync();
        await using var command = conn.CreateCommand();
        command.CommandText = "INSERT INTO " + RawRecord.Prefix + " (kind, id, source_id, timestamp, data) VALUES ('event', $1, $2, $3, $4);";
        for (var index = 0; index < eventCount && eventQueue.TryDequeue(out var inputValue); index++)
        {
            command.Parameters.Clear();
            command.Parameters.Add(new DuckDBParameter(inputValue.Id));
            command.Parameters.Add(new DuckDBParameter(inputValue.SourceInfo.Id));
            command.Parameters.Add(new DuckDBParameter(inputValue.Timestamp.ToUniversalTime()));
            command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(inputValue, JsonOptions)));
            await command.ExecuteNonQueryAsync(stoppingToken);
        }
        await transaction.CommitAsync(stoppingToken);
        Interlocked.Exchange(ref pendingCount, 1);
    }
}
