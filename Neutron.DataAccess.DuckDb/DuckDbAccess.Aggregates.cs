/*
 * Reads one source's metric over an inclusive time window from DuckDB as a series of per-timestamp
 * aggregate points, in timestamp order. The query's resolution chooses between pre-aggregated
 * bucket tables and raw tables. Raw measurements are reshaped into the aggregate columns so that
 * one reader loop serves both. Classifications need two commands on the same pooled connection:
 * first the sorted distinct class names in the window, then the per-timestamp count maps, which
 * are padded with those names. Both branches stop reading at the query's fetch limit, and other
 * metric types throw.
 */
using System.Data;
using System.Text.Json;
using Data.Extensions;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Neutron.Models.Observations;
using Neutron.Models.Statistics;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb;

public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
{
    public async Task<ITimeSeries> RetrieveTimeSeries(ITimeSeriesQuery qry, DateTime timeStart, DateTime timeEnd)
    {
        // A FetchLimit of zero means no limit.
        var limit = qry.FetchLimit == 0 ? null : (int?)qry.FetchLimit;
        // The connection is declared with await using at method scope, so it is disposed after the
        // commands and readers opened inside the switch.
        await using var conn = await connectionPool.GetConnectionAsync();
        switch (qry.MetricType)
        {
            case MetricType.Measurement:
            {
                await using var cmd = conn.CreateCommand();
                // Only the exact string "raw" reads individual readings. Any other value is
                // matched against the resolution column, so a resolution with no stored buckets
                // gives an empty series rather than an error.
                if (qry.Resolution != "raw")
                {
                    cmd.CommandText = """
                                      SELECT timestamp, cnt, avg_value, min_value, max_value, sum_value,
                                             last_value, last_ts, gap_duration, worst_gap,sum_gap_durations
                                      FROM measurements_agg
                                      WHERE source_id = $1 AND metric_id = $2
                                        AND resolution = $3 AND timestamp >= $4 AND timestamp <= $5
                                      ORDER BY timestamp
                                      """;
                }
                else
                {
                    // A raw row is one reading in the aggregate's columns: it counts once and is its
                    // own mean, minimum, maximum, sum and last value.
                    cmd.CommandText = """
                                      SELECT timestamp, 1::BIGINT, value, value, value, value, value, timestamp, NULL, NULL, NULL
                                      FROM measurements
                                      WHERE source_id = $1 AND metric_id = $2 AND timestamp >= $3 AND timestamp <= $4
                                      ORDER BY timestamp
                                      """;
                }
                // Parameters bind by position in the order they are added. The raw query has no
                // resolution placeholder, so there timeStart becomes $3 and timeEnd $4 instead of
                // $4 and $5.
                cmd.Parameters.Add(new DuckDBParameter(qry.SourceId));
                cmd.Parameters.Add(new DuckDBParameter(qry.MetricId));
                if (qry.Resolution != "raw")
                    cmd.Parameters.Add(new DuckDBParameter(qry.Resolution));
                cmd.Parameters.Add(new DuckDBParameter(timeStart));
                cmd.Parameters.Add(new DuckDBParameter(timeEnd));
                await cmd.PrepareAsync();

                await using (var reader = await cmd.ExecuteReaderAsync())
                {
                    var rows = new List<DataPoint<MeasurementAggregateValue>>();

                    // A FetchLimit caps the buckets read, oldest first.
                    while ((limit == null || rows.Count < limit) && await reader.ReadAsync())
                    {
                        var ts      = reader.GetDateTime(0);      // UTC naive
                        // SpecifyKind only relabels the value and does not shift the clock, so a
                        // stored 10:00 is returned as 10:00 UTC.
                        ts = DateTime.SpecifyKind(ts, DateTimeKind.Utc);

                        var min = reader.GetFieldOrDefault<double?>(3);
                        var max = reader.GetFieldOrDefault<double?>(4);
                        var count  = reader.GetInt64(1);
                        var sum = reader.GetFieldOrDefault<double?>(5);
                        var mean = reader.GetFieldOrDefault<double?>(2);
                        var lastValue = reader.GetFieldOrDefault<double?>(6);
                        var lastTimestamp = reader.GetFieldOrDefault<DateTime?>(7);
                        // For raw rows the three gap columns are selected as NULL, so these values
                        // stay null.
                        var gapDuration = reader.GetFieldOrDefault<double?>(8);
                        var worstGap = reader.GetFieldOrDefault<double?>(9);
                        var sumGapDurations = reader.GetFieldOrDefault<double?>(10);

                        // The constructor arguments are positional and not in column order. The
                        // median, standard deviation and quartiles are left null because this query
                        // does not supply them.
                        rows.Add(new DataPoint<MeasurementAggregateValue>(
                            ts,
                            new MeasurementAggregateValue(
                                null, min, max, null, count, mean, sum, null, null,
                                lastValue, lastTimestamp, gapDuration, worstGap, sumGapDurations)));
                    }
                    // Returning inside the using block disposes the reader before the command and
                    // the connection.
                    return new MeasurementAggregateTimeSeries
                    {
                        SourceId = qry.SourceId,
                        MetricId = qry.MetricId,
                        Resolution = qry.Resolution,
                        Data = rows
                    };
                }
            }
            case MetricType.Classification:
            {
                string[] columnNames;
                await using (var cmd = conn.CreateCommand())
                {
                    // The distinct names are sorted and serialised as one JSON array string, for
                    // example ["a","b"]. This makes every padded row share the same full set of
                    // names.
                    cmd.CommandText = """
                                      SELECT to_json(list(DISTINCT class_name ORDER BY class_name))::VARCHAR
                                      FROM classifications
                                      WHERE metric_id = $1 AND source_id = $2 AND timestamp >= $3 AND timestamp <= $4
                                      """;
                    // The placeholders here are in metric-then-source order, the reverse of the
                    // measurement queries, and the additions must follow that order.
                    cmd.Parameters.Add(new DuckDBParameter(qry.MetricId));
                    cmd.Parameters.Add(new DuckDBParameter(qry.SourceId));
                    cmd.Parameters.Add(new DuckDBParameter(timeStart));
                    cmd.Parameters.Add(new DuckDBParameter(timeEnd));
                    await cmd.PrepareAsync();

                    var names = await cmd.ExecuteScalarAsync() as string;
                    // A null or non-string scalar falls back to "[]", which gives an empty name
                    // list. Only a literal JSON null reaches the throw.
                    columnNames = JsonSerializer.Deserialize<string[]>(names ?? "[]", JsonOptions) ??
                                  throw new InvalidOperationException("Classification column names are null");
                }

                await using (var cmd = conn.CreateCommand())
                {
                    // The bucket query filters by metric, source and resolution, while the raw
                    // query filters only by metric and source. This is why the resolution
                    // parameter is added only in this branch.
                    if (qry.Resolution != "raw")
                    {
                        cmd.CommandText = """
                                          SELECT timestamp, counts
                                          FROM classifications_agg
                                          WHERE source_id = $1 AND metric_id = $2
                                            AND resolution = $3 AND timestamp >= $4 AND timestamp <= $5
                                          ORDER BY timestamp
                                          """;
                        cmd.Parameters.Add(new DuckDBParameter(qry.SourceId));
                        cmd.Parameters.Add(new DuckDBParameter(qry.MetricId));
                        cmd.Parameters.Add(new DuckDBParameter(qry.Resolution));
                    }
                    else
                    {
                        cmd.CommandText = """
                                          SELECT timestamp, counts FROM classifications
                                          WHERE metric_id = $1 AND source_id = $2 AND timestamp >= $3 AND timestamp <= $4
                                          ORDER BY timestamp
                                          """;
                        cmd.Parameters.Add(new DuckDBParameter(qry.MetricId));
                        cmd.Parameters.Add(new DuckDBParameter(qry.SourceId));
                    }
                    cmd.Parameters.Add(new DuckDBParameter(timeStart));
                    cmd.Parameters.Add(new DuckDBParameter(timeEnd));
                    await cmd.PrepareAsync();

                    await using (var reader = await cmd.ExecuteReaderAsync())
                    {
                      var rows = new List<DataPoint<ClassificationAggregateValue>>();
                      while ((limit == null || rows.Count < limit) && await reader.ReadAsync())
                      {
                          var ts      = reader.GetDateTime(0);      // UTC naive
                          ts = DateTime.SpecifyKind(ts, DateTimeKind.Utc);

                          // A null counts value is treated as an empty JSON object, so the row
                          // keeps only the padding added below.
                          var doc = reader.GetFieldOrDefault<string>(1) ?? "{}";
                          var counts = JsonSerializer.Deserialize<Dictionary<string, long>>(doc, JsonOptions) ??
                                       throw new InvalidOperationException("Classification DB rows by timestamps is null");
                          // An entry keyed by the empty string is dropped, so it is left out of
                          // the total and of the returned map.
                          if (counts.ContainsKey(""))
                              counts.Remove("");

                          // TryAdd fills missing names with zero and leaves existing counts
                          // unchanged. For example, names [a,b,c] and a row {"a":3} give
                          // {a:3,b:0,c:0}. Keys in the row that are not in the name list are kept.
                          foreach (var id in columnNames)
                              counts.TryAdd(id, 0);

                          // A row is left out only when its map is still empty, which needs both
                          // an empty name list and no non-empty keys. Skipped rows do not count
                          // toward the fetch limit.
                          if (counts.Count > 0)
                          {
                              // The total is the sum of all counts in the padded map, so in the
                              // example above it is 3. The third argument is passed as null.
                              rows.Add(new DataPoint<ClassificationAggregateValue>(
                                  ts,
                                  new ClassificationAggregateValue(counts.Values.Sum(), counts, null)));
                          }
                      }
                      return new ClassificationAggregateTimeSeries
                      {
                          SourceId = qry.SourceId,
                          MetricId = qry.MetricId,
                          Resolution = qry.Resolution,
                          Data = rows
                        };
                    }
                }
            }
            // Any metric type other than measurement or classification throws
            // NotImplementedException. This happens after a connection has already been taken from
            // the pool.
            default:
                throw new NotImplementedException();
        }
    }
}
