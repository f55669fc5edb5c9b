/*
 * Drains two in-memory queues into DuckDB through appenders. Events go in row by row with their
 * message text, while observations are stored as serialized JSON and then followed by two commands
 * inside a transaction. Each method is given a count and dequeues at most that many items,
 * skipping slots when the queue is empty. Timestamps of Local kind are converted to UTC before
 * writing. Exceptions from the append loops and commands are caught and logged.
 */
using System.Text.Json;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    private async Task AppendEventsAsync(PooledDuckDbConnection conn, int eventCount)
    {
        try
        {
            using var appender = conn.CreateAppender(Resources.Strings.TXlCpBW7ik(5540));

            for (var index = 0; index < eventCount; index++)
            {
                // An empty queue just skips the slot, so fewer than eventCount rows may be
                // written.
                if (!eventQueue.TryDequeue(out var inputValue))
                {
                    continue;
                }

                var row = appender.CreateRow();
                row.AppendValue(inputValue.SourceInfo.Id);
                // A Local time is shifted to UTC, while Utc and Unspecified values are written
                // unchanged.
                row.AppendValue((DateTime?)(inputValue.Timestamp.Kind == DateTimeKind.Local
                    ? inputValue.Timestamp.ToUniversalTime()
                    : inputValue.Timestamp));
                row.AppendValue((Guid?)inputValue.Id);
                row.AppendValue(inputValue.Type);
                row.AppendValue(inputValue.Content.Message);
                row.EndRow();
            }

            logger.LogTrace(Resources.Strings.TXlCpBW7ik(5554), eventCount);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, Resources.Strings.TXlCpBW7ik(5618));
        }

        // Awaiting a completed task is the only await in this method.
        await Task.CompletedTask;
    }

    private async Task PersistObservationsAsync(PooledDuckDbConnection conn, int observationCount,
        CancellationToken stoppingToken)
    {
        // The transaction is opened before appending so that the later commands and the commit
        // share it.
        await using var transaction = await conn.BeginTransactionAsync();
        await using var command = conn.CreateCommand();

        try
        {
            using var appender = conn.CreateAppender(Resources.Strings.TXlCpBW7ik(5700));

            for (var index = 0; index < observationCount; index++)
            {
                if (!observationQueue.TryDequeue(out var observation))
                {
                    continue;
                }

                var row = appender.CreateRow();
                row.AppendValue(observation.SourceInfo.Id);
                row.AppendValue((DateTime?)(observation.Timestamp.Kind == DateTimeKind.Local
                    ? observation.Timestamp.ToUniversalTime()
                    : observation.Timestamp));
                row.AppendValue((Guid?)observation.Id);
                // The whole observation object, serialized with the shared JsonOptions, fills a
                // single column.
                row.AppendValue(JsonSerializer.Serialize(observation, JsonOptions));
                row.EndRow();
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception, Resources.Strings.TXlCpBW7ik(5746));
            // Returning here skips the two follow-up commands after a failed append.
            await transaction.RollbackAsync(stoppingToken);
            return;
        }

        try
        {
            command.CommandText = Resources.Strings.TXlCpBW7ik(5840);
            // This affected-row count is the value logged once the commit succeeds.
            var count = await command.ExecuteNonQueryAsync(stoppingToken);
            command.CommandText = Resources.Strings.TXlCpBW7ik(6164);
            await command.ExecuteNonQueryAsync(stoppingToken);
            await transaction.CommitAsync(stoppingToken);
            logger.LogTrace(Resources.Strings.TXlCpBW7ik(6230), count);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, Resources.Strings.TXlCpBW7ik(6312));
            await transaction.RollbackAsync(stoppingToken);
            // The same second command also runs after a rollback, so it executes on both the
            // success and failure paths.
            command.CommandText = Resources.Strings.TXlCpBW7ik(6164);
            await command.ExecuteNonQueryAsync(stoppingToken);
        }
    }
}
