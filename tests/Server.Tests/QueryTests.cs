/*
 * Drives the data-input and analytics endpoints together. Observations and events are posted for a
 * fresh source id, then read back through series queries, observation lookups, observation queries
 * and the image endpoint. Posted data may not be readable at once, so reads go through Poll until
 * the expected shape appears. Query compares the point count of every returned series with the
 * counts array, in the order the metrics were requested. Each test uses a new GUID as its source
 * id so data from other tests on the shared server never reaches its assertions.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Neutron.DataInput.Dto.v1;
using Neutron.Query.Dto.v1;

namespace Server.Tests;

using static ServerFixture;

[Collection("server")]
public class QueryTests(ServerFixture server)
{
    /// <summary>
    /// Dividing and multiplying the ticks by TicksPerSecond drops the sub-second part, for example
    /// 12:00:05.734 becomes 12:00:05. T0 plus whole seconds therefore lands exactly on the second
    /// and minute boundaries the tests rely on. It is computed once and shared by every test,
    /// including across a restart.
    /// </summary>
    private static readonly DateTime T0 = new(DateTime.UtcNow.AddMinutes(-30).Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);

    /// <summary>
    /// A null argument leaves that whole metric map null, so an observation carries only the
    /// metrics the test names. The metric keys are fixed as len, cls, code and img.
    /// </summary>
    private static ObservationInputDto Obs(string src, DateTime t, double? len = null, string? cls = null, string? code = null, string? img = null) => new()
    {
        Id = Guid.NewGuid(),
        Timestamp = t,
        SourceInfo = new SourceInfoDto { Id = src },
        Measurements = len is null ? null : new() { ["len"] = new MeasurementInputDto(len) },
        Classifications = cls is null ? null : new() { ["cls"] = new ClassificationInputDto(cls) },
        Identifications = code is null ? null : new() { ["code"] = new IdentificationInputDto(code) },
        Images = img is null ? null : new() { ["img"] = new ImageInputDto(img) },
    };

    private async Task Post(params ObservationInputDto[] observations) =>
        Assert.Equal(HttpStatusCode.Created, (await server.Post("/data-input/v1/observations", observations)).StatusCode);

    /// <summary>
    /// Each time becomes one event of type alarm whose message embeds the time in "s" format, which
    /// lets tests match events by timestamp.
    /// </summary>
    private async Task PostEvents(string src, params DateTime[] times) =>
        Assert.Equal(HttpStatusCode.Created, (await server.Post("/data-input/v1/events",
            times.Select(t => new EventInputDto(Guid.NewGuid(), t, new SourceInfoDto { Id = src }, "alarm", "hot at " + t.ToString("s"))))).StatusCode);

    private static SelectedMetricOptionsDto Metric(string metric, SelectedMetricType type, string resolution = "RAW", int? fetchLimit = null) =>
        new() { Metric = metric, MetricType = type, Resolution = resolution, FetchLimit = fetchLimit };

    private Task<HttpResponseMessage> QueryResponse(string src, DateTime start, DateTime end, params SelectedMetricOptionsDto[] metrics) =>
        server.Post("/analytics/v1/queries", new QueryOptionsDto { SourceIds = [src], Metrics = metrics, TimeStart = start, TimeEnd = end });

    /// <summary>Queries until each series has the wanted number of points.</summary>
    private Task<ITimeSeriesDto[]> Query(string src, DateTime start, DateTime end, int[] counts, params SelectedMetricOptionsDto[] metrics) =>
        Poll(async () =>
        {
            var response = await QueryResponse(src, start, end, metrics);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (await response.Content.ReadFromJsonAsync<ITimeSeriesDto[]>(ServerFixture.Json))!;
        }, series => series.Select(Points).SequenceEqual(counts));

    /// <summary>
    /// Data is read by reflection so that series of any concrete type are counted the same way.
    /// </summary>
    private static int Points(ITimeSeriesDto s) => ((System.Collections.IEnumerable)s.GetType().GetProperty("Data")!.GetValue(s)!).Cast<object>().Count();

    [Fact]
    public async Task RawQueryGivesEachMetricTypeAndEvents()
    {
        var src = Guid.NewGuid().ToString();
        await Post(Obs(src, T0, len: 1.5, cls: "ok", code: "ABC", img: "http://127.0.0.1:9/a.png"));
        await PostEvents(src, T0);

        // Five series come back in request order with one point each. The event metric id is the
        // event type posted above.
        var series = await Query(src, T0.AddMinutes(-1), T0.AddMinutes(1), [1, 1, 1, 1, 1],
            Metric("len", SelectedMetricType.Measurement), Metric("cls", SelectedMetricType.Classification),
            Metric("code", SelectedMetricType.Identification), Metric("img", SelectedMetricType.Image), Metric("alarm", SelectedMetricType.Event));

        Assert.All(series, s => Assert.Equal((src, "RAW"), (s.SourceId, s.Resolution)));
        Assert.Equal(1.5, Assert.Single(Assert.IsType<MeasurementTimeSeriesDto>(series[0]).Data).Value.Value);
        Assert.Equal("ok", Assert.Single(Assert.IsType<ClassificationTimeSeriesDto>(series[1]).Data).Value.Value);
        Assert.Equal("ABC", Assert.Single(Assert.IsType<IdentificationTimeSeriesDto>(series[2]).Data).Value.Value);
        Assert.Equal("http://127.0.0.1:9/a.png", Assert.Single(Assert.IsType<ImageTimeSeriesDto>(series[3]).Data).Value.Uri);
        var ev = Assert.Single(Assert.IsType<EventTimeSeriesDto>(series[4]).Data);
        Assert.Equal(("alarm", T0, "hot at " + T0.ToString("s")), (series[4].MetricId, ev.Timestamp, ev.Value.Message));
    }

    [Fact]
    public async Task AggregatesGiveCountMeanMinMaxAndCategoryCountsPerBucket()
    {
        var src = Guid.NewGuid().ToString();
        // The start of T0's hour, two hours earlier, so all three points fall inside one hour
        // bucket that lies wholly in the past.
        var hour = new DateTime(T0.Year, T0.Month, T0.Day, T0.Hour, 0, 0, DateTimeKind.Utc).AddHours(-2);
        // Seconds 10 and 20 fall in the first minute and second 70 in the next. The minute buckets
        // hold {1,3} and {5}, and the hour bucket holds {1,3,5}.
        await Post(Obs(src, hour.AddSeconds(10), 1, "a"), Obs(src, hour.AddSeconds(20), 3, "b"), Obs(src, hour.AddSeconds(70), 5, "a"));

        var series = await Query(src, hour, hour.AddHours(1), [2, 1, 2, 1],
            Metric("len", SelectedMetricType.Measurement, "MINUTE"), Metric("len", SelectedMetricType.Measurement, "HOUR"),
            Metric("cls", SelectedMetricType.Classification, "MINUTE"), Metric("cls", SelectedMetricType.Classification, "HOUR"));

        var stats = (from s in series.Take(2) from p in ((MeasurementAggregateTimeSeriesDto)s).Data
                     select (s.Resolution, p.Timestamp, p.Value.Count, p.Value.Mean, p.Value.Min, p.Value.Max)).ToArray();
        // Worked: minute 0 has count 2, mean (1+3)/2 = 2, min 1, max 3; minute 1 holds only 5; the
        // hour has count 3, mean 9/3 = 3, min 1, max 5.
        Assert.Equal([("MINUTE", hour, 2L, 2.0, 1.0, 3.0), ("MINUTE", hour.AddMinutes(1), 1, 5, 5, 5), ("HOUR", hour, 3, 3, 1, 5)],
            stats.Select(x => (x.Resolution, x.Timestamp, x.Count!.Value, x.Mean!.Value, x.Min!.Value, x.Max!.Value)));

        var counts = (from s in series.Skip(2) from p in ((ClassificationAggregateTimeSeriesDto)s).Data
                      select $"{s.Resolution} {p.Timestamp:HH:mm} {p.Value.Count} a={p.Value.CategoryCounts["a"]} b={p.Value.CategoryCounts["b"]}").ToArray();
        // Category counts include zeros. Minute 1 holds only an a, yet reading CategoryCounts["b"]
        // returns 0 rather than throwing on a missing key.
        Assert.Equal([$"MINUTE {hour:HH:mm} 2 a=1 b=1", $"MINUTE {hour.AddMinutes(1):HH:mm} 1 a=1 b=0", $"HOUR {hour:HH:mm} 3 a=2 b=1"], counts);
    }

    [Fact]
    public async Task FetchLimitAndTimeWindowBoundTheRawSeries()
    {
        var src = Guid.NewGuid().ToString();
        // One time an hour before the window and three inside it, at T0, T0+1 s and T0+2 s. The
        // measurement values are the indexes 0 to 3.
        DateTime[] times = [T0.AddHours(-1), T0, T0.AddSeconds(1), T0.AddSeconds(2)];
        await Post(times.Select((t, i) => Obs(src, t, len: i)).ToArray());
        await PostEvents(src, times);

        // The window [T0, T0+3 s] excludes the first time, leaving three points. The expected
        // counts are 2 with a fetch limit of 2, 3 without a limit, and 2 again.
        var series = await Query(src, T0, T0.AddSeconds(3), [2, 3, 2],
            Metric("len", SelectedMetricType.Measurement, fetchLimit: 2), Metric("alarm", SelectedMetricType.Event),
            Metric("alarm", SelectedMetricType.Event, fetchLimit: 2));

        // Raw series come newest first, and the limit keeps the newest: values 3 and 2 remain,
        // while 1 (at T0) and 0 (outside the window) are dropped.
        Assert.Equal([3.0, 2.0], ((MeasurementTimeSeriesDto)series[0]).Data.Select(p => p.Value.Value!.Value));
        // Events also come newest first. T0 itself is included, so the start of the window is
        // inclusive.
        Assert.Equal(times.Skip(1).Reverse(), ((EventTimeSeriesDto)series[1]).Data.Select(p => p.Timestamp));
        Assert.Equal(times.Skip(2).Reverse(), ((EventTimeSeriesDto)series[2]).Data.Select(p => p.Timestamp));
    }

    /// <summary>
    /// Each case pairs a metric type with a resolution the server rejects for it. The source id
    /// need not exist to get the 400.
    /// </summary>
    [Theory]
    [InlineData(SelectedMetricType.Image, "MINUTE")]
    [InlineData(SelectedMetricType.Event, "HOUR")]
    [InlineData(SelectedMetricType.Measurement, "WEEK")]
    public async Task UnsupportedResolutionGives400(SelectedMetricType type, string resolution)
    {
        var response = await QueryResponse("any", T0, T0.AddMinutes(1), Metric("m", type, resolution));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task ObservationComesBackWholeById()
    {
        var src = Guid.NewGuid().ToString();
        // Fills every optional part, including limits, errors, job id and source attributes, so
        // the round trip covers fields that Obs leaves out.
        var posted = new ObservationInputDto
        {
            Id = Guid.NewGuid(), Timestamp = T0, JobId = "job-1", Errors = [new ErrorInfoInputDto { Code = 7, Message = "late" }],
            SourceInfo = new SourceInfoDto { Id = src, Name = "Camera", Attributes = new Dictionary<string, string> { ["line"] = "2" } },
            Measurements = new() { ["len"] = new MeasurementInputDto { Value = 2.5, Limits = new MeasurementInputLimitsDto { WarningHigh = 3, CriticalHigh = 4 } } },
            Classifications = new() { ["cls"] = new ClassificationInputDto("ok") },
            Identifications = new() { ["code"] = new IdentificationInputDto("ABC") },
            Images = new() { ["img"] = new ImageInputDto("http://127.0.0.1:9/a.png") },
        };
        await Post(posted);

        // Polls until the lookup succeeds, because the observation may not be readable right after
        // the post.
        var response = await Poll(() => server.Client.GetAsync($"/analytics/v1/observations/{posted.Id}"), r => r.IsSuccessStatusCode);
        var obs = (await response.Content.ReadFromJsonAsync<ObservationDto>(ServerFixture.Json))!;

        Assert.Equal((posted.Id!.Value, T0, "job-1", src, "Camera", "2"), (obs.Id, obs.Timestamp, obs.JobId, obs.SourceInfo.Id, obs.SourceInfo.Name, obs.SourceInfo.Attributes["line"]));
        Assert.Equal((7, "late"), (obs.Errors.Single().Code, obs.Errors.Single().Message));
        Assert.Equal((2.5, 3.0, 4.0), (obs.Measurements["len"].Value, obs.Measurements["len"].Limits!.WarningHigh, obs.Measurements["len"].Limits!.CriticalHigh));
        Assert.Equal(("ok", "ABC", "http://127.0.0.1:9/a.png"), (obs.Classifications["cls"].Value, obs.Identifications["code"].Value, obs.Images["img"].Uri));
    }

    [Fact]
    public async Task ObservationQueriesKeepTheWindowsObservationsFilteredAndLimited()
    {
        var src = Guid.NewGuid().ToString();
        await Post(Obs(src, T0, 1, "a"), Obs(src, T0.AddSeconds(1), 2, "b"), Obs(src, T0.AddSeconds(2), 3, "c"), Obs(src, T0.AddHours(1), 4, "d"));
        // The first query asks only for len, capped at two. The second names no metrics and starts
        // at T0+2 s, so of the four posts only the one at T0+2 s falls in its window; the T0+1 h
        // one lies past T0+1 min.
        ObservationsQueryOptionsDto[] queries =
        [
            new() { SourceId = src, MetricIds = ["len"], TimeStart = T0, TimeEnd = T0.AddMinutes(1), FetchLimit = 2 },
            new() { SourceId = src, MetricIds = [], TimeStart = T0.AddSeconds(2), TimeEnd = T0.AddMinutes(1) },
        ];

        // Polls until the second result is non-empty, which shows the posts have been stored.
        var results = await Poll(async () => (await (await server.Post("/analytics/v1/observations/queries", queries))
            .Content.ReadFromJsonAsync<ObservationsQueryResultDto[]>(ServerFixture.Json))!, r => r[1].Series.Any());

        Assert.Equal(2, results.Length);
        // Observation queries return oldest first, unlike raw series, so the limit of two keeps
        // values 1 and 2.
        Assert.Equal([1.0, 2.0], results[0].Series.Select(o => o.Measurements["len"].Value!.Value));
        // A named metric list returns only those metrics, leaving classifications null. An empty
        // list returns every metric, as the second result's classification shows.
        Assert.All(results[0].Series, o => Assert.Null(o.Classifications));
        var last = Assert.Single(results[1].Series);
        Assert.Equal((3.0, "c"), (last.Measurements["len"].Value!.Value, last.Classifications["cls"].Value));
    }

    [Fact]
    public async Task ImageIsStreamedFromItsUriAnd404WithoutOne()
    {
        byte[] png = [0x89, 0x50, 0x4E, 0x47, 1, 2, 3];
        // A small local web app on an OS-chosen port (port 0) serves the bytes the server must
        // fetch from the observation's image URI.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var images = builder.Build();
        images.MapGet("/a.png", () => Results.Bytes(png, "image/png"));
        await images.StartAsync();

        var src = Guid.NewGuid().ToString();
        // The 123 ms offset makes the lookup depend on the stored timestamp keeping sub-second
        // precision; it is sent in round-trip "O" format.
        var t = T0.AddMilliseconds(123);
        await Post(Obs(src, t, img: images.Urls.First() + "/a.png"));

        var url = $"/analytics/v1/image?sourceId={src}&metricId=img&timestamp=";
        // Polls until the answer is no longer 404, since 404 is also returned while the
        // observation is not yet stored.
        var response = await Poll(() => server.Client.GetAsync(url + t.ToString("O")), r => r.StatusCode != HttpStatusCode.NotFound);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("image/png", response.Content.Headers.ContentType!.MediaType);
        Assert.Equal(png, await response.Content.ReadAsByteArrayAsync());
        Assert.Equal(HttpStatusCode.NotFound, (await server.Client.GetAsync(url + t.AddSeconds(1).ToString("O"))).StatusCode);

        // The same address with the scheme changed to http+psql must still yield the same bytes.
        await Post(Obs(src, t.AddSeconds(2), img: images.Urls.First().Replace("http:", "http+psql:") + "/a.png"));
        var psql = await Poll(() => server.Client.GetAsync(url + t.AddSeconds(2).ToString("O")), r => r.StatusCode != HttpStatusCode.NotFound);
        Assert.Equal(png, await psql.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task DataIsStillThereAfterRestart()
    {
        var src = Guid.NewGuid().ToString();
        var posted = Obs(src, T0, len: 7);
        await Post(posted);
        await PostEvents(src, T0);
        SelectedMetricOptionsDto[] metrics = [Metric("len", SelectedMetricType.Measurement), Metric("alarm", SelectedMetricType.Event)];
        // Waits until both points can be queried before restarting, so the test checks what
        // survives the restart rather than ingestion.
        await Query(src, T0, T0.AddSeconds(1), [1, 1], metrics);

        server.Restart();

        // After the restart, the same queries and the lookup by id must find the data.
        var series = await Query(src, T0, T0.AddSeconds(1), [1, 1], metrics);
        Assert.Equal(7.0, Assert.Single(((MeasurementTimeSeriesDto)series[0]).Data).Value.Value);
        Assert.Single(((EventTimeSeriesDto)series[1]).Data);
        Assert.Equal(posted.Id, (await server.Get<ObservationDto>($"/analytics/v1/observations/{posted.Id}")).Id);
    }
}
