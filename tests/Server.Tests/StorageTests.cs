/*
 * Exercises the DuckDB storage layer against a real file database. Each test builds a DuckDbAccess
 * through Open, optionally adjusts its options, records observations or events, and reads them
 * back. Queued writes land only after the background ingestion tick that StartAsync begins, so
 * those tests poll with Until, while ForceSync tests read back at once. Dispose removes the whole
 * temporary folder after each test.
 */
using DuckDB.NET.Data;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Neutron.DataAccess;
using Neutron.DataAccess.DuckDb;
using Neutron.Models.Events;
using Neutron.Models.Observations;
using Neutron.Models.Queries;
using Neutron.Models.TimeSeries;

namespace Server.Tests;

/// <summary>
/// DuckDbAccess called directly, configured as Program.cs does (databaseOptions with a file database),
/// each test on a database file of its own.
/// </summary>
public sealed class StorageTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder and database
    /// file.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("neutron-storage-").FullName;

    private DuckDbAccess Open(Action<DuckDbOptions>? configure = null)
    {
        // Calling Open twice within one test reopens the same file, which the settings test relies
        // on to check persistence.
        var options = new DuckDbOptions { ConnectionString = $"Data Source={Path.Combine(_folder, "data", "neutron.duckdb")}" };
        // The callback runs after the connection string is set, so it could also replace it.
        configure?.Invoke(options);
        return new DuckDbAccess(NullLogger<DuckDbAccess>.Instance, NullLoggerFactory.Instance, Options.Create(options));
    }

    private static Observation Observation(string src = "cam") =>
        Neutron.Models.Observations.Observation.Create(DateTime.UtcNow, new SourceInfo(src), measurements: new() { ["len"] = new MeasurementValue(1.5) });

    /// <summary>
    /// Reads the raw "alarm" events for the source within an hour either side of now. Single
    /// expects exactly one series for the one query option, and the cast throws if that series is
    /// not an EventTimeSeries.
    /// </summary>
    private static async Task<int> Events(IDataAccessLayer db, string src = "cam") =>
        ((EventTimeSeries)(await db.QueryMetrics([new QueryMetricOptions(src, "alarm", MetricType.Event, "RAW")], DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1))).Single()).Data.Count();

    private static async Task Until(Func<Task<bool>> done)
    {
        // Checks every 50 ms and quietly gives up after 5 s without failing, so the assertions
        // that follow do the actual checking.
        var until = DateTime.UtcNow.AddSeconds(5);
        while (!await done() && DateTime.UtcNow < until)
            await Task.Delay(50);
    }

    [Fact]
    public async Task QueuedWritesReachTheDatabaseOnTheIngestionTick()
    {
        using var db = Open();
        await db.StartAsync(default);
        var observation = Observation();
        await db.Record([observation]);
        await db.Record([new EventInputValue(Guid.NewGuid(), DateTime.UtcNow, new SourceInfo("cam"), "alarm", new EventValue("hot"))]);

        // Record only queues the writes, so the test waits until an ingestion tick has stored both
        // of them.
        await Until(async () => await db.GetObservationById(observation.Id) != null && await Events(db) == 1);

        Assert.Equal(1.5, (await db.GetObservationById(observation.Id))!.Measurements!["len"].Value);
        Assert.Equal(1, await Events(db));
        // The reported size can lag behind the write, so it is polled as well.
        await Until(async () => await db.GetDatabaseSizeMiB() > 0);
        Assert.True(await db.GetDatabaseSizeMiB() > 0);
        await db.StopAsync(default);
    }

    [Fact]
    public async Task SettingsDefaultFromOptionsAndAreKeptAcrossInstances()
    {
        // With aggregate retention set to 3, the expected period has 3 in both its second and
        // third fields.
        using (var db = Open(o => (o.DefaultRawRetentionDays, o.DefaultAggregateRetentionDays, o.DefaultDatabaseSizeLimitMiB) = (2, 3, 50)))
        {
            Assert.Equal(new RetentionPeriod(2, 3, 3), await db.GetRetentionPeriod());
            Assert.Equal(50, await db.GetDatabaseSizeLimitMiB());
            await db.SetRetentionPeriod(new RetentionPeriod(5, 6, 7), false);
            await db.SetDatabaseSizeLimitMiB(123, false);
            // A limit is already stored, so this call must keep 123, as the second instance
            // confirms.
            await db.SetDatabaseSizeLimitMiB(999, ifNotExist: true);
        }

        // Different defaults on the same file must not override the values stored by the first
        // instance.
        using (var db = Open(o => (o.DefaultRawRetentionDays, o.DefaultDatabaseSizeLimitMiB) = (9, 9)))
        {
            Assert.Equal(new RetentionPeriod(5, 6, 7), await db.GetRetentionPeriod());
            Assert.Equal(123, await db.GetDatabaseSizeLimitMiB());
        }
    }

    /// <summary>
    /// Waits ~9 s: the shortest retention the pass can take is 0.0001 days (8.64 s), as smaller
    /// figures are written in exponent form, which DuckDB's INTERVAL does not read.
    /// </summary>
    [Fact]
    public async Task MaintenancePassDropsRawRowsOlderThanTheRetentionPeriod()
    {
        // Short intervals make the ingestion and maintenance ticks run often enough to fit the
        // test's waits.
        using var db = Open(o => (o.IngestionInterval, o.MaintenanceInterval, o.DefaultRawRetentionDays) =
            (TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(100), 0.0001));
        await db.StartAsync(default);
        Observation old = Observation(), young = Observation();
        await db.Record([old]);
        await Until(async () => await db.GetObservationById(old.Id) != null);
        // The 5 s gap lets the old row pass the 8.64 s retention while the young row is still
        // inside it.
        await Task.Delay(5000);
        await db.Record([young]);
        await Until(async () => await db.GetObservationById(young.Id) != null);

        await Until(async () => await db.GetObservationById(old.Id) == null);

        Assert.Null(await db.GetObservationById(old.Id));
        Assert.NotNull(await db.GetObservationById(young.Id));
        await db.StopAsync(default);
    }

    [Fact]
    public async Task ForceSyncWritesAtOnceAndClearDatabaseLeavesNothingToQuery()
    {
        // ForceSync writes without StartAsync or an ingestion tick, so the values can be read back
        // immediately.
        using var db = Open(o => o.ForceSync = true);
        var observation = Observation();
        await db.Record([observation]);
        await db.Record([new EventInputValue(Guid.NewGuid(), DateTime.UtcNow, new SourceInfo("cam"), "alarm", new EventValue("hot"))]);
        Assert.NotNull(await db.GetObservationById(observation.Id));
        Assert.Equal(1, await Events(db));

        await db.ClearDatabase();

        Assert.Null(await db.GetObservationById(observation.Id));
        Assert.Equal(0, await Events(db));
        var query = new ObservationsQueryOptions { SourceId = "cam", TimeStart = DateTime.UtcNow.AddHours(-1), TimeEnd = DateTime.UtcNow.AddHours(1) };
        Assert.Empty((await db.QueryObservations([query])).Single().Series);
    }

    [Fact]
    public async Task UnifiedRetrievalGivesEachRawMeasurementAsOneReading()
    {
        using var db = Open(o => o.ForceSync = true);
        await db.Record([Observation()]);

        var series = (await db.UnifiedMetricRetrievalAsync(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1),
            [new QueryMetricOptions("cam", "len", MetricType.Measurement, "raw")])).Single();

        var value = ((MeasurementAggregateTimeSeries)series).Data.Single().Value;
        // A single raw measurement becomes one reading: count 1, with mean and max both 1.5.
        Assert.Equal((1L, 1.5, 1.5), (value.Count, value.Mean, value.Max));
    }

    [Fact]
    public async Task AConnectionThatFailsToOpenIsGivenBackToThePool()
    {
        // The "missing" folder does not exist, so opening fails, and the pool has only one slot.
        var pool = new DuckDbConnectionPool($"Data Source={Path.Combine(_folder, "missing", "neutron.duckdb")}", 1);
        Assert.ThrowsAny<DuckDBException>(() => pool.GetConnection());
        // The failed connection must go back to the pool. Otherwise this call would wait for the
        // single slot until the 2 s token cancels it, and it would throw a cancellation exception
        // instead of a DuckDBException.
        await Assert.ThrowsAnyAsync<DuckDBException>(() => pool.GetConnectionAsync(new CancellationTokenSource(2000).Token));
    }

    /// <summary>
    /// Deletes recursively, removing the database files together with their folders.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);
}
