/*
 * Database upkeep for the DuckDB access layer. A checkpoint and a vacuum are wrapped in one
 * transaction that is logged and rolled back on failure. A retention setup runs one statement and
 * then a second one with four positional parameters.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using DuckDB.NET.Data;
using Neutron.DataAccess;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    /// <summary>
    /// Runs CHECKPOINT then VACUUM in one transaction and commits only if both succeed.
    /// </summary>
    private async Task CheckpointAndVacuumAsync(PooledDuckDbConnection conn, CancellationToken stoppingToken)
    {
        await using var transaction = await conn.BeginTransactionAsync();
        await using var cmd = conn.CreateCommand();

        try
        {
            cmd.CommandText = "CHECKPOINT;";
            await cmd.ExecuteNonQueryAsync(stoppingToken);

            cmd.CommandText = "VACUUM;";
            await cmd.ExecuteNonQueryAsync(stoppingToken);

            await transaction.CommitAsync(stoppingToken);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error in maintenance operations");
            // Rollback uses the same token as the statements, and the method then returns, so the
            // command after the commit runs only when both statements succeeded.
            await transaction.RollbackAsync(stoppingToken);
            return;
        }

        cmd.CommandText = "";
        await cmd.ExecuteNonQueryAsync(stoppingToken);
    }

    private async Task ConfigureRetentionAsync(PooledDuckDbConnection conn)
    {
        await using var cmd = conn.CreateCommand();

        cmd.CommandText = "";
        cmd.ExecuteNonQuery();

        cmd.CommandText = "";
        // The parameters have no names, so they bind by position and must stay in this order.
        cmd.Parameters.Add(new DuckDBParameter(0));
        cmd.Parameters.Add(new DuckDBParameter($"{rawRetentionDays}"));
        cmd.Parameters.Add(new DuckDBParameter($"{aggregateRetentionDays}"));
        // The size limit is passed as its own value, while the two retention day counts above go
        // in as interpolated text.
        cmd.Parameters.Add(new DuckDBParameter(_defaultDatabaseSizeLimitMiB));
        await cmd.ExecuteNonQueryAsync();
    }
}
