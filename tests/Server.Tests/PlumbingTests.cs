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
    public async Task LogsZipHoldsTheServersLogFile()
    {
        await server.Client.GetStringAsync("/api/health");

        using var zip = new ZipArchive(await server.Client.GetStreamAsync("/logs"));

        var entry = Assert.Single(zip.Entries);
        using var reader = new StreamReader(entry.Open());
        Assert.Contains("Neutron.", await reader.ReadToEndAsync());
    }

    [Fact]
    public async Task SwaggerUiAndOpenApiFilesAreServed()
    {
        Assert.Contains("swagger-ui", await server.Client.GetStringAsync("/api-docs/index.html"));
        Assert.Contains("/registry/v1/sources", await server.Client.GetStringAsync("/swagger/v1.0.0/swagger.json"));
        Assert.Equal(HttpStatusCode.OK, (await server.Client.GetAsync("/api/swagger/README.txt")).StatusCode);
    }
}
