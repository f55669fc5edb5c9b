/*
 * Reads stored rows for one source and metric inside a time window from DuckDB and wraps them in a
 * typed time-series object. GetMetricAsync picks the value table by comparing the query's
 * ValueType with a series class name. In Continuous mode it swaps the plain newest-first select
 * for a query that splits the window into fixed-width bins derived from the query's Resolution.
 * QueryEventSeriesAsync runs the plain select against the event table. Both methods lease a pooled
 * connection, add parameters, prepare and execute the command, and hand the open reader to
 * ReadDataPointsAsync before anything is disposed.
 */
using System.Data;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    /// <summary>
    /// Runs only the plain newest-first select against event_values; there is no Continuous branch
    /// here. Its parameter order (source, start, end, metric, limit) differs from GetMetricAsync
    /// because this SQL filters MetricId last.
    /// </summary>
    private async Task<ITimeSeries> QueryEventSeriesAsync(QueryMetricOptions qry, DateTime timeStart, DateTime timeEnd)
    {
        // A FetchLimit of 0 is sent as a null limit rather than as LIMIT 0, which would return no
        // rows. Any other value, for example 100, is passed through unchanged.
        var fetchLimit = qry.FetchLimit == 0 ? (int?)null : qry.FetchLimit;

        // The await using declarations dispose in reverse order at method exit: reader first, then
        // command, then connection. The connection therefore stays open until the series has been
        // built.
        await using PooledDuckDbConnection duckDbConnection = await connectionPool.GetConnectionAsync();
        // Parameters are positional, so the order of the Add calls below must follow the order of
        // the ? markers in the SQL.
        await using DuckDBCommand duckDbCommand = duckDbConnection.CreateCommand();

        // The window is half-open: a row stamped exactly at timeEnd is excluded, while one at
        // timeStart is kept. DESC ordering combined with LIMIT keeps the newest rows. For example,
        // a limit of 100 yields the 100 latest points in the window, newest first.
        const string sql =
            """
            SELECT Timestamp, Value
            FROM event_values
            WHERE SourceId = ?
            AND Timestamp >= ?
            AND Timestamp < ?
            AND MetricId = ?
            ORDER BY Timestamp DESC
            LIMIT ?
            """;
        duckDbCommand.CommandText = sql;
        duckDbCommand.Parameters.Add(new DuckDBParameter(qry.SourceId));
        duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
        duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));
        duckDbCommand.Parameters.Add(new DuckDBParameter(qry.MetricId));
        // The Int32 type is given explicitly because a null value carries no type of its own for
        // the driver to infer.
        duckDbCommand.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
        // Prepared only after every parameter is in place, so each ? has a bound value when the
        // statement runs.
        await duckDbCommand.PrepareAsync();

        await using var duckDbDataReader = await duckDbCommand.ExecuteReaderAsync();

        // ReadDataPointsAsync is awaited inside the initializer while the reader is still open.
        // The reader is only disposed when the method returns.
        var timeSeries = new EventTimeSeries
        {
            SourceId = qry.SourceId,
            MetricId = qry.MetricId,
            Resolution = qry.Resolution,
            Data = await ReadDataPointsAsync<EventValue>(duckDbDataReader, null),
        };

        return timeSeries;
    }

    /// <summary>
    /// Dispatches on qry.ValueType, which must equal a series class name exactly, since == on
    /// strings is case-sensitive; "MeasurementTimeSeries" matches but "measurementtimeseries" does
    /// not. Each of the four recognised types queries its own table and returns the matching series
    /// type. Any other value falls through to an empty result.
    /// </summary>
    public async Task<ITimeSeries> GetMetricAsync(QueryMetricOptions qry, DateTime timeStart, DateTime timeEnd)
    {
        // Same zero-to-null limit rule as QueryEventSeriesAsync: 0 means no LIMIT value, not zero
        // rows.
        var fetchLimit = qry.FetchLimit == 0 ? (int?)null : qry.FetchLimit;

        await using PooledDuckDbConnection duckDbConnection = await connectionPool.GetConnectionAsync();
        await using DuckDBCommand duckDbCommand = duckDbConnection.CreateCommand();
        // These two parameters are added before the branch, so in the raw queries below they take
        // the first two ? placeholders, ahead of the window and the limit.
        duckDbCommand.Parameters.Add(new DuckDBParameter(qry.SourceId));
        duckDbCommand.Parameters.Add(new DuckDBParameter(qry.MetricId));
        // Each branch adds the window bounds next, so in the raw queries they follow SourceId and
        // MetricId, and the limit is always added last.
        if (qry.ValueType == nameof(MeasurementTimeSeries))
        {
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));

            // Continuous mode returns binned rows covering the whole window. Any other mode
            // returns only the stored points.
            if (qry.Mode == TimeSeriesMode.Continuous)
            {
                // Bins come from generate_series stepping by the Resolution interval, and each bin
                // covers [bin_start, bin_start + interval). The LEFT JOIN keeps bins with no rows,
                // and their AVG is null. For example, a bin holding values 2 and 4 yields 3, while
                // an empty bin yields a null Value. The UNION ALL adds rows derived from the
                // binned rows whose Value is not null, and the combined set is sorted newest first
                // before LIMIT is applied.
                duckDbCommand.CommandText = """
                                            ;WITH bins AS (
                                                SELECT 
                                                    range AS bin_start,
                                                    range + INTERVAL (?) AS bin_end 
                                                FROM generate_series(?, ?, INTERVAL (?))
                                            ),
                                            filtered AS (
                                                SELECT Timestamp, Value
                                                FROM measurement_values
                                                WHERE SourceId = ?
                                                AND MetricId = ?
                                                AND Timestamp >= ?
                                                AND Timestamp < ?
                                            ),
                                            binned AS (
                                                SELECT bins.bin_start AS Timestamp, AVG(filtered.Value) AS Value
                                                FROM bins
                                                LEFT JOIN filtered ON filtered.Timestamp >= bins.bin_start AND filtered.Timestamp < bins.bin_end
                                                GROUP BY bin_start
                                                ORDER BY Timestamp
                                            )
                                            SELECT Timestamp, Value
                                            FROM binned
                                            UNION ALL 
                                            SELECT
                                                generate_series(last(Timestamp), ? + date_trunc('day', INTERVAL ?), ?) Timestamp, 
                                                INTERVAL '0' Value
                                            FROM binned
                                            WHERE Value IS NOT NULL
                                            ORDER BY Timestamp DESC
                                            LIMIT ?
                                            """;
                // These values come after the window bounds, so the Resolution and window values
                // are appended in this order: interval, start, end, interval.
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
            }
            else
            {
                // Plain select with the same half-open window and newest-first limit as the event
                // query, but with MetricId filtered before the time bounds.
                duckDbCommand.CommandText =
                    """
                    SELECT Timestamp, Value
                    FROM measurement_values
                    WHERE SourceId = ?
                    AND MetricId = ?
                    AND Timestamp >= ?
                    AND Timestamp < ?
                    ORDER BY Timestamp DESC
                    LIMIT ?
                    """;
            }

            // Added after the branch, so the limit is the final parameter in both the raw and the
            // Continuous command.
            duckDbCommand.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
            await duckDbCommand.PrepareAsync();
            // Execution happens only after CommandText and all parameters have been set on the one
            // shared command.
            await using var duckDbDataReader = await duckDbCommand.ExecuteReaderAsync();

            // The measurement data is read while the reader is open. SourceId and MetricId are
            // copied from the query, not from the rows.
            var timeSeries = new MeasurementTimeSeries
            {
                Resolution = qry.Resolution,
                Data = await ReadDataPointsAsync<MeasurementValue>(duckDbDataReader, null),
                SourceId = qry.SourceId,
                MetricId = qry.MetricId,
            };

            return timeSeries;
        }

        // Same structure as the measurement branch, but reading classification_values.
        if (qry.ValueType == nameof(ClassificationTimeSeries))
        {
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));

            if (qry.Mode == TimeSeriesMode.Continuous)
            {
                // Unlike the measurement query, binned has no GROUP BY or AVG. A bin with several
                // matching rows produces one row per value, and a bin with none produces a single
                // row with a null Value.
                duckDbCommand.CommandText = """
                                            WITH bins AS (
                                                SELECT 
                                                    range AS bin_start,
                                                    range + INTERVAL (?) AS bin_end 
                                                FROM generate_series(?, ?, INTERVAL (?))
                                            ),
                                            filtered AS (
                                                SELECT Timestamp, Value
                                                FROM classification_values
                                                WHERE SourceId = ?
                                                AND MetricId = ?
                                                AND Timestamp >= ?
                                                AND Timestamp < ?
                                            ),
                                            binned AS (
                                                SELECT bins.bin_start AS Timestamp, Value AS Value
                                                FROM bins 
                                                LEFT JOIN filtered ON filtered.Timestamp >= bins.bin_start AND filtered.Timestamp < bins.bin_end
                                                ORDER BY Timestamp
                                            )
                                            SELECT Timestamp, Value
                                            FROM binned
                                            UNION ALL  
                                            SELECT
                                                generate_series(last(Timestamp), ? + date_trunc('day', INTERVAL ?), ?) Timestamp, 
                                                INTERVAL '0' Value
                                            FROM binned
                                            WHERE Value IS NOT NULL
                                            ORDER BY Timestamp DESC
                                            LIMIT ?
                                            """;
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
            }
            else
            {
                // Plain newest-first select over classification_values within the half-open
                // window.
                duckDbCommand.CommandText =
                    """
                    SELECT Timestamp, Value
                    FROM classification_values
                    WHERE SourceId = ?
                    AND MetricId = ?
                    AND Timestamp >= ?
                    AND Timestamp < ?
                    ORDER BY Timestamp DESC
                    LIMIT ?
                    """;
            }

            // The limit goes last here too; a null limit comes from a FetchLimit of 0.
            duckDbCommand.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
            await duckDbCommand.PrepareAsync();
            await using var duckDbDataReader = await duckDbCommand.ExecuteReaderAsync();

            // The classification rows are read before the reader is disposed at method exit.
            var timeSeries = new ClassificationTimeSeries
            {
                Resolution = qry.Resolution,
                Data = await ReadDataPointsAsync<ClassificationValue>(duckDbDataReader, null),
                SourceId = qry.SourceId,
                MetricId = qry.MetricId
            };

            return timeSeries;
        }

        // Same structure again, reading identification_values.
        if (qry.ValueType == nameof(IdentificationTimeSeries))
        {
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));

            if (qry.Mode == TimeSeriesMode.Continuous)
            {
                // Ungrouped binning as in the classification query: several values in one bin give
                // several rows, and an empty bin gives one row with a null Value.
                duckDbCommand.CommandText = """
                                            WITH bins AS (
                                                SELECT 
                                                    range AS bin_start,
                                                    range + INTERVAL (?) AS bin_end 
                                                FROM generate_series(?, ?, INTERVAL (?))
                                            ),
                                            filtered AS (
                                                SELECT Timestamp, Value
                                                FROM identification_values
                                                WHERE SourceId = ?
                                                AND MetricId = ?
                                                AND Timestamp >= ?
                                                AND Timestamp < ?
                                            ),
                                            binned AS (
                                                SELECT bins.bin_start AS Timestamp, Value AS Value
                                                FROM bins 
                                                LEFT JOIN filtered ON filtered.Timestamp >= bins.bin_start AND filtered.Timestamp < bins.bin_end
                                                ORDER BY Timestamp
                                            )
                                            SELECT Timestamp, Value
                                            FROM binned
                                            UNION ALL  
                                            SELECT
                                                generate_series(last(Timestamp), ? + date_trunc('day', INTERVAL ?), ?) Timestamp, 
                                                INTERVAL '0' Value
                                            FROM binned
                                            WHERE Value IS NOT NULL
                                            ORDER BY Timestamp DESC
                                            LIMIT ?
                                            """;
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
            }
            else
            {
                // Plain newest-first select over identification_values within the half-open
                // window.
                duckDbCommand.CommandText =
                    """
                    SELECT Timestamp, Value
                    FROM identification_values
                    WHERE SourceId = ?
                    AND MetricId = ?
                    AND Timestamp >= ?
                    AND Timestamp < ?
                    ORDER BY Timestamp DESC
                    LIMIT ?
                    """;
            }

            duckDbCommand.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
            await duckDbCommand.PrepareAsync();
            await using var duckDbDataReader = await duckDbCommand.ExecuteReaderAsync();

            // The identification rows are read while the reader is still open.
            var timeSeries = new IdentificationTimeSeries
            {
                Resolution = qry.Resolution,
                Data = await ReadDataPointsAsync<IdentificationValue>(duckDbDataReader, null),
                SourceId = qry.SourceId,
                MetricId = qry.MetricId
            };

            return timeSeries;
        }

        // Same structure again, reading image_values.
        if (qry.ValueType == nameof(ImageTimeSeries))
        {
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
            duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));

            if (qry.Mode == TimeSeriesMode.Continuous)
            {
                // Ungrouped binning as in the classification query, applied to image_values.
                duckDbCommand.CommandText = """
                                            WITH bins AS (
                                                SELECT 
                                                    range AS bin_start,
                                                    range + INTERVAL (?) AS bin_end 
                                                FROM generate_series(?, ?, INTERVAL (?))
                                            ),
                                            filtered AS (
                                                SELECT Timestamp, Value
                                                FROM image_values
                                                WHERE SourceId = ?
                                                AND MetricId = ?
                                                AND Timestamp >= ?
                                                AND Timestamp < ?
                                            ),
                                            binned AS (
                                                SELECT bins.bin_start AS Timestamp, Value AS Value
                                                FROM bins 
                                                LEFT JOIN filtered ON filtered.Timestamp >= bins.bin_start AND filtered.Timestamp < bins.bin_end
                                                ORDER BY Timestamp
                                            )
                                            SELECT Timestamp, Value
                                            FROM binned
                                            UNION ALL  
                                            SELECT
                                                generate_series(last(Timestamp), ? + date_trunc('day', INTERVAL ?), ?) Timestamp, 
                                                INTERVAL '0' Value
                                            FROM binned
                                            WHERE Value IS NOT NULL
                                            ORDER BY Timestamp DESC
                                            LIMIT ?
                                            """;
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeStart));
                duckDbCommand.Parameters.Add(new DuckDBParameter(timeEnd));
                duckDbCommand.Parameters.Add(new DuckDBParameter(qry.Resolution));
            }
            else
            {
                // Plain newest-first select over image_values within the half-open window.
                duckDbCommand.CommandText =
                    """
                    SELECT Timestamp, Value
                    FROM image_values
                    WHERE SourceId = ?
                    AND MetricId = ?
                    AND Timestamp >= ?
                    AND Timestamp < ?
                    ORDER BY Timestamp DESC
                    LIMIT ?
                    """;
            }

            duckDbCommand.Parameters.Add(new DuckDBParameter(DbType.Int32, fetchLimit));
            await duckDbCommand.PrepareAsync();
            await using var duckDbDataReader = await duckDbCommand.ExecuteReaderAsync();

            // The image rows are read before disposal, and the series keeps the query's
            // Resolution.
            var timeSeries = new ImageTimeSeries
            {
                Resolution = qry.Resolution,
                Data = await ReadDataPointsAsync<ImageValue>(duckDbDataReader, null),
                SourceId = qry.SourceId,
                MetricId = qry.MetricId
            };

            return timeSeries;
        }

        // An unrecognised ValueType returns an empty MeasurementTimeSeries without executing the
        // command. The parameters added above are discarded when the command is disposed.
        return new MeasurementTimeSeries();
    }
}
