/*
 * Exercises the monitor endpoint against the shared server. Monitors are replaced by a PUT of an
 * array of window-wrapped dashboards and read back by GET. A named-pipe client is checked to
 * receive a call after each PUT. Dashboard builds a new dashboard with a fresh id on every call,
 * and Put wraps each argument as {window:{dashboard}}, so a null argument sends a monitor without
 * a dashboard. The tests share one server through the collection, so each uses unique names and
 * asserts only on what it has just written.
 */
using System.IO.Pipes;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Server.Tests;

[Collection("server")]
public class OperatorHmiTests(ServerFixture server)
{
    private const string Monitors = "/operator-hmi/v1/monitors";

    private static JsonObject Dashboard(string name) => new()
    {
        ["id"] = Guid.NewGuid(),
        ["consumerId"] = "operator-hmi",
        ["name"] = name,
        ["widgets"] = JsonNode.Parse("""[{"id":"6f9619ff-8b86-d011-b42d-00c04fc964ff","type":"gauge","data":{"metric":"force"},"properties":{"max":10}}]"""),
        ["properties"] = new JsonObject { ["background"] = "#000" },
    };

    /// <summary>
    /// Each argument becomes one monitor, and the body is the whole monitor list, so a later Put
    /// replaces what an earlier one stored.
    /// </summary>
    private Task<HttpResponseMessage> Put(params JsonNode?[] dashboards) =>
        server.Client.PutAsJsonAsync(Monitors, dashboards.Select(dashboard => new { window = new { dashboard } }));

    [Fact]
    public async Task PutMonitorsThenGetAnswersThemWithTheirDashboards()
    {
        JsonObject left = Dashboard($"left {Guid.NewGuid()}"), right = Dashboard($"right {Guid.NewGuid()}");

        Assert.Equal(HttpStatusCode.OK, (await Put(left, right)).StatusCode);

        var monitors = await server.Get<JsonArray>(Monitors);
        Assert.Equal(2, monitors.Count);
        foreach (var (sent, got) in new[] { left, right }.Zip(monitors))
        {
            Assert.False(got!["isConnected"]!.GetValue<bool>());
            Assert.True(JsonNode.DeepEquals(sent, got["window"]!["dashboard"]), got.ToJsonString());
        }
        // Each monitor's dashboard is in the dashboard store too.
        Assert.Contains(left["name"]!.GetValue<string>(), (await server.Get<JsonArray>("/dashboard-store/v1/dashboards?consumerId=operator-hmi")).Select(d => d!["name"]!.GetValue<string>()));
    }

    [Fact]
    public async Task MonitorWithoutADashboardGives400AndChangesNothing()
    {
        var kept = Dashboard($"kept {Guid.NewGuid()}");
        await Put(kept);

        // The second monitor is null, so the whole request is refused; the Single below shows the
        // first, valid monitor was not stored either.
        Assert.Equal(HttpStatusCode.BadRequest, (await Put(Dashboard("new"), null)).StatusCode);

        var monitor = Assert.Single(await server.Get<JsonArray>(Monitors))!;
        Assert.Equal(kept["name"]!.GetValue<string>(), monitor["window"]!["dashboard"]!["name"]!.GetValue<string>());
    }

    [Fact]
    public async Task PipeClientIsCalledAfterEachPutAndANewClientIsTakenAfterOneLeaves()
    {
        // Two clients in turn; the second checks that a new connection is accepted once the first
        // has disposed its pipe.
        for (var client = 0; client < 2; client++)
        {
            // Once a client has left, the server makes the pipe anew; a client that comes before that is dropped.
            await Task.Delay(client * 500);
            await using var pipe = new NamedPipeClientStream(".", "operatorhmi-monitor-pipe", PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(5000);
            using var reader = new StreamReader(pipe);

            for (var put = 0; put < 2; put++)
            {
                // The server marks the client connected just after the connect returns: PUT again until a call comes.
                var line = reader.ReadLineAsync();
                // Up to 10 PUTs, each followed by a wait of at most 500 ms, so a missing call
                // fails after about 5 s instead of hanging.
                for (var attempt = 0; attempt < 10 && !line.IsCompleted; attempt++)
                {
                    Assert.Equal(HttpStatusCode.OK, (await Put(Dashboard($"pipe {Guid.NewGuid()}"))).StatusCode);
                    await Task.WhenAny(line, Task.Delay(500));
                }

                // Each call arrives as one JSON line naming the handler, with an empty parameter
                // list.
                var call = JsonNode.Parse((await line.WaitAsync(TimeSpan.FromSeconds(1)))!)!;
                Assert.Equal("OnNewMonitorDeploymentHandler", call["methodName"]!.GetValue<string>());
                Assert.Empty(call["parameters"]!.AsArray());
            }
        }
    }
}
