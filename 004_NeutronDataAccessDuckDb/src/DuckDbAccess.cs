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
using Neutron.DataAccess.Serialization;
using Neutron.Models;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.TimeSeries;

namespace Neutron.DataAccess.DuckDb
{
	public partial class DuckDbAccess : BackgroundService, IDataAccessLayer
	{
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
		{
			DefaultIgnoreCondition = JsonIgnoreCondition.Never,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			Converters = { new DateTimeJsonConverter() }
		};
		private readonly DuckDbOptions _options;
		private readonly DuckDbConnectionPool _connectionPool;
		private readonly ConcurrentQueue<Observation> _observationQueue;
		private readonly ConcurrentQueue<EventInputValue> _eventQueue;
		private readonly System.Threading.SemaphoreSlim _semaphore;
		private ILogger<DuckDbAccess> _logger;
		private readonly string _localTimeZone;
		private readonly bool _isInMemory;
		private readonly double _defaultRawRetentionDays = 0.25;
		private readonly double _defaultAggregateRetentionDays = 0.25;
		private readonly long _defaultDatabaseSizeLimitMiB = 100 * 1024L;
		private int _iterationCount;
		private bool _disposed;

		public DuckDbAccess(ILogger<DuckDbAccess> logger, ILoggerFactory loggerFactory, IOptions<DuckDbOptions> options)
		{
			_observationQueue = new ConcurrentQueue<Observation>();
			_eventQueue = new ConcurrentQueue<EventInputValue>();
			_semaphore = new System.Threading.SemaphoreSlim(1, 1);
			_logger = logger;
			_options = options.Value;
			_defaultRawRetentionDays = _options.DefaultRawRetentionDays ?? _defaultRawRetentionDays;
			_defaultAggregateRetentionDays = _options.DefaultAggregateRetentionDays ?? _defaultAggregateRetentionDays;
			_defaultDatabaseSizeLimitMiB = _options.DefaultDatabaseSizeLimitMiB ?? _defaultDatabaseSizeLimitMiB;

			if (_options.LocalTimeZone == null)
			{
				// Set time zone
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					// TryConvertWindowsIdToIanaId leaves iana null when there is no mapping, so
					// UTC is used instead; the stored zone is always an IANA id, never a Windows
					// id.
					TimeZoneInfo.TryConvertWindowsIdToIanaId(TimeZoneInfo.Local.Id, out string iana);
					
					_localTimeZone = iana ?? TimeZoneInfo.Utc.Id;
				}
				else
				{
					_localTimeZone = TimeZoneInfo.Local.Id;
				}
			}
			else
			{
				_localTimeZone = _options.LocalTimeZone;
			}
			DuckDBConnectionStringBuilder builder = new()
			
			{
				ConnectionString = Environment.ExpandEnvironmentVariables(_options.ConnectionString)
			};
			// Create all directories necessary if they don't exist, and this is a file database
			if (builder.DataSource.Contains("memory"))
			{
				_isInMemory = true;
			}
			else
			{
				string directory = Path.GetDirectoryName(builder.DataSource);
				// A bare file name has an empty directory part. Only a non-empty path that is
				// missing gets created.
				if (!(directory == null || directory == "") && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}

			// Initialize database creation (synchronous)
			_connectionPool = new DuckDbConnectionPool(builder.ConnectionString, _options.ForceSync == true ? 1: _options.ConnectionPoolSize ?? 4, InitializeConnection);

				// Table creation runs synchronously in the constructor, so the schema exists
				// before ExecuteAsync starts or any query is served.
				using (PooledDuckDbConnection conn = _connectionPool.GetConnection())
				{
					using (DuckDBCommand command = conn.CreateCommand())
					{
						// The metadata table holds settings as JSON values keyed by name. Its
						// primary key lets the setters use INSERT OR REPLACE to overwrite a
						// setting in place.
						command.CommandText = "CREATE TABLE IF NOT EXISTS metadata (key VARCHAR PRIMARY KEY, value JSON);";
						command.ExecuteNonQuery();
						CreateTables(conn);
					}
				}
			}

