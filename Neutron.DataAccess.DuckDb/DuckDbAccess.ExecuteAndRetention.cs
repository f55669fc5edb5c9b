using DuckDB.NET.Data;

using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Neutron.Models;

namespace Neutron.DataAccess.DuckDb;

/// <summary>
/// Hosts DuckDB Data Access features.
/// </summary>
public partial class DuckDbAccess :
    BackgroundService, IDataAccessLayer
{
    /// <inheritdoc/>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // An unset ForceSync counts as false, so the write queue is processed unless ForceSync is
        // explicitly true.
        if (!options.ForceSync.GetValueOrDefault())
        {
            await ProcessQueueAsync(stoppingToken);
        }
    }

    /// <summary>
    /// Removes raw records older than the configured retention period.
    /// </summary>
    /// <param name="conn">Connection to run the retention policy on.</param>
    /// <param name="stoppingToken">Cancellation token.</param>
    private async Task ApplyRetentionPolicy(PooledDuckDbConnection conn, CancellationToken stoppingToken)
    {
        var retentionPeriod = await GetRetentionPeriod();
        // A missing retention period, or a RawDropAfterDays of zero or less, skips deletion
        // entirely, so raw records are kept indefinitely.
        if ((retentionPeriod?.RawDropAfterDays ?? 0d) > 0d)
        {
            await using var transaction = await conn.BeginTransactionAsync();
            await using var cmd = conn.CreateCommand();
            try
            {
                cmd.Parameters.Add(new DuckDBParameter(retentionPeriod!.RawDropAfterDays));
                cmd.CommandText = "SET VARIABLE drop_after_days = ?";
                await cmd.ExecuteNonQueryAsync(stoppingToken);

                // The table name is built from RawRecord.TableName inside double quotes because
                // identifiers cannot be bound as parameters.
                cmd.CommandText = "DELETE FROM \"" + RawRecord.TableName +
                    $"\" WHERE ingested_at < now() - (getvariable('drop_after_days') || ' DAYS')::INTERVAL";
                await cmd.ExecuteNonQueryAsync(stoppingToken);

                await transaction.CommitAsync(stoppingToken);
            }
            catch (Exception ex)
            {
                // Failures are logged and rolled back rather than rethrown, so a failed retention
                // run leaves every raw record in place.
                logger.LogError(ex, "Failure while trying to execute data retention policy");
                await transaction.RollbackAsync(stoppingToken);
            }
        }
    }

    /// <summary>
    /// Executes a check query on the given connection.
    /// </summary>
    /// <param name="conn">Connection to run the check on.</param>
    /// <returns>Boolean result of the check.</returns>
    private static async Task<bool> CheckConnection(PooledDuckDbConnection conn)
    {
        await using var cmd = conn.CreateCommand();
        cmd.CommandText = "<check query>";
        var value = await cmd.ExecuteScalarAsync();
        // A null or non-boolean scalar is reported as false.
        return (value as bool?).GetValueOrDefault();
    }
}
