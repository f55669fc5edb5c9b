/*
 * Runs the background ingestion loop: one pooled connection is held for the loop's lifetime, and
 * on each timer tick the queued observations and events are written, then either a checkpoint or
 * the retention-and-checkpoint maintenance pass runs. The pendingCount field, cleared on every
 * tick, picks between those two branches. The connection is disposed in the finally block however
 * the loop ends.
 */
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.Models;

namespace Neutron.DataAccess.DuckDb
{

    /// <summary>
    /// DuckDB data access layer using a pooled connection and periodic maintenance.
    /// </summary>
    public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
    {
        /// <summary>
        /// Writes queued observations and events on every tick, checkpoints after new writes,
        /// and periodically flushes the queues.
        /// </summary>
        private async Task ProcessQueueAsync(CancellationToken stoppingToken)
        {
            // Declared before the try so the finally block can see it; if acquisition throws it
            // stays null and nothing is disposed.
            PooledDuckDbConnection? conn = null;

            try
            {
                // Acquire a connection from the pool
                conn = await connectionPool.GetConnectionAsync(stoppingToken);


                PeriodicTimer? timer = null;
                var interval = options.IngestionInterval ?? TimeSpan.FromMilliseconds(100);
                timer = new PeriodicTimer(interval);
                // Dividing two TimeSpans gives a double that is truncated, so the defaults give 5
                // minutes / 100 ms = 3000 ticks; Math.Max keeps it at least 1 when maintenance is
                // shorter than ingestion, avoiding a modulo by zero.
                int maintenanceEvery = Math.Max(1, (int)((options.MaintenanceInterval ?? TimeSpan.FromMinutes(5)) / interval));
                logger.LogTrace("DuckDb Access: Ingestion loop started");
                long tickCount = 0;

                // Cancellation surfaces here as an OperationCanceledException, which leaves the
                // loop through the finally block.
                while (await timer.WaitForNextTickAsync(stoppingToken))
                {
                    try
                    {
                        // Counts are read once per tick, so each write call receives a fixed batch
                        // size even while the queues keep growing.
                        var observationCount = observationQueue.Count;
                        var eventCount = eventQueue.Count;

                        if (observationCount > 0)
                            await WriteObservationsAsync(observationCount, conn, stoppingToken);

                        if (eventCount > 0)
                            await WriteEventsAsync(eventCount, conn, stoppingToken);

                        // Exchange reads and clears atomically, so increments made during the
                        // checkpoint count toward the next tick. Maintenance runs only on a tick
                        // with nothing pending.
                        if (Interlocked.Exchange(ref pendingCount, 0) != 0)
                        {
                            logger.LogInformation("DuckDb Access: Checkpoint started");
                            await CheckpointAsync(conn, stoppingToken);
                            logger.LogInformation("DuckDb Access: Checkpoint complete");
                        }
                        // Every N ticks, perform full maintenance
                        else if (tickCount % maintenanceEvery == 0)
                        {
                            logger.LogTrace("DuckDb Access: MAINT Tick");
                            await RunMaintenanceAsync(conn, stoppingToken);
                            logger.LogTrace("DuckDB Worker: Maintenance complete");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing tick is logged and the loop continues; tickCount still
                        // advances.
                        logger.LogError(ex, "Error in maintenance cycle");
                    }

                    tickCount++;
                }

                logger.LogTrace("DuckDb Access: Ingestion loop stopped");
            }
            finally
            {
                if (conn != null)
                    await conn.DisposeAsync();
            }
        }

        private static async Task CheckpointAsync(PooledDuckDbConnection conn, CancellationToken stoppingToken)
        {
            await using var command = conn.CreateCommand();
            command.CommandText = "CHECKPOINT;";
            await command.ExecuteNonQueryAsync(stoppingToken);
        }

        /// <summary>
        /// The maintenance pass: drops the raw records older than the retention period, then
        /// checkpoints.
        /// </summary>
        private async Task RunMaintenanceAsync(PooledDuckDbConnection conn, CancellationToken stoppingToken)
        {
            // Retention runs first so that the following checkpoint persists its deletions.
            await ApplyRetentionPolicy(conn, stoppingToken);
            await CheckpointAsync(conn, stoppingToken);
        }
    }
}
