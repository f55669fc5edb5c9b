/*
 * Tests every way data enters the server and checks it by reading it back. The inputs are JSON
 * observations and events over the REST and legacy historian routes, and protobuf EdgeMessages
 * written to the pipe: triggers, recipes, sync events and heartbeats. Device connections are also
 * covered, which the server opens over WebSocket and server-sent events to small Kestrel apps
 * started in the test. Results may appear after a request returns, so reads go through Poll until
 * their condition holds. Each test works on a new source id, so queries return only what that test
 * sent.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Events;
using Cognex.Edge.Messages.Status;
using Cognex.Edge.Messages.Sync;
using Cognex.Edge.Messages.Trigger;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Neutron.Query.Dto.v1;

namespace Server.Tests;

using static ServerFixture;

[Collection("server")]
public class DataInputTests(ServerFixture server)
{
    /// <summary>
    /// "src-" plus 32 hex digits without hyphens ("N" format) gives a source id that no other test
    /// uses.
    /// </summary>
    private static string NewSource() => "src-" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Builds one observation as JSON, with the source under "src" and a single "width" measurement
    /// whose limits are warningHigh 4 and criticalHigh 5. Without an id, a new GUID is used.
    /// </summary>
    private static object Observation(string sourceId, Guid? id = null, double value = 1) => new
    {
        id = id ?? Guid.NewGuid(),
        timestamp = DateTime.UtcNow,
        src = new { id = sourceId },
        read = new Dictionary<string, object> { ["width"] = new { value, limits = new { warningHigh = 4, criticalHigh = 5 } } },
    };

    /// <summary>
    /// Queries a two-day window around now for one source with no metric filter, and polls until at
    /// least count observations come back. The request holds one query, so only the first result is
    /// read.
    /// </summary>
    private async Task<ObservationDto[]> Observations(string sourceId, int count = 1) => await Poll(async () =>
    {
        var response = await server.Post("/analytics/v1/observations/queries", new[]
        {
            new { sourceId, metricIds = Array.Empty<string>(), timeStart = DateTime.UtcNow.AddDays(-1), timeEnd = DateTime.UtcNow.AddDays(1) },
        });
        var results = await response.Content.ReadFromJsonAsync<ObservationsQueryResultDto[]>(ServerFixture.Json);
        return results![0].Series.ToArray();
    }, series => series.Length >= count);

    /// <summary>
    /// Asks for the raw data of the event metric named by type, and polls until any message is
    /// there.
    /// </summary>
    private async Task<string[]> EventMessages(string sourceId, string type) => await Poll(async () =>
    {
        var response = await server.Post("/analytics/v1/queries", new
        {
            sourceIds = new[] { sourceId },
            metrics = new[] { new { metric = type, metricType = "Event", resolution = "RAW" } },
            timeStart = DateTime.UtcNow.AddDays(-1),
            timeEnd = DateTime.UtcNow.AddDays(1),
        });
        var series = JsonNode.Parse(await response.Content.ReadAsStringAsync())!.AsArray();
        return series[0]!["data"]!.AsArray().Select(point => (string)point!["value"]!["message"]!).ToArray();
    }, messages => messages.Length > 0);

    /// <summary>
    /// A source not yet in the registry yields an empty object, so done sees no fields and polling
    /// goes on.
    /// </summary>
    private async Task<JsonNode> Source(string id, Func<JsonNode, bool> done) =>
        await Poll(async () => JsonNode.Parse(await server.Client.GetStringAsync("/registry/v1/sources"))!["children"]!
            .AsArray().FirstOrDefault(child => (string)child!["id"]! == id) ?? new JsonObject(), done);

    [Fact]
    public async Task OneObservationGives201WithLocationAndIsRecordedWithItsLimits()
    {
        var source = NewSource();
        var id = Guid.NewGuid();

        var response = await server.Post("/data-input/v1/observations", new[] { Observation(source, id, 3.5) });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // The 201 Location header names the observation's own id.
        Assert.Contains(id.ToString(), response.Headers.Location!.ToString());
        var observation = Assert.Single(await Observations(source));
        Assert.Equal(id, observation.Id);
        Assert.Equal(3.5, observation.Measurements["width"].Value);
        // The limits sent with the measurement are stored with it, not only the value.
        Assert.Equal(5, observation.Measurements["width"].Limits!.CriticalHigh);
        // The source must also be registered with "width" among its metrics.
        Assert.Contains("width", (await Source(source, s => s["metrics"] is not null))["metrics"]!.AsArray().Select(m => (string)m!["id"]!));
    }

    [Theory]
    [InlineData("/data-input/v1/observations")]
    [InlineData("/data-input/v1/observations/historical")]
    public async Task SeveralObservationsGive201AndAreAllRecorded(string route)
    {
        var source = NewSource();

        var response = await server.Post(route, new[] { Observation(source), Observation(source) });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // Both routes accept the same array, and the poll waits until both observations are there.
        Assert.Equal(2, (await Observations(source, 2)).Length);
    }

    [Theory]
    [InlineData("/data-input/v1/observations", "You send an empty observations array.")]
    [InlineData("/data-input/v1/observations/historical", "You send an empty observations array.")]
    [InlineData("/v1/historian/batch/results", "required one of 'observation', 'observations' argument")]
    public async Task NoObservationsGive400WithTheMessage(string route, string message)
    {
        var response = await server.Post(route, Array.Empty<object>());

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains(message, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task AnEmptySourceIdRefusesTheWholeBatch()
    {
        var source = NewSource();
        var refused = Guid.NewGuid();

        // The second observation has an empty source id. The first one is valid but must not be
        // recorded either.
        var response = await server.Post("/data-input/v1/observations", new[] { Observation(source, refused), Observation("") });

        // Nothing turns the validator's ValidationException into 400, so it is answered 500.
        Assert.False(response.IsSuccessStatusCode);
        // Recorded in order: once a later observation is there, the refused one would be too.
        Assert.Equal(HttpStatusCode.Created, (await server.Post("/data-input/v1/observations", new[] { Observation(source) })).StatusCode);
        // The poll returns once the later observation is in, and the refused id must be absent
        // from what it returns.
        Assert.DoesNotContain(refused, (await Observations(source)).Select(o => o.Id));
    }

    [Fact]
    public async Task EventsAreRecorded()
    {
        var source = NewSource();

        // Events name their source under "sourceInfo", where observations use "src".
        var response = await server.Post("/data-input/v1/events", new[]
        {
            new { id = Guid.NewGuid(), timestamp = DateTime.UtcNow, sourceInfo = new { id = source }, type = "door", message = "opened" },
        });

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        // The event type is queried as the metric, and only the message that was sent comes back.
        Assert.Equal(new[] { "opened" }, await EventMessages(source, "door"));
    }

    [Fact]
    public async Task LegacyResultsAndBatchesAreRecorded()
    {
        var source = NewSource();
        var single = Guid.NewGuid();
        var batchOfOne = Guid.NewGuid();

        // The single-result route takes one object, not an array.
        var one = await server.Post("/v1/historian/results", Observation(source, single));
        var batch = await server.Post("/v1/historian/batch/results", new[] { Observation(source, batchOfOne) });
        var several = await server.Post("/v1/historian/batch/results", new[] { Observation(source), Observation(source) });

        Assert.Equal(HttpStatusCode.Created, one.StatusCode);
        Assert.Contains(single.ToString(), one.Headers.Location!.ToString());
        Assert.Equal(HttpStatusCode.Created, batch.StatusCode);
        Assert.Contains(batchOfOne.ToString(), batch.Headers.Location!.ToString());
        Assert.Equal(HttpStatusCode.Created, several.StatusCode);
        // One, plus one, plus two observations, all under the same source, make four.
        Assert.Equal(4, (await Observations(source, 4)).Length);
    }

    /// <summary>
    /// Builds a trigger with one 12 ms acquisition carrying an image URL and one failed inspection
    /// result. The result holds a "Width" measurement of 4.2 with critical 5 and a "PartCode"
    /// identification of "A1".
    /// </summary>
    private static EdgeMessage TriggerMessage(string sourceId, Guid id) => new()
    {
        SourceId = sourceId,
        Timestamp = Timestamp.FromDateTime(DateTime.UtcNow),
        Trigger = new Trigger
        {
            Id = id.ToString(),
            TriggerStart = Timestamp.FromDateTime(DateTime.UtcNow),
            Acquisitions = { new Acquisition { Duration = Duration.FromTimeSpan(TimeSpan.FromMilliseconds(12)), ImageUrl = "http://camera/1.png" } },
            Results =
            {
                new Result
                {
                    Type = ResultType.Inspection,
                    Status = ResultStatus.Fail,
                    ProcessingTime = new ResultProcessingTime { Duration = Duration.FromTimeSpan(TimeSpan.FromMilliseconds(30)) },
                    Metrics =
                    {
                        ["Width"] = new Metric { Measurement = new Cognex.Edge.Messages.Trigger.MeasurementValue { Value = 4.2, CriticalHigh = 5 } },
                        ["PartCode"] = new Metric { Identification = new Cognex.Edge.Messages.Trigger.IdentificationValue { Identifier = "A1" } },
                    },
                },
            },
        },
    };

    /// <summary>
    /// Builds an event notification carrying a single entry of the given type and message.
    /// </summary>
    private static EdgeMessage EventsMessage(string sourceId, string type, string message) => new()
    {
        SourceId = sourceId,
        Timestamp = Timestamp.FromDateTime(DateTime.UtcNow),
        EventNotification = new EventNotification { Entries = { new EventEntry { Timestamp = Timestamp.FromDateTime(DateTime.UtcNow), Type = type, Message = message } } },
    };

    [Fact]
    public async Task ATriggerWrittenToThePipeBecomesAnObservation()
    {
        var source = NewSource();
        var id = Guid.NewGuid();

        // SendToPipe comes from ServerFixture through the static using.
        await SendToPipe(TriggerMessage(source, id));

        // Getting the observation by id fails until the trigger is recorded, so the request is
        // polled until it succeeds.
        var response = await Poll(() => server.Client.GetAsync($"/analytics/v1/observations/{id}"), r => r.IsSuccessStatusCode);
        var observation = (await response.Content.ReadFromJsonAsync<ObservationDto>(ServerFixture.Json))!;
        Assert.Equal(source, observation.SourceInfo.Id);
        // Metric names arrive with their first letter lowercased: "Width" is read as "width" and
        // "PartCode" as "partCode".
        Assert.Equal(4.2, observation.Measurements["width"].Value);
        Assert.Equal(5, observation.Measurements["width"].Limits!.CriticalHigh);
        Assert.Equal("A1", observation.Identifications["partCode"].Value);
        // The result's Fail status is stored as the AcquisitionStatus classification, and the
        // acquisition's URL as the "Image" image.
        Assert.Equal("Fail", observation.Classifications["AcquisitionStatus"].Value);
        Assert.Equal("http://camera/1.png", observation.Images["Image"].Uri);

        // A trigger that fails validation is not lost silently: the failure is logged.
        await SendToPipe(TriggerMessage("", Guid.NewGuid()));
        // server.Log is polled as text until the failure line appears.
        Assert.Contains("Failed to process trigger of", await Poll(server.Log, text => text.Contains("Failed to process trigger of")));
    }

    /// <summary>
    /// Builds a recipe: a camera device with one child whose id adds "-tool", a "_internalValues"
    /// sync value whose "_anames" field holds the name, and the given capability features. The $$
    /// raw string takes {{name}} as the interpolation, so the single JSON braces stay literal.
    /// </summary>
    private static EdgeMessage Recipe(string id, string name, params FeatureType[] features) => new()
    {
        SourceId = id,
        Timestamp = Timestamp.FromDateTime(DateTime.UtcNow),
        EdgeModel = new EdgeModel
        {
            Identity = new DeviceIdentity { UniqueId = id, Type = "camera" },
            Children = { new EdgeModel { Identity = new DeviceIdentity { UniqueId = id + "-tool", Type = "tool" } } },
            Data = { new SyncData { SyncKey = "_internalValues", InitialValue = new SyncValue { JsonValue = ByteString.CopyFromUtf8($$"""{"_anames":"{{name}}"}""") } } },
            Capabilities = new EdgeCapabilities { Features = { features.Select(type => new Feature { Type = type }) } },
        },
    };

    [Fact]
    public async Task ARecipeMakesTheDeviceTreeAndASyncEventUpdatesItsValues()
    {
        var device = NewSource();

        await SendToPipe(Recipe(device, "Line A"));
        // Waits until the device tree, children included, is registered before the sync event is
        // sent.
        var made = await Source(device, s => s["children"] is not null);
        await SendToPipe(new EdgeMessage
        {
            SourceId = device,
            Timestamp = Timestamp.FromDateTime(DateTime.UtcNow),
            SyncEvent = new SyncEvent { Changes = { new ValueChange { SyncKey = "_internalValues", Timestamp = Timestamp.FromDateTime(DateTime.UtcNow), Value = new SyncValue { JsonValue = ByteString.CopyFromUtf8("""{"_anames":"Line B"}""") } } } },
        });
        // The sync event changes the same sync key, so the source's name becomes "Line B", and
        // polling waits for that.
        var synced = await Source(device, s => (string?)s["name"] == "Line B");

        Assert.Equal("Line A", (string?)made["name"]);
        Assert.Equal("camera", (string?)made["sourceType"]);
        // The child is listed under the device with the id the recipe gave it.
        Assert.Equal(device + "-tool", (string?)Assert.Single(made["children"]!.AsArray())!["id"]);
        Assert.Equal("Line B", (string?)synced["name"]);
    }

    [Fact]
    public async Task AHeartbeatUpdatesTheRegistryAndRecordsTelemetry()
    {
        var device = NewSource();
        // The HealthStatus feature makes the device advertise its health metrics.
        await SendToPipe(Recipe(device, "Cell", FeatureType.HealthStatus));
        // Before any heartbeat every health metric is advertised.
        Assert.Equal(4, (await Source(device, s => s["metrics"]?.AsArray().Count == 4))["metrics"]!.AsArray().Count);

        await SendToPipe(new EdgeMessage
        {
            SourceId = device,
            Timestamp = Timestamp.FromDateTime(DateTime.UtcNow),
            Heartbeat = new Heartbeat { Status = new DeviceStatus { ResourceUtilization = new DeviceResourceUtilization { Cpu = new CpuInfo { PercentUsed = 37.5 },
                // 1024 of 2048 MB and 1 of 4 GB: 2048 of 6144 MB in all.
                Disks = { new DiskInfo { IsValidMb = true, UsedMb = 1024, TotalMb = 2048 }, new DiskInfo { UsedGb = 1, TotalGb = 4 } } } } },
        });

        // After the heartbeat only the two reported metrics remain: CPU load and disk.
        var source = await Source(device, s => s["metrics"]?.AsArray().Count == 2);
        Assert.Contains("edge/cpuLoad", source["metrics"]!.AsArray().Select(m => (string?)m!["id"]));
        var measurements = Assert.Single(await Observations(device)).Measurements;
        Assert.Equal(37.5, measurements["edge/cpuLoad"].Value);
        // The disk metric is found as the one that is not CPU load. Since 2048 of 6144 is one
        // third, its value is 100/3 percent, compared to six decimal places.
        Assert.Equal(100.0 / 3, measurements.Single(m => m.Key != "edge/cpuLoad").Value.Value!.Value, 6);
    }

    // A device on 127.0.0.1 at a free port, served by Kestrel.
    private static async Task<(WebApplication App, string Address)> StartDevice(Action<WebApplication> map)
    {
        // Port 0 lets the operating system pick a free port, and app.Urls gives the bound address
        // once the app has started.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var app = builder.Build();
        // This is needed before AcceptWebSocketAsync can accept an upgrade.
        app.UseWebSockets();
        map(app);
        await app.StartAsync();
        return (app, app.Urls.First());
    }

    /// <summary>
    /// Returns the URIs of the connections the server currently holds.
    /// </summary>
    private async Task<string[]> Connections() =>
        (await server.Get<JsonArray>("/data-input/v1/connections")).Select(c => (string)c!["uri"]!).ToArray();

    [Fact]
    public async Task AWebSocketDeviceIsConnectedListedAndClosed()
    {
        var source = NewSource();
        var id = Guid.NewGuid();
        // Completed when the device's handler ends, which shows that the server's side of the
        // socket is gone.
        var closed = new TaskCompletionSource();
        var (device, address) = await StartDevice(app => app.Map("/edge", async (HttpContext context) =>
        {
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            // The device sends the trigger as one binary frame as soon as the socket is accepted.
            await socket.SendAsync(TriggerMessage(source, id).ToByteArray(), WebSocketMessageType.Binary, true, default);
            try
            {
                // Blocks until the server sends a frame or closes, so a disconnect from the server
                // side ends this wait. The finally marks the device closed even if the receive
                // throws.
                await socket.ReceiveAsync(new byte[1024], context.RequestAborted);
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, default);
            }
            finally
            {
                closed.TrySetResult();
            }
        }));
        // Stops and disposes the device app when the test ends.
        await using var _ = device;
        // Uses the same host and port with the ws scheme and the /edge path mapped above.
        var uri = address.Replace("http://", "ws://") + "/edge";

        var connect = await server.Post("/data-input/v1/connections", new { uri });
        // Connecting to a URI that is already connected is refused with 400, as checked below.
        var duplicate = await server.Post("/data-input/v1/connections", new { uri });
        var listed = await Connections();
        var observation = Assert.Single(await Observations(source));
        // The URI is escaped so its colons and slashes fit in one path segment.
        var disconnect = await server.Client.DeleteAsync("/data-input/v1/connections/" + Uri.EscapeDataString(uri));
        // Throws a TimeoutException if the device does not see the disconnect within 5 seconds.
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.Equal(HttpStatusCode.OK, connect.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, duplicate.StatusCode);
        Assert.Contains(uri, listed);
        Assert.Equal(id, observation.Id);
        Assert.Equal(HttpStatusCode.OK, disconnect.StatusCode);
        // Removal from the list may lag behind the delete, so it is polled.
        Assert.DoesNotContain(uri, await Poll(Connections, list => !list.Contains(uri)));
    }

    [Fact]
    public async Task AServerSentEventsDeviceIsConnectedListedAndClosed()
    {
        var source = NewSource();
        var closed = new TaskCompletionSource();
        var (device, address) = await StartDevice(app => app.MapGet("/events", async (HttpContext context) =>
        {
            // Marks the response as a server-sent events stream.
            context.Response.ContentType = "text/event-stream";
            // An event of another type than "message" is dropped; the one after it is processed.
            await context.Response.WriteAsync($"event: ping\ndata: {Convert.ToBase64String(EventsMessage(source, "door", "ignored").ToByteArray())}\n\n");
            await context.Response.WriteAsync($"event: message\ndata: {Convert.ToBase64String(EventsMessage(source, "door", "opened").ToByteArray())}\n\n");
            // Flushes so both events reach the server while the handler keeps the response open.
            await context.Response.Body.FlushAsync();
            // Holds the stream open until the server drops the request. ContinueWith also runs on
            // the cancellation, so closed is set then.
            await Task.Delay(Timeout.Infinite, context.RequestAborted).ContinueWith(_ => closed.TrySetResult());
        }));
        await using var _ = device;
        // Server-sent events use the plain http address.
        var uri = address + "/events";

        var connect = await server.Post("/data-input/v1/connections", new { uri });
        var messages = await EventMessages(source, "door");
        var listed = await Connections();
        var disconnect = await server.Client.DeleteAsync("/data-input/v1/connections/" + Uri.EscapeDataString(uri));
        await closed.Task.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.Equal(HttpStatusCode.OK, connect.StatusCode);
        Assert.Equal(new[] { "opened" }, messages);
        Assert.Contains(uri, listed);
        Assert.Equal(HttpStatusCode.OK, disconnect.StatusCode);
        Assert.DoesNotContain(uri, await Connections());
    }

    [Fact]
    public async Task AnUnknownOrUnreachableUriGives400()
    {
        // Nothing is expected to listen on loopback port 1, so the connect fails.
        var unreachable = "ws://127.0.0.1:1/edge";

        // Disconnecting a URI that was never connected is refused with 400.
        var disconnect = await server.Client.DeleteAsync("/data-input/v1/connections/" + Uri.EscapeDataString("ws://127.0.0.1:2/none"));
        var connect = await server.Post("/data-input/v1/connections", new { uri = unreachable });
        // A string that does not parse as a URI is refused as well.
        var invalid = await server.Post("/data-input/v1/connections", new { uri = "not a uri" });

        Assert.Equal(HttpStatusCode.BadRequest, disconnect.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, connect.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
        // A failed connect must not leave an entry in the list.
        Assert.DoesNotContain(unreachable, await Connections());
    }
}
