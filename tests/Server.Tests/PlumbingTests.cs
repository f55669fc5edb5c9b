/*
 * Checks the server's supporting endpoints and startup behaviour: health, system info, the log
 * download, API docs, a rejected exporter setting, and periodic GC and resource monitoring.
 * PlumbingTests and SettingsTests both join the shared server collection and run against the same
 * instance. The exporter test builds its own WebApplicationFactory instead, because the bad
 * setting must be in place before a host starts. CounterListener subscribes to the resource
 * monitor's event source and records the names of the counters it reports.
 */
using System.IO.Compression;
using System.Net;

namespace Server.Tests;

[Collection("server")]
public class PlumbingTests(ServerFixture server)
{
    [Fact]
    public async Task HealthAnswersHealthy()
    {
        Assert.Equal("Healthy", await server.Client.GetStringAsync("/api/health"));
    }

    [Fact]
    public async Task SystemInfoGivesEnvironmentAndVersion()
    {
        var info = await server.Get<Dictionary<string, string>>("/system-info");

        Assert.Equal("Production", info["environment"]);
        Assert.Equal(Neutron.Utils.AppInfo.ApplicationVersion, info["version"]);
    }

    [Fact]
    public async Task LogsZipHoldsTheServersLogFileOr404WithoutItsFolder()
    {
        // A request is made first so the server has written to its log before the zip is fetched.
        await server.Client.GetStringAsync("/api/health");

        using var zip = new ZipArchive(await server.Client.GetStreamAsync("/logs"));

        // The archive must hold exactly one entry, and its text must contain the server's log
        // lines.
        var entry = Assert.Single(zip.Entries);
        using var reader = new StreamReader(entry.Open());
        Assert.Contains("Neutron.", await reader.ReadToEndAsync());

        var logs = Path.Combine(server.Folder, "logs");
        // Renaming the folder away makes /logs answer 404. The finally block moves it back so
        // later tests still find their logs.
        Directory.Move(logs, logs + "-away");
        try
        {
            Assert.Equal(HttpStatusCode.NotFound, (await server.Client.GetAsync("/logs")).StatusCode);
        }
        finally
        {
            Directory.Move(logs + "-away", logs);
        }
    }

    [Fact]
    public async Task SwaggerUiAndOpenApiFilesAreServed()
    {
        Assert.Contains("swagger-ui", await server.Client.GetStringAsync("/api-docs/index.html"));
        Assert.Contains("/registry/v1/sources", await server.Client.GetStringAsync("/swagger/v1.0.0/swagger.json"));
        Assert.Equal(HttpStatusCode.OK, (await server.Client.GetAsync("/api/swagger/README.txt")).StatusCode);

        // When forwarded proto and host headers are sent, the served document's server URL is
        // built from them rather than from the test client's address.
        var proxied = new HttpRequestMessage(HttpMethod.Get, "/swagger/v1.0.0/swagger.json") { Headers = { { "X-Forwarded-Proto", "https" }, { "X-Forwarded-Host", "neutron.example" } } };
        Assert.Contains("\"https://neutron.example\"", await (await server.Client.SendAsync(proxied)).Content.ReadAsStringAsync());
    }
}

[Collection("server")]
public class SettingsTests(ServerFixture server)
{
    [Fact]
    public void UnknownLoggingExporterStopsTheStart()
    {
        // The double underscore maps to nested configuration keys, so this sets the first logging
        // exporter to an invalid value.
        Environment.SetEnvironmentVariable("OpenTelemetryConfigurationProperties__LoggingExporters__0", "bogus");
        try
        {
            using var factory = new Microsoft.AspNetCore.Mvc.Testing.WebApplicationFactory<Neutron.Satellite.Server.Program>();

            // CreateClient starts the host, which fails. ToString includes inner exceptions, so
            // the message is found even when it is wrapped.
            var error = Assert.ThrowsAny<Exception>(() => factory.CreateClient());
            Assert.Contains("Invalid logging exporter: bogus", error.ToString());
        }
        finally
        {
            // Cleared in finally so hosts started later in the same process are unaffected.
            Environment.SetEnvironmentVariable("OpenTelemetryConfigurationProperties__LoggingExporters__0", null);
        }
    }

    [Fact]
    public async Task ManualGcAndResourceMonitoringRunEveryPeriod()
    {
        using var listener = new CounterListener();
        int collections = GC.CollectionCount(GC.MaxGeneration);

        await Task.Delay(3000);

        // GC.CollectionCount is process-wide, so this counts full collections made anywhere in the
        // process during the 3 s wait; at least two are required.
        Assert.True(GC.CollectionCount(GC.MaxGeneration) >= collections + 2);
        Assert.Contains("process-memory", listener.Counters);
        var log = await server.Log();
        Assert.Contains("Process memory:", log);
    }

    private sealed class CounterListener : System.Diagnostics.Tracing.EventListener
    {
        public readonly System.Collections.Concurrent.ConcurrentBag<string> Counters = [];

        protected override void OnEventSourceCreated(System.Diagnostics.Tracing.EventSource source)
        {
            if (source.Name == "Neutron.ResourceMonitor")
            {
                // Asks for counter updates every 0.5 s, so several arrive within the 3 s wait.
                EnableEvents(source, System.Diagnostics.Tracing.EventLevel.Verbose, System.Diagnostics.Tracing.EventKeywords.All,
                    new Dictionary<string, string?> { ["EventCounterIntervalSec"] = "0.5" });
            }
        }

        protected override void OnEventWritten(System.Diagnostics.Tracing.EventWrittenEventArgs data)
        {
            // Counter updates come as events named EventCounters whose first payload item is a
            // dictionary holding the counter's Name; other events are ignored.
            if (data.EventName == "EventCounters" && data.Payload?[0] is IDictionary<string, object> counter)
            {
                Counters.Add((string)counter["Name"]);
            }
        }
    }
}