		private static void InitializeConnection(PooledDuckDbConnection conn)
		{
			using (DuckDBCommand pragmaCommand = conn.CreateCommand())
			{
				// The JSON extension must be loaded on every pooled connection, because the
				// metadata values are typed JSON.
				pragmaCommand.CommandText = @"
					INSTALL json;
					LOAD json;
				";
				pragmaCommand.ExecuteNonQuery();
			}
		}
			private static void CreateTables(PooledDuckDbConnection conn)
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{


					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS observations_raw (
						pollutant_id UTINYINT,
						source_id USMALLINT,
						observation_id UUID,
						time TIME_NS,
						value REAL,
						PRIMARY KEY (source_id, time, observation_id)
					);";
					command.ExecuteNonQuery();

					command.CommandText = @"
					CREATE TABLE IF NOT EXISTS events_raw (
						event_id USMALLINT,
						source_id USMALLINT,
						time TIME_NS,
						value UBIGINT,
						PRIMARY KEY (source_id, time, event_id)
					);";
					command.ExecuteNonQuery();
					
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

				  }
			}

		/// <summary>
		/// The loop only waits, 30 seconds at a time, until shutdown. Cancelling the delay is
		/// swallowed so the loop exits through its condition rather than by throwing.
		/// </summary>
		protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			while (!stoppingToken.IsCancellationRequested)
			{
				try
				{
					await Task.Delay(TimeSpan.FromSeconds(30), stoppingToken);
				}
				catch (OperationCanceledException)
				{
				}
			}
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The _disposed guard makes repeated Dispose calls harmless, and the pool is disposed only
		/// once.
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
				_connectionPool.Dispose();
			}
			_disposed = true;
		}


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
		/// Records are only queued here and are not written to the database by this call.
		/// </summary>
		public async Task Record(IEnumerable<Observation> observations, bool isHistorical = false)
		{
			foreach (var observation in observations)
				_observationQueue.Enqueue(observation);
		}
		public async Task Record(IEnumerable<EventInputValue> events)
		{

			foreach (var @event in events)
					_eventQueue.Enqueue(@event);

		}

		public async Task<Observation?> GetObservationById(Guid id)
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText =
						$"SELECT * FROM observations_raw WHERE observation_id = $1 LIMIT 1;";
					command.Parameters.Add(new DuckDBParameter(id));
					using (var reader = await command.ExecuteReaderAsync())
					{
						if (reader.Read() == false)
							return null;
						return reader.AsObservation();
					}
				}
			}
		}

		/// <summary>
		/// Resolution matching ignores case, so "minute" and "MINUTE" pick the same query. An
		/// unknown value throws while the queries are being selected, before any query runs.
		/// </summary>
		public async Task<IEnumerable<ITimeSeries>> QueryMetrics(IEnumerable<QueryMetricOptions> queries, DateTime timeStart, DateTime timeEnd)
		{
			return await Task.WhenAll(queries.Select(qry => qry.Resolution.ToUpper() switch
			{
				"RAW" => this.QueryRawSeries(qry, timeStart, timeEnd),
				"MINUTE" => this.QueryMetricTimeSeries(qry, timeStart, timeEnd),
				"FIVEMINUTES" => this.QueryEventSeries(qry, timeStart, timeEnd),
				_ => throw new QueryException($"Unrecognized time resolution {qry.Resolution.ToUpper()}")
			}));

		}

		/// <summary>
		/// Column 0 must hold the timestamp as an Int64 and column 1 the value. A database NULL
		/// becomes nullValue. Other values are converted with Convert.ChangeType, so for example a
		/// DOUBLE read as float is narrowed.
		/// </summary>
		private static async Task<IEnumerable<DataPoint<T>>> ReadDataPoints<T>(DbDataReader reader, T nullValue = default)
		{
			List<DataPoint<T>> dataPoints = [];
			T? value = default;
			while (await reader.ReadAsync())
			{
				value = reader.IsDBNull(1) ? nullValue : (T)Convert.ChangeType(reader.GetFieldValue<object>(1), typeof(T));
				dataPoints.Add(new(reader.GetInt64(0), value));

			}
			return dataPoints;
		}
		public async Task<RetentionPeriod> GetRetentionPeriod()
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{

				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = $"SELECT value FROM metadata WHERE key = 'retention_period';";
					using (var reader = await command.ExecuteReaderAsync())
					{
						// The JSON fields are read straight from the first row, whether or not
						// ReadAsync found one.
						await reader.ReadAsync();
						return new RetentionPeriod()
						{
							RawDays = reader.GetJsonData("RawDays"),
							AggregateDays = reader.GetJsonData("AggregateDays"),
						};
					}
				}
			}
		}

		public async Task SetRetentionPeriod(RetentionPeriod retentionPeriod, bool ifNotExist)
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{

				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = "INSERT OR REPLACE INTO metadata (key, value) VALUES ('retention_period' , $1);";
					// The whole RetentionPeriod is stored as one JSON document under the
					// 'retention_period' key, with the web defaults (camelCase names) and named
					// float literals such as NaN allowed.
					command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(retentionPeriod, _jsonOptions)));
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		public async Task ClearDatabase()
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = "DELETE FROM observations_raw;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM events_raw;";
					await command.ExecuteNonQueryAsync();

					command.CommandText = "DELETE FROM observations_1m;";
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		public async Task<long?> GetDatabaseSizeMiB()
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					command.CommandText = "PRAGMA database_size;";
					using var reader = await command.ExecuteReaderAsync();
					if (!reader.Read())
					{
						return null;
					}
					return (reader.GetInt64(4));
				}
			}
		}

		public async Task<long?> GetDatabaseSizeLimitMiB()
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{
					// If the key is missing, no row is read and the method returns null, so
					// callers must fall back to _defaultDatabaseSizeLimitMiB themselves.
					command.CommandText = "SELECT value FROM metadata WHERE key = 'database_size_limit_MiB';";
					using var reader = await command.ExecuteReaderAsync();
					if (!reader.Read())
					{
						return null;
					}
					return reader.GetJsonData<long>();
				}
			}
		}

		public async Task SetDatabaseSizeLimitMiB(long? limitMiB, bool ifNotExist)
		{
			using (PooledDuckDbConnection conn = await _connectionPool.GetConnectionAsync())
			{
				using (DuckDBCommand command = conn.CreateCommand())
				{

					command.CommandText = "INSERT OR REPLACE INTO metadata (key, value) VALUES ('database_size_limit_MiB', $1);";
					// A null limit serializes to JSON null and is still stored under the key.
					command.Parameters.Add(new DuckDBParameter(JsonSerializer.Serialize(limitMiB, _jsonOptions)));
					await command.ExecuteNonQueryAsync();
				}
			}
		}

		/// <summary>
		/// The input must be "&lt;number&gt; &lt;unit&gt;", for example "1.5 MB", which gives 1.5 ×
		/// 1048576 = 1572864 bytes. Units are binary multiples of 1024 and case-insensitive. A
		/// missing part, a bad number or an unknown unit returns null.
		/// </summary>
		private static double? ParseByteSize(string sizeString)
		{
			string[] parts = sizeString.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			// double.TryParse uses the current culture, so the decimal separator follows the host
			// locale.
			if (parts.Length < 2 || !double.TryParse(parts[0], out double numeric))
				return null;

			double factor = parts[1].ToLowerInvariant() switch
			{
				"b" => 1d,
				"kb" => 1024d,
				"mb" => 1024d * 1024d,
				"gb" => 1024d * 1024d * 1024d,
				"tb" => 1024d * 1024d * 1024d * 1024d,
				_ => 0d
			};

			if (factor == 0) return null;
			return numeric * factor;
		}
	}
}
