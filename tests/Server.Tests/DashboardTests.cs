/*
 * Exercises the dashboard store's HTTP API through the shared server fixture: create, list by
 * consumer, update, delete one and delete all, plus duplicate-name handling and input checks. Each
 * test uses a fresh GUID as its consumer id, so a listing holds only that test's own dashboards.
 * Tests in the "server" collection run one at a time, which keeps the delete-all test from
 * clearing another test's data mid-run.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Server.Tests;

[Collection("server")]
public class DashboardTests(ServerFixture server)
{
    private const string Dashboards = "/dashboard-store/v1/dashboards";

    /// <summary>
    /// Posts the body and fails the test unless the answer is 200, then returns the created
    /// dashboard as the server sent it.
    /// </summary>
    private async Task<JsonObject> Create(object options)
    {
        var response = await server.Post(Dashboards, options);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!;
    }

    private async Task<JsonArray> ListOf(string consumer) => await server.Get<JsonArray>($"{Dashboards}?consumerId={consumer}");

    [Fact]
    public async Task DashboardIsCreatedListedUpdatedAndDeleted()
    {
        var consumer = Guid.NewGuid().ToString();
        // Nested objects, arrays and a grid that mixes numbers with a string check that widget and
        // dashboard properties are stored as given and come back unchanged.
        var widget = JsonNode.Parse("""{"type":"trend","data":{"metrics":["force","speed"],"span":{"minutes":15}},"properties":{"title":"Force","visible":true}}""")!;
        var properties = JsonNode.Parse("""{"theme":{"dark":false,"accent":"#0a0"},"grid":[[1,2],[3.5,"x"]]}""");

        // The name has spaces at both ends, and the server returns it trimmed as "Line A".
        var created = await Create(new { consumerId = consumer, name = " Line A ", widgets = new[] { widget }, properties, version = "3" });

        Assert.Equal("Line A", created["name"]!.GetValue<string>());
        var createdWidget = created["widgets"]!.AsArray().Single()!;
        // The widget was sent without an id, so the server assigns one.
        Assert.NotEqual(Guid.Empty, createdWidget["id"]!.GetValue<Guid>());
        Assert.True(JsonNode.DeepEquals(widget["data"], createdWidget["data"]) && JsonNode.DeepEquals(widget["properties"], createdWidget["properties"]));
        Assert.True(JsonNode.DeepEquals(properties, created["properties"]));
        // The listing must equal the created object exactly, and the listing itself is printed as
        // the failure message.
        Assert.True(JsonNode.DeepEquals(created, Assert.Single(await ListOf(consumer))), (await ListOf(consumer)).ToJsonString());

        // Starting from a deep copy keeps the dashboard id and the first widget's id, so the PUT
        // updates the existing dashboard instead of adding one.
        var update = created.DeepClone().AsObject();
        update["name"] = "Line B";
        update["properties"]!["theme"]!["dark"] = true;
        // This widget has no id. The checks below show the server gives it one while the first
        // widget keeps its own.
        update["widgets"]!.AsArray().Add(JsonNode.Parse("""{"type":"text","data":{},"properties":{}}"""));
        var updated = await (await server.Client.PutAsJsonAsync(Dashboards, update)).Content.ReadFromJsonAsync<JsonObject>();

        var listed = Assert.Single(await ListOf(consumer))!;
        Assert.True(JsonNode.DeepEquals(updated, listed), listed.ToJsonString());
        Assert.Equal("Line B", listed["name"]!.GetValue<string>());
        Assert.True(listed["properties"]!["theme"]!["dark"]!.GetValue<bool>());
        var widgetIds = listed["widgets"]!.AsArray().Select(w => w!["id"]!.GetValue<Guid>()).ToArray();
        Assert.Equal(createdWidget["id"]!.GetValue<Guid>(), widgetIds[0]);
        Assert.NotEqual(Guid.Empty, widgetIds[1]);

        // created["id"] is a JSON string value, which formats into the path without quotes.
        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync($"{Dashboards}/{created["id"]}")).StatusCode);
        Assert.Empty(await ListOf(consumer));
    }

    [Fact]
    public async Task TakenNameGives409UnlessRenameIfDuplicateWhichAppends1Then2()
    {
        var consumer = Guid.NewGuid().ToString();
        await Create(new { consumerId = consumer, name = "Press" });

        // Creating "Press" again for the same consumer without renameIfDuplicate is refused with
        // 409 Conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await server.Post(Dashboards, new { consumerId = consumer, name = "Press" })).StatusCode);
        // With renameIfDuplicate the first free number is appended: "Press1", then "Press2" once
        // "Press1" is taken.
        Assert.Equal("Press1", (await Create(new { consumerId = consumer, name = "Press", renameIfDuplicate = true }))["name"]!.GetValue<string>());
        Assert.Equal("Press2", (await Create(new { consumerId = consumer, name = "Press", renameIfDuplicate = true }))["name"]!.GetValue<string>());
        // Another consumer's names do not count.
        Assert.Equal("Press", (await Create(new { consumerId = Guid.NewGuid().ToString(), name = "Press" }))["name"]!.GetValue<string>());
        // The listing returns the consumer's dashboards in the order they were created.
        Assert.Equal(["Press", "Press1", "Press2"], (await ListOf(consumer)).Select(d => d!["name"]!.GetValue<string>()));
    }

    /// <summary>
    /// A missing consumer id, a missing name and a name of only spaces are each refused with 400.
    /// </summary>
    [Theory]
    [InlineData(null, "Name")]
    [InlineData("consumer", null)]
    [InlineData("consumer", "  ")]
    public async Task CreateWithoutConsumerIdOrNameGives400(string? consumerId, string? name)
    {
        Assert.Equal(HttpStatusCode.BadRequest, (await server.Post(Dashboards, new { consumerId, name })).StatusCode);
    }

    [Fact]
    public async Task UpdateOfUnknownIdGives400()
    {
        // This id was never created, so the PUT is refused rather than creating the dashboard.
        var dashboard = new { id = Guid.NewGuid(), consumerId = Guid.NewGuid().ToString(), name = "Ghost", widgets = Array.Empty<object>(), properties = new { } };

        Assert.Equal(HttpStatusCode.BadRequest, (await server.Client.PutAsJsonAsync(Dashboards, dashboard)).StatusCode);
        Assert.Empty(await ListOf(dashboard.consumerId));
    }

    [Fact]
    public async Task DeleteAllClearsEveryConsumersDashboards()
    {
        string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
        await Create(new { consumerId = first, name = "One" });
        await Create(new { consumerId = second, name = "Two" });

        // DELETE on the collection route itself removes the dashboards of every consumer, not only
        // one.
        Assert.Equal(HttpStatusCode.OK, (await server.Client.DeleteAsync(Dashboards)).StatusCode);

        Assert.Empty(await ListOf(first));
        Assert.Empty(await ListOf(second));
    }
}
