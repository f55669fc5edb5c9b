/*
 * Streams each file in the configured logs directory into the HTTP response as a zip archive. Each
 * file is first copied to its own temporary file, and the archive entry is filled from that copy.
 * An IOException on one file is logged and that file is left out, so the download continues
 * without it. If the directory does not exist, the request fails with 404.
 */
using System.IO.Compression;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.Utils;

namespace Neutron.Server.Utils.Api;

/// <summary>
/// Logs controller.
/// </summary>
/// <param name="options">The exporter options. <inheritdoc cref="FileExporterOptions"/></param>
/// <param name="logger">The logger</param>
[ApiController]
[Route("logs")]
public class LogsController(IOptions<FileExporterOptions> options, ILogger<LogsController> logger) : Controller
{
    private readonly FileExporterOptions _exporterOptions = options.Value;

    /// <summary>
    /// Downloads OpenTelemetry logs in zip form.
    /// </summary>
    [HttpGet]
    public async Task DownloadLogs()
    {
        if (!Directory.Exists(_exporterOptions.LogsDirectory))
        {
            throw new BadHttpRequestException("Logs are not enabled.", 404);
        }

        // The format is year-day-month with an unpadded month, so 5 March 2024 14:07:09 UTC gives
        // "otel-logs.2024-05-3--14-07-09".
        var resultZipFileName = "otel-logs." + DateTime.UtcNow.ToString("yyyy-dd-M--HH-mm-ss",
            System.Globalization.CultureInfo.InvariantCulture);

        // Both headers are set before the archive writes anything to the body.
        Response.ContentType = "application/zip";
        Response.Headers.Append("Content-Disposition", "attachment; filename=" + resultZipFileName + ".zip");

        var files = Directory.GetFiles(_exporterOptions.LogsDirectory);

        // Disposing the archive when the method ends writes the zip's closing directory, which
        // completes the download.
        using var archive = new ZipArchive(Response.BodyWriter.AsStream(), ZipArchiveMode.Create);
        
        foreach (var file in files)
        {
            var shortedFileName = Path.GetFileName(file);
            var tempFilePath = Path.GetTempFileName();

            try
            {
                // The entry is read from this copy, not from the live log file.
                System.IO.File.Copy(file, tempFilePath, true);

                var entry = archive.CreateEntry(shortedFileName);
                {
                    // This block disposes the entry stream before the next CreateEntry, because
                    // create mode allows only one open entry at a time.
                    await using var fileStreamSource = System.IO.File.OpenRead(tempFilePath);
                    await using var fileStreamTarget = entry.Open();
                    await fileStreamSource.CopyToAsync(fileStreamTarget);
                }
            }
            catch (IOException e)
            {
                logger.LogError(e, $"Unable to copy or zip {shortedFileName}. Log was skipped");
            }
            finally
            {
                // Each file gets a temp copy of its own, removed even when zipping fails.
                if (System.IO.File.Exists(tempFilePath))
                {
                    System.IO.File.Delete(tempFilePath);
                }
            }
        }
    }
}
