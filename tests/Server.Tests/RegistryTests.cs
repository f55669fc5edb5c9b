/*
 * Checks the source registry the server builds from posted observations and from device messages
 * sent over the pipe. It also checks that devices, dashboards and monitors persist across a
 * restart. Device and Recipe build a protobuf edge message that describes a device and its
 * children. PollSource reads one source repeatedly until a check holds, because pipe messages are
 * not reflected at once. Each test uses new ids, so the registry's other contents don't matter,
 * except in the test that deletes all sources.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Cognex.Edge.Messages;
using Cognex.Edge.Messages.Status;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.DependencyInjection;
using Neutron.DataAccess;
using Neutron.Registry.Dto.v1;

namespace Server.Tests;

using static ServerFixture;

[Collection("server")]
public class RegistryTests(ServerFixture server)
{
    /// <summary>
    /// The N format gives 32 hex digits with no hyphens.
    /// </summary>
    private static string NewId() => Guid.NewGuid().ToString("N");

    /// <summary>
    /// Follows the data-input JSON shape: src carries the source, and read, derive and identify
    /// each hold one metric keyed by its id, with a value and meta. These become the measurement,
    /// classification and identification metrics checked below.
    /// </summary>
    private static object Observation(string sourceId) => new
    {
        timestamp = DateTime.UtcNow,
        src = new { id = sourceId, name = $"Press {sourceId}", sourceType = "press" },
        read = new { force = new { value = 1.5, meta = new { name = "Force", description = "Press force", unit = "kN" } } },
        derive = new { verdict = new { value = "ok", meta = new { name = "Verdict", description = "Part verdict", categories = new[] { "ok", "ng" } } } },
        identify = new { code = new { value = "A-1", meta = new { name = "Code", description = "Part code" } } },
    };

    private static EdgeModel Device(string id, params string[] children)
    {
        var model = new EdgeModel
        {
            Identity = new DeviceIdentity { UniqueId = id, Type = "camera", DefaultName = $"Camera {id}" },
            Capabilities = new EdgeCapabilities { Features = { new Feature { Type = FeatureType.HealthStatus } } },
        };
        // Children carry only a unique id and a type. With an empty children list, a later recipe
        // describes the device with no children.
        model.Children.AddRange(children.Select(child => new EdgeModel { Identity = new DeviceIdentity { UniqueId = child, Type = "lens" } }));
        return model;
    }

    /// <summary>
    /// The message's SourceId and the model's identity carry the same id.
    /// </summary>
    private static EdgeMessage Recipe(EdgeModel model) => new() { SourceId = model.Identity.UniqueId, Timestamp = Timestamp.FromDateTime(DateTime.UtcNow), EdgeModel = model };

    /// <summary>Polls GET /registry/v1/sources/{id} until the source passes the check (up to 5 s).</summary>
    private async Task<SourceNodeDto?> PollSource(string id, Func<SourceNodeDto, bool> check)
    {
        SourceNodeDto? node = null;
        // The loop gives up after 5 s even if the check never holds. It then returns the last node
        // read, or null after a failed response, and the caller's assertion fails.
        for (var end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end; await Task.Delay(100))
        {
            var response = await server.Client.GetAsync($"/registry/v1/sources/{id}");
            // A non-success response, such as 404 before the source exists, counts as no node, and
            // polling continues.
            node = response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<SourceNodeDto>(ServerFixture.Json) : null;
            if (node != null && check(node))
            {
                break;
            }
        }
        return node;
    }

    [Fact]
    public async Task SourcesShowPostedSourcesUnderTheRootWithTheirMetrics()
    {
        string a = NewId(), b = NewId();
        Assert.Equal(HttpStatusCode.Created, (await server.Post("/data-input/v1/observations", new[] { Observation(a), Observation(b) })).StatusCode);

        // The root is a system node whose children include the posted sources, alongside any left
        // by other tests.
        var root = await server.Get<SourceNodeDto>("/registry/v1/sources");

        Assert.Equal("system", root.SourceType);
        var source = Assert.Single(root.Children, child => child.Id == a);
        Assert.Contains(root.Children, child => child.Id == b);
        Assert.Equal(($"Press {a}", "press"), (source.Name, source.SourceType));
        Assert.InRange(source.TimeSinceLastUpdate!.Value, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        // The expected resolutions come from the server's own data access layer, so the test
        // follows whatever it supports for each metric type.
        var resolutions = server.Factory.Services.GetRequiredService<IDataAccessLayer>().GetSupportedResolutions();
        var metrics = source.Metrics.ToDictionary(m => m.Id);
        Assert.Equal(3, metrics.Count);
        // Assert.Equivalent compares only the members of the expected object, so other fields of
        // the metric are not checked.
        Assert.Equivalent(new { Type = MetricInfoType.Measurement, Resolutions = resolutions.Measurements, Name = "Force", Description = "Press force" }, metrics["force"]);
        Assert.Equivalent(new { Type = MetricInfoType.Classification, Resolutions = resolutions.Classifications, Name = "Verdict", Description = "Part verdict", Categories = new[] { "ok", "ng" } }, metrics["verdict"]);
        Assert.Equivalent(new { Type = MetricInfoType.Identification, Resolutions = resolutions.Identifications, Name = "Code", Description = "Part code" }, metrics["code"]);

        var one = await server.Get<SourceNodeDto>($"/registry/v1/sources/{b}");
        Assert.Equal((b, 3), (one.Id, one.Metrics.Count()));
        // An id that was never posted gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await server.Client.GetAsync($"/registry/v1/sources/{NewId()}")).StatusCode);
    }

    [Fact]
    public async Task DeleteRemovesOneSourceOr404AndDeleteAllLeavesTheRoot()
    {
        string a = NewId(), b = NewId();
        await server.Post("/data-input/v1/observations", new[] { Observation(a), Observation(b) });
        var rootId = (await server.Get<SourceNodeDto>("/registry/v1/sources")).Id;

        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync($"/registry/v1/sources/{a}")).StatusCode);
        var children = (await server.Get<SourceNodeDto>("/registry/v1/sources")).Children.Select(c => c.Id).ToArray();
        Assert.DoesNotContain(a, children);
        Assert.Contains(b, children);
        // A second delete of the same source gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await server.Client.DeleteAsync($"/registry/v1/sources/{a}")).StatusCode);

        // Deleting the whole collection removes every source but keeps the root with the same id.
        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync("/registry/v1/sources")).StatusCode);
        var root = await server.Get<SourceNodeDto>("/registry/v1/sources");
        Assert.Equal(rootId, root.Id);
        Assert.Empty(root.Children);
    }

    [Fact]
    public async Task PipeRecipeShowsDeviceChildAndHealthMetricsAndALaterRecipeDropsTheChild()
    {
        string device = NewId(), lens = NewId();
        await SendToPipe(Recipe(Device(device, lens)));

        // Waits for the child to appear, which shows the recipe has been applied.
        var node = await PollSource(device, n => n.Children.Any());
        Assert.Equal(lens, Assert.Single(node!.Children).Id);
        Assert.Contains(device, (await server.Get<SourceNodeDto>("/registry/v1/sources")).Children.Select(c => c.Id));
        // No heartbeat yet: every health metric is offered.
        Assert.Equal(4, node.Metrics.Count());

        var cpuOnly = new Heartbeat { Status = new DeviceStatus { ResourceUtilization = new DeviceResourceUtilization { Cpu = new CpuInfo { PercentUsed = 12 } } } };
        // A recipe without children is sent first, then a heartbeat that reports only CPU usage.
        await SendToPipe(Recipe(Device(device)), new EdgeMessage { SourceId = device, Timestamp = Timestamp.FromDateTime(DateTime.UtcNow), Heartbeat = cpuOnly });

        // After the heartbeat the source offers only the CPU load metric, and the childless recipe
        // has removed the lens.
        node = await PollSource(device, n => !n.Children.Any() && n.Metrics.Count() == 1);
        Assert.Equal(["edge/cpuLoad"], node!.Metrics.Select(m => m.Id));
        Assert.Empty(node.Children);
        // The dropped child is gone from the registry as well, so deleting it gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await server.Client.DeleteAsync($"/registry/v1/sources/{lens}")).StatusCode);
    }

    /// <summary>
    /// Jobs 20, 21 and 22 across a restart, sharing one: a device recipe from the pipe (saved by RegistryService on its
    /// one-minute tick, hence the one long wait), a dashboard with widgets and arbitrary JSON, two monitors; and, with
    /// DashboardsAutoBackupDirectory set at the restart, DELETE of all dashboards removes earlier backup folders.
    /// </summary>
    [Fact]
    public async Task DeviceDashboardAndMonitorsAreKeptAcrossARestart()
    {
        string device = NewId(), lens = NewId(), consumer = NewId();
        await SendToPipe(Recipe(Device(device, lens)));
        Assert.NotNull(await PollSource(device, n => n.Children.Any()));

        // Nested objects, a mixed array with a null, and strings check that arbitrary JSON
        // survives unchanged.
        var properties = JsonNode.Parse("""{"layout":{"columns":3,"dense":true},"tags":["a",1,2.5,null],"title":"Line 1"}""");
        var widget = JsonNode.Parse("""{"type":"gauge","data":{"metric":"force","limits":[0,10]},"properties":{"color":"#f00"}}""")!;
        var created = await (await server.Post("/dashboard-store/v1/dashboards", new { consumerId = consumer, name = "Kept", widgets = new[] { widget }, properties }))
            .Content.ReadFromJsonAsync<JsonObject>();
        // Monitor dashboards use a different consumer id. The later per-consumer query then
        // returns only the one dashboard created above, even though monitor dashboards also appear
        // in the store.
        var monitors = new[] { NewId(), NewId() }.Select(name => new JsonObject { ["id"] = Guid.NewGuid(), ["consumerId"] = $"{consumer}-hmi", ["name"] = name }).ToArray();
        Assert.Equal(HttpStatusCode.OK, (await server.Client.PutAsJsonAsync("/operator-hmi/v1/monitors", monitors.Select(d => new { window = new { dashboard = d } }))).StatusCode);

        var backups = Directory.CreateDirectory(Path.Combine(server.Folder, "backups"));
        // One folder is named like a dashboard backup and one is not; only the former should be
        // removed.
        var oldBackup = backups.CreateSubdirectory("dashboards-backup-1");
        var other = backups.CreateSubdirectory("other");

        await Task.Delay(TimeSpan.FromSeconds(61));
        // Set only for the restart and cleared in finally, so the restarted host sees it while
        // starting and later hosts do not.
        Environment.SetEnvironmentVariable("DashboardsAutoBackupDirectory", backups.FullName);
        try
        {
            server.Restart();
        }
        finally
        {
            Environment.SetEnvironmentVariable("DashboardsAutoBackupDirectory", null);
        }

        var node = await server.Get<SourceNodeDto>($"/registry/v1/sources/{device}");
        Assert.Equal(($"Camera {device}", lens), (node.Name, Assert.Single(node.Children).Id));

        var kept = Assert.Single(await server.Get<JsonArray>($"/dashboard-store/v1/dashboards?consumerId={consumer}"))!;
        // The dashboard read after the restart must equal the POST response in full, id included.
        Assert.True(JsonNode.DeepEquals(created, kept), kept.ToJsonString());
        Assert.True(JsonNode.DeepEquals(properties, kept["properties"]), kept.ToJsonString());
        var keptWidget = Assert.Single(kept["widgets"]!.AsArray())!;
        Assert.True(JsonNode.DeepEquals(widget["data"], keptWidget["data"]) && JsonNode.DeepEquals(widget["properties"], keptWidget["properties"]), keptWidget.ToJsonString());

        var monitorsAfter = await server.Get<JsonArray>("/operator-hmi/v1/monitors");
        Assert.Equal(monitors.Select(d => d["name"]!.GetValue<string>()), monitorsAfter.Select(m => m!["window"]!["dashboard"]!["name"]!.GetValue<string>()));
        Assert.All(monitorsAfter, m => Assert.False(m!["isConnected"]!.GetValue<bool>()));

        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync("/dashboard-store/v1/dashboards")).StatusCode);
        // Deleting all dashboards removed the older backup folder but left the unrelated one.
        Assert.False(Directory.Exists(oldBackup.FullName));
        Assert.True(Directory.Exists(other.FullName));
        Assert.Empty(await server.Get<JsonArray>($"/dashboard-store/v1/dashboards?consumerId={consumer}"));
        // The backup folder is removed as cleanup, and deleting all dashboards must still answer
        // 200 once the configured directory no longer exists.
        backups.Delete(true);
        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync("/dashboard-store/v1/dashboards")).StatusCode);
    }
}
