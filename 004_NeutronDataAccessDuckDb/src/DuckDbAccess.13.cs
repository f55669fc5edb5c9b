using Microsoft.Extensions.Hosting;
using Neutron.Models.Events;
using Neutron.Models.Observations;

namespace Neutron.DataAccess.DuckDb;

/// <summary>
/// Is the background service for using duckdb to handle timeseries data.
/// </summary>
public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    /// <inheritdoc/>
    public async Task InputObservations(IEnumerable<Observation> observations)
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
    public async Task InputEvents(IEnumerable<EventInputValue> events)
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
}
