using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using DuckDB.NET.Data;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Data.Extensions;
using Neutron.DataAccess.Serialization;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb
{
	public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
	{
		/// <summary>
		/// Web defaults give camelCase property names and case-insensitive reads; named literals
		/// let NaN and Infinity be written as JSON strings rather than failing serialization of
		/// metadata values.
		/// </summary>
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
		{
			DefaultIgnoreCondition = JsonIgnoreCondition.Never,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
		};
		private readonly DuckDbOptions options;
		private readonly DuckDbConnectionPool connectionPool;
		private readonly ConcurrentQueue<Observation> observationQueue;
		private readonly ConcurrentQueue<EventInputValue> eventQueue;
		private readonly System.Threading.SemaphoreSlim writeLock;
		private ILogger<DuckDbAccess> logger;
		private readonly string localTimeZone;
		private readonly bool isInMemory;
		/// <summary>
		/// These initial values are fallbacks: 0.25 days is six hours, and 100 * 1024 MiB is 100
		/// GiB. The constructor replaces each one with its option only when that option is
		/// non-null.
		/// </summary>
		private readonly double rawRetentionDays = 0.25;
		private readonly double aggregateRetentionDays = 0.25;
		private readonly long _defaultDatabaseSizeLimitMiB = 100 * 1024L;
		private int _iterationCount;
		private int pendingCount;
		private long? cachedCount;
		private bool _disposed;

		public DuckDbAccess(ILogger<DuckDbAccess> logger, ILoggerFactory loggerFactory, IOptions<DuckDbOptions> options)
		{
			observationQueue = new ConcurrentQueue<Observation>();
			eventQueue = new ConcurrentQueue<EventInputValue>();
			writeLock = new System.Threading.SemaphoreSlim(1, 1);
			this.logger = logger;
			this.options = options.Value;
			rawRetentionDays = this.options.DefaultRawRetentionDays ?? rawRetentionDays;
			aggregateRetentionDays = this.options.DefaultAggregateRetentionDays ?? aggregateRetentionDays;
			_defaultDatabaseSizeLimitMiB = this.options.DefaultDatabaseSizeLimitMiB ?? _defaultDatabaseSizeLimitMiB;

			// An explicit LocalTimeZone option wins. Otherwise, on Windows the local Windows zone
			// id is converted to an IANA id, and UTC's id is used if the conversion yields null;
			// other platforms already report an IANA id.
			if (this.options.LocalTimeZone == null)
			{
				// Set time zone
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					TimeZoneInfo.TryConvertWindowsIdToIanaId(TimeZoneInfo.Local.Id, out string iana);
					
					localTimeZone = iana ?? TimeZoneInfo.Utc.Id;
				}
				else
				{
					localTimeZone = TimeZoneInfo.Local.Id;
				}
			}
			else
			{
				localTimeZone = this.options.LocalTimeZone;
			}
			// Environment variables in the configured string, such as %NAME% on Windows, are
			// expanded before DuckDB parses it.
			DuckDBConnectionStringBuilder builder = new()
			
			{
				ConnectionString = Environment.ExpandEnvironmentVariables(this.options.ConnectionString)
			};
			// Create all directories necessary if they don't exist, and this is a file database
			if (builder.DataSource.Contains("memory"))
			{
				isInMemory = true;
			}
			else
			{
				string directory = Path.GetDirectoryName(builder.DataSource);
				// A bare file name has an empty directory part, so nothing is created and the file
				// lands in the working directory.
				if (!(directory == null || directory == "") && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}

			// Initialize database creation (synchronous)
			connectionPool = new DuckDbConnectionPool(builder.ConnectionString, this.options.ForceSync == true ? 1: this.options.ConnectionPoolSize ?? 4, InitializeConnection);

				// The metadata table must exist before the two seeding calls below write to it.
				// The calls are blocked on with GetResult because a constructor cannot await.
				using (PooledDuckDbConnection conn = connectionPool.GetConnection())
				{
					using (DuckDBCommand command = conn.CreateCommand())
					{
						command.CommandText = "CREATE TABLE IF NOT EXISTS metadata (key VARCHAR PRIMARY KEY, value JSON);";
						command.ExecuteNonQuery();
						CreateTables(conn);
					}
				}
				// With ifNotExist set, INSERT OR IGNORE leaves values already stored by an earlier
				// run in place, so the options only take effect on a fresh database. The aggregate
				// retention value fills both of the last two arguments.
				SetRetentionPeriod(new RetentionPeriod(rawRetentionDays, aggregateRetentionDays, aggregateRetentionDays), true).GetAwaiter().GetResult();
				SetDatabaseSizeLimitMiB(_defaultDatabaseSizeLimitMiB, true).GetAwaiter().GetResult();
			}

		/// <summary>
		/// Handed to the pool as its per-connection initializer.
		/// </summary>
		private static void InitializeConnection(PooledDuckDbConnection conn)
		{
			using (DuckDBCommand pragmaCommand = conn.CreateCommand())
			{
				// The JSON extension must be loaded on every pooled connection, because the
				// metadata values are typed JSON. It is built into the DuckDB library, so it is
				// loaded without an install, which would download it.
				pragmaCommand.CommandText = @"
					LOAD json;
				";
				pragmaCommand.ExecuteNonQuery();
			}
		}
			/// <summary>
			/// Every statement uses IF NOT EXISTS or CREATE OR REPLACE, so this runs at each start
			/// without failing on existing objects, and the views always take the definitions
			/// written here.
			/// </summary>
			private static void CreateTables(PooledDuckDbConnection conn)
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{


					// The composite primary key makes DuckDB reject a second row with the same
					// source, time and observation id.
					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS observations_raw (
						pollutant_id UTINYINT,
						source_id USMALLINT,
						observation_id UUID,
						time TIMESTAMP_NS,
						value REAL,
						PRIMARY KEY (source_id, time, observation_id)
					);";
					command.ExecuteNonQuery();

					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS events_raw (
						event_id USMALLINT,
						source_id USMALLINT,
						time TIMESTAMP_NS,
						value UBIGINT,
						PRIMARY KEY (source_id, time, event_id)
					);";
					command.ExecuteNonQuery();
					
					// The one-minute tables are keyed by source, pollutant or event, and validity,
					// so each source and id has at most one row per validity timestamp.
					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS observations_1m (
						pollutant_id UTINYINT,
						source_id USMALLINT,
						validity TIMESTAMP_NS,
						mean DOUBLE,
						maximum DOUBLE,
						minimum DOUBLE,
						stddev FLOAT,
						PRIMARY KEY (source_id, pollutant_id, validity)
					);";
					command.ExecuteNonQuery();
				
					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS events_sum_1m (
						event_id USMALLINT,
						source_id USMALLINT,
						validity TIMESTAMP_NS,
						sum UBIGINT,
					
						PRIMARY KEY (source_id, event_id, validity)
					);";
					command.ExecuteNonQuery();

					// Observations and events are kept whole, as JSON, in one raw table; the series
					// and aggregates that the queries read are views over it.
					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS " + RawRecord.TableName + @" (
						kind VARCHAR,
						id UUID,
						source_id VARCHAR,
						timestamp TIMESTAMP,
						data JSON,
						ingested_at TIMESTAMPTZ DEFAULT current_timestamp
					);
					CREATE OR REPLACE VIEW observations AS
						SELECT id, source_id, timestamp, data FROM " + RawRecord.TableName + @" WHERE kind = 'observation';
					CREATE OR REPLACE VIEW measurement_values AS
						SELECT o.source_id AS SourceId, v.key AS MetricId, o.timestamp AS Timestamp, v.value AS Value
						FROM observations o, json_each(o.data, '$.measurements') v WHERE v.key IS NOT NULL;
					CREATE OR REPLACE VIEW classification_values AS
						SELECT o.source_id AS SourceId, v.key AS MetricId, o.timestamp AS Timestamp, v.value AS Value
						FROM observations o, json_each(o.data, '$.classifications') v WHERE v.key IS NOT NULL;
					CREATE OR REPLACE VIEW identification_values AS
						SELECT o.source_id AS SourceId, v.key AS MetricId, o.timestamp AS Timestamp, v.value AS Value
						FROM observations o, json_each(o.data, '$.identifications') v WHERE v.key IS NOT NULL;
					CREATE OR REPLACE VIEW image_values AS
						SELECT o.source_id AS SourceId, v.key AS MetricId, o.timestamp AS Timestamp, v.value AS Value
						FROM observations o, json_each(o.data, '$.images') v WHERE v.key IS NOT NULL;
					CREATE OR REPLACE VIEW event_values AS
						SELECT source_id AS SourceId, data->>'type' AS MetricId, timestamp AS Timestamp, data->'content' AS Value
						FROM " + RawRecord.TableName + @" WHERE kind = 'event';
					CREATE OR REPLACE VIEW measurements AS
						SELECT SourceId AS source_id, MetricId AS metric_id, Timestamp AS timestamp,
							TRY_CAST(Value->>'value' AS DOUBLE) AS value
						FROM measurement_values;
					CREATE OR REPLACE VIEW classifications AS
						SELECT SourceId AS source_id, MetricId AS metric_id, Timestamp AS timestamp, Value->>'value' AS class_name,
							json_object(coalesce(Value->>'value', ''), 1)::VARCHAR AS counts
						FROM classification_values;
					CREATE OR REPLACE VIEW resolutions (resolution, width) AS VALUES
						('MINUTE', INTERVAL 1 MINUTE), ('FIVEMINUTES', INTERVAL 5 MINUTE), ('QUARTERHOUR', INTERVAL 15 MINUTE),
						('HALFHOUR', INTERVAL 30 MINUTE), ('HOUR', INTERVAL 1 HOUR), ('DAY', INTERVAL 1 DAY), ('MONTH', INTERVAL 1 MONTH);
					CREATE OR REPLACE VIEW measurements_agg AS
						WITH gaps AS (
							SELECT *, epoch(timestamp - lag(timestamp) OVER (PARTITION BY source_id, metric_id ORDER BY timestamp)) AS gap
							FROM measurements)
						SELECT source_id, metric_id, resolution, time_bucket(width, gaps.timestamp) AS timestamp,
							count(value) AS cnt, avg(value) AS avg_value, min(value) AS min_value, max(value) AS max_value,
							sum(value) AS sum_value, arg_max(value, gaps.timestamp) AS last_value, max(gaps.timestamp) AS last_ts,
							arg_max(gap, gaps.timestamp) AS gap_duration, max(gap) AS worst_gap, sum(gap) AS sum_gap_durations
						FROM gaps CROSS JOIN resolutions
						GROUP BY source_id, metric_id, resolution, time_bucket(width, gaps.timestamp);
					CREATE OR REPLACE VIEW classifications_agg AS
						WITH per_class AS (
							SELECT source_id, metric_id, resolution, time_bucket(width, classifications.timestamp) AS timestamp,
								coalesce(class_name, '') AS class_name, count(*) AS n
							FROM classifications CROSS JOIN resolutions
							GROUP BY source_id, metric_id, resolution, time_bucket(width, classifications.timestamp), coalesce(class_name, ''))
						SELECT source_id, metric_id, resolution, timestamp, json_group_object(class_name, n)::VARCHAR AS counts
						FROM per_class
						GROUP BY source_id, metric_id, resolution, timestamp;";
					command.ExecuteNonQuery();

				  }
			}

		/// <summary>
		/// Dispose(true) runs the actual cleanup; suppressing finalization is the standard pattern.
		/// </summary>
		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed flag makes repeated calls no-ops. The base service is disposed before the
		/// pool, and a call with disposing false only sets the flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}
			if (disposing)
			{
				base.Dispose();
				connectionPool.Dispose();
			}
			_disposed = true;
		}


		/// <summary>
		/// The first two lists name RAW plus the seven bucket resolutions that the resolutions view
		/// and QueryMetrics accept; the remaining six lists offer RAW only.
		/// </summary>
		public DataResolutions GetSupportedResolutions()
		{
			return new DataResolutions(
				[
					"RAW",
					"MINUTE",
					"FIVEMINUTES",
					"QUARTERHOUR",
					"HALFHOUR",
					"HOUR",
					"DAY",
					"MONTH",
				],
				[
					"RAW",
					"MINUTE",
					"FIVEMINUTES",
					"QUARTERHOUR",
					"HALFHOUR",
					"HOUR",
					"DAY",
					"MONTH",
				],
				["RAW"],
				["RAW"],
				["RAW"],
				["RAW"],
				["RAW"],
				["RAW"]
			);
		}

		/// <summary>
		/// Only a missing observation (KeyNotFoundException) becomes null; any other exception
		/// still propagates to the caller.
		/// </summary>
		public async Task<Observation?> GetObservationById(Guid id)
		{
			try
			{
				return await GetObservation(id);
			}
			catch (KeyNotFoundException)
			{
				return null;
			}
		}

		/// <summary>
		/// Resolutions are compared upper-cased, so "hour" selects RetrieveTimeSeries with a copy
		/// whose Resolution is "HOUR". RAW is split by metric type: events go to
		/// QueryEventSeriesAsync and everything else to GetMetricAsync. Results come back in the
		/// same order as the queries. An unknown resolution throws QueryException while
		/// Task.WhenAll enumerates the Select, so any queries earlier in the sequence have already
		/// started.
		/// </summary>
		public async Task<IEnumerable<ITimeSeries>> QueryMetrics(IEnumerable<QueryMetricOptions> queries, DateTime timeStart, DateTime timeEnd)
		{
			return await Task.WhenAll(queries.Select(qry => qry.Resolution.ToUpper() switch
			{
				"RAW" when qry.MetricType == MetricType.Event => this.QueryEventSeriesAsync(qry, timeStart, timeEnd),
				"RAW" => this.GetMetricAsync(qry, timeStart, timeEnd),
				"MINUTE" or "FIVEMINUTES" or "QUARTERHOUR" or "HALFHOUR" or "HOUR" or "DAY" or "MONTH" => this.RetrieveTimeSeries(qry with { Resolution = qry.Resolution.ToUpper() }, timeStart, timeEnd),
				_ => throw new QueryException($"Unrecognized time resolution {qry.Resolution.ToUpper()}")
			}));

		}

		/// <summary>
		/// Column 0 must hold the timestamp and column 1 the value. A database NULL
		/// becomes nullValue. Other values are converted with Convert.ChangeType, so for example a
		/// DOUBLE read as float is narrowed.
		/// </summary>
		private static async Task<IEnumerable<DataPoint<T>>> ReadDataPoints<T>(DbDataReader reader, T nullValue = default)
		{
			List<DataPoint<T>> dataPoints = [];
			T? value = default;
			while (await reader.ReadAsync())
			{
				// Convert.ChangeType rounds to even when narrowing to an integer type: a stored
				// 2.5 read as int becomes 2 and 3.5 becomes 4. For float, 1.5 stays 1.5f.
				value = reader.IsDBNull(1) ? nullValue : (T)Convert.ChangeType(reader.GetFieldValue<object>(1), typeof(T));
				dataPoints.Add(new(reader.GetDateTime(0), value));

			}
			return dataPoints;
		}
		/// <summary>
		/// If no retention row exists, the defaults resolved in the constructor are returned;
		/// otherwise the stored JSON is deserialized.
		/// </summary>
		public async Task<RetentionPeriod> GetRetentionPeriod()
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{

				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = $"SELECT value FROM metadata WHERE key = 'retention_period';";
					using (var reader = await command.ExecuteReaderAsync())
					{
						if (!await reader.ReadAsync())
							return new RetentionPeriod(rawRetentionDays, aggregateRetentionDays, aggregateRetentionDays);
						return reader.GetJsonData<RetentionPeriod>();
					}
				}
			}
		}

		/// <summary>
		/// With ifNotExist true an existing setting is kept; with false it is replaced. The value
		/// goes in as the positional parameter $1, serialized with JsonOptions.
		/// </summary>
		public async Task SetRetentionPeriod(RetentionPeriod retentionPeriod, bool ifNotExist)
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{

				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = ifNotExist
						? "INSERT OR IGNORE INTO metadata (key, value) VALUES ('retention_period', $1);"
						: "INSERT OR REPLACE INTO metadata (key, value) VALUES ('retention_period' , $1);";
					command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(retentionPeriod, JsonOptions)));
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		/// <summary>
		/// The five data tables are emptied one statement at a time, while the metadata table is
		/// left alone, so the retention period and size limit survive a clear.
		/// </summary>
		public async Task ClearDatabase()
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = "DELETE FROM observations_raw;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM events_raw;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM observations_1m;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM events_sum_1m;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM " + RawRecord.TableName + ";";
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		public async Task<long?> GetDatabaseSizeMiB()
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = "PRAGMA database_size;";
					using var reader = await command.ExecuteReaderAsync();
					if (!reader.Read())
					{
						return null;
					}
					// A file database counts its blocks; an in-memory one has none and reports the
					// memory it uses as text, such as "172.0 KiB". Any partial MiB counts as a whole one.
					double? bytes = isInMemory ? ParseByteSize(reader.GetString(7)) : (double)reader.GetInt64(2) * reader.GetInt64(3);
					// For example, 10 blocks of 262144 bytes make 2621440 bytes, which is 2.5 MiB
					// and is reported as 3. A memory string that cannot be parsed gives null.
					return bytes.HasValue ? (long)Math.Ceiling(bytes.Value / 1048576.0) : null;
				}
			}
		}

		public async Task<long?> GetDatabaseSizeLimitMiB()
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					// The default limit is stored at start, so the key is missing only if that
					// failed; then no row is read and the method returns null.
					command.CommandText = "SELECT value FROM metadata WHERE key = 'database_size_limit_MiB';";
					using var reader = await command.ExecuteReaderAsync();
					if (!reader.Read())
					{
						return null;
					}
					// A stored JSON null, written when the limit was set to null, comes back as
					// null here as well.
					return reader.GetJsonData<long?>();
				}
			}
		}

		/// <summary>
		/// A null limit is serialized as JSON null, which later reads back as null from
		/// GetDatabaseSizeLimitMiB.
		/// </summary>
		public async Task SetDatabaseSizeLimitMiB(long? limitMiB, bool ifNotExist)
		{
			using (PooledDuckDbConnection conn = await connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{

					command.CommandText = ifNotExist
						? "INSERT OR IGNORE INTO metadata (key, value) VALUES ('database_size_limit_MiB', $1);"
						: "INSERT OR REPLACE INTO metadata (key, value) VALUES ('database_size_limit_MiB', $1);";
					command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(limitMiB, JsonOptions)));
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		/// <summary>
		/// Expects a number, whitespace, then a unit matched case-insensitively, in either
		/// decimal-style or binary-style names but always scaled in powers of 1024. For example,
		/// "172.0 KiB" gives 172.0 * 1024 = 176128 bytes.
		/// </summary>
		private static double? ParseByteSize(string sizeString)
		{
			string[] parts = sizeString.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			// Input with no unit, or whose first part does not parse as a number, yields null
			// instead of throwing.
			if (parts.Length < 2 || !double.TryParse(parts[0], out double numeric))
				return null;

			double factor = parts[1].ToLowerInvariant() switch
			{
				"b" or "bytes" => 1d,
				"kb" or "kib" => 1024d,
				"mb" or "mib" => 1024d * 1024d,
				"gb" or "gib" => 1024d * 1024d * 1024d,
				"tb" or "tib" => 1024d * 1024d * 1024d * 1024d,
				_ => 0d
			};

			// Zero is the marker for an unrecognized unit such as "PB", so that case also returns
			// null.
			if (factor == 0) return null;
			return numeric * factor;
		}
	}
}
