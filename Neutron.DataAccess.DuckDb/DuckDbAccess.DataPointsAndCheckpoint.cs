/*
 * Turns rows of a timestamp and a JSON value into data points, and requests checkpoints. Unless
 * sync is forced, a checkpoint request only sets a pending flag; otherwise it checkpoints at once
 * on a pooled connection under the write lock.
 */
using System.Data.Common;
using Microsoft.Extensions.Hosting;
using Neutron.Models.TimeSeries;
using System.Text.Json;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    static async Task<IEnumerable<DataPoint<TValue>>> ReadDataPointsAsync<TValue>(DbDataReader reader, TValue nullValue)
    {
        var points = new List<DataPoint<TValue>>();
        while (await reader.ReadAsync())
        {
            // SpecifyKind labels the stored time as UTC without shifting it.
            DateTime timestamp = DateTime.SpecifyKind(reader.GetDateTime(0), DateTimeKind.Utc);
            if (reader.IsDBNull(1))
            {
                // A database null becomes a point holding nullValue, or is dropped when nullValue
                // is null.
                if (nullValue is not null)
                    points.Add(new DataPoint<TValue>(timestamp, nullValue));
                continue;
            }
            TValue? value = JsonSerializer.Deserialize<TValue>(reader.GetString(1), JsonOptions);
            if (value is null)
                throw new InvalidOperationException(Resources.Strings.TXlCpBW7ik(4556));
            points.Add(new DataPoint<TValue>(timestamp, value));
        }
        return points;
    }

    private async Task RequestCheckpointAsync()
    {
        if (!options.ForceSync.GetValueOrDefault())
        {
            // Marks a checkpoint as pending for later handling instead of running it now.
            Interlocked.Exchange(ref pendingCount, 1);
            return;
        }
        await using PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync();
        // The checkpoint runs while holding writeLock, and finally releases it even if the
        // checkpoint throws.
        await writeLock.WaitAsync();
        try
        {
            await CheckpointAsync(conn, default);
        }
        finally
        {
            writeLock.Release();
        }
    }
}
