/*
 * Sends two runtime settings to the database through a pooled connection: a memory limit in MiB,
 * and the raw and aggregate retention periods. Each method rents a connection, builds a
 * parameterized command whose text comes from the string resource table, and runs it once. The
 * finally block disposes the command and then returns the connection, so both are released even
 * when the query throws.
 */
using System.Runtime.CompilerServices;
using ZLinq;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Data.Common;
using Neutron.DataAccess.DuckDb;
using DuckDB.NET.Data;
using System.Data;
using System.Collections.Concurrent;
using Neutron.DataAccess;
using System.Text.Json;
using System.Runtime.ExceptionServices;
using Neutron.Models;
using System.Text.Json.Serialization;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    private async Task SetMemoryLimitAsync(long? limitMiB)
    {
        PooledDuckDbConnection? connection = null;
        DuckDBCommand? cmd = null;
        try
        {
            connection = await this.connectionPool.GetConnectionAsync();
            cmd = connection.CreateCommand();
            cmd.CommandText = Resources.Strings.TXlCpBW7ik(17662);
            // A null limit is sent as 0 rather than as a database null.
            cmd.Parameters.Add(new DuckDBParameter(DbType.Int64, limitMiB ?? 0L));
            cmd.Parameters.Add(new DuckDBParameter(0));
            await cmd.ExecuteNonQueryAsync();
        }
        finally
        {
            // Either variable may still be null if GetConnectionAsync or CreateCommand threw. The
            // command is disposed before the connection it was created from.
            if (cmd != null)
                await cmd.DisposeAsync();
            if (connection != null)
                await connection.DisposeAsync();
        }
    }

    private async Task ApplyRetentionPolicyAsync(RetentionPeriod? retentionPeriod)
    {
        PooledDuckDbConnection? connection = null;
        DuckDBCommand? cmd = null;
        try
        {
            connection = await this.connectionPool.GetConnectionAsync();
            cmd = connection.CreateCommand();
            cmd.CommandText = Resources.Strings.TXlCpBW7ik(17792);
            // Each day count is turned into text with the same resource suffix appended, e.g. 30
            // becomes "30" plus that suffix. A null period falls back to rawRetentionDays.
            cmd.Parameters.Add(new DuckDBParameter($"{retentionPeriod?.RawDropAfterDays ?? this.rawRetentionDays}{Resources.Strings.TXlCpBW7ik(5526)}"));
            // A null period selects the aggregateRetentionDays field for the aggregate retention.
            cmd.Parameters.Add(new DuckDBParameter($"{(retentionPeriod != null ? retentionPeriod.MinuteAggDropAfterDays : this.aggregateRetentionDays)}{Resources.Strings.TXlCpBW7ik(5526)}"));
            cmd.Parameters.Add(new DuckDBParameter(0));
            await cmd.ExecuteNonQueryAsync();
        }
        finally
        {
            if (cmd != null)
                await cmd.DisposeAsync();
            if (connection != null)
                await connection.DisposeAsync();
        }
    }
}
