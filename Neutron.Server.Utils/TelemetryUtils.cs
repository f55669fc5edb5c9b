/*
 * Configures logging, tracing and metrics for a web application from configuration. Setup reads
 * one OTLP endpoint and passes it to both the trace and metric setup and the log setup. Exporter
 * lists are read from the OpenTelemetryConfigurationProperties section and parsed into the enums
 * below, without regard to case. An unknown exporter name throws ArgumentException from inside
 * Setup. Because everything is registered on the builder, Setup has to run before the application
 * is built.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Neutron.Utils;
using static Neutron.Utils.Telemetry;
using NLog;
using NLog.Extensions.Logging;
using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace Neutron.Server.Utils;

/// <summary>
/// Holds only static members, and the abstract modifier prevents instances.
/// </summary>
public abstract class TelemetryUtils
{
    public enum LoggingExporters
    {
        Console,
        File,
        Otlp,
    }

    /// <summary>
    /// These names also decide the metrics exporters, since metric setup reuses the tracing list.
    /// </summary>
    public enum TracingExporters
    {
        Console,
        Otlp,
    }

    /// <summary>
    /// When TracingExporters is absent, no trace or metric exporter is added, though sources and
    /// instrumentation are still registered.
    /// </summary>
    private static readonly string[] defaultTracingExporters =
        [];

    /// <summary>
    /// Used when LoggingExporters is absent: NLog file output plus console.
    /// </summary>
    private static readonly string[] defaultLoggingExporters =
        ["file", "console"];

    public static void Setup(
        WebApplicationBuilder builder,
        string applicationName,
        string applicationVersion)
    {
        // The fallback is the usual local OTLP gRPC port, and a malformed value makes the Uri
        // constructor throw.
        Uri otlpUri = new Uri(builder.Configuration.GetValue<string>("OTEL_EXPORTER_OTLP_ENDPOINT", "http://localhost:4317")!);

        SetupTraceExporter(builder, applicationName, applicationVersion, otlpUri);
        SetupLogExporter(builder, applicationName, applicationVersion, otlpUri);
    }

    private static void SetupLogExporter(WebApplicationBuilder builder, string applicationName,
        string applicationVersion, Uri otlpUri)
    {
        // Parsing comes first, so an invalid name throws before any existing logging provider is
        // cleared.
        var loggingExporters = ParseLoggingExporters(builder.Configuration);

        var exportedLogFileSection = builder.Configuration.GetSection("ExporterFile");
        // Get returns null when the section is missing, so default options feed the NLog config.
        // The next line also binds the section for options consumers.
        var exportedLogFileConfig = exportedLogFileSection.Get<FileExporterOptions>() ?? new FileExporterOptions();
        builder.Services.Configure<FileExporterOptions>(exportedLogFileSection);

        // Example: "debug" parses to Debug, while an unparseable value such as "verbose" falls
        // back to Information.
        LogLevel defaultLogLevel = builder.Configuration.GetValue("DefaultLogLevel", LogLevel.Information.ToString()) is string v && Enum.TryParse<LogLevel>(v, true, out var parsedLogLevel)
            ? parsedLogLevel
            : LogLevel.Information;

        // Only the listed exporters write logs afterwards, so a list of just "otlp" prints nothing
        // to the console.
        builder.Logging.ClearProviders();
        builder.Logging.SetMinimumLevel(defaultLogLevel);

        if (loggingExporters.Contains(LoggingExporters.File))
        {
            // Keeping the logger factory filter applies the minimum level set above to NLog output
            // as well.
            var loggingOptions = new NLogProviderOptions { RemoveLoggerFactoryFilter = false };
            builder.Logging.AddNLog(loggingOptions);

            // This sets NLog's process-wide configuration, affecting every NLog logger.
            LogManager.Configuration = ApplicationLogging.GetDefaultLoggingConfig(exportedLogFileConfig);
        }

        if (loggingExporters.Contains(LoggingExporters.Console))
        {
            builder.Logging.AddConsole();
        }

        if (!loggingExporters.Contains(LoggingExporters.Otlp))
            return;

        // The resource names the service with the application name and version, matching the trace
        // resource. The protocol is left at the exporter's default.
        builder.Logging.AddOpenTelemetry(options =>
        {
            var resourceBuilder = ResourceBuilder.CreateDefault();
            resourceBuilder.AddService(applicationName, null, applicationVersion);
            options.SetResourceBuilder(resourceBuilder);

            options.AddOtlpExporter(otlpOptions => otlpOptions.Endpoint = otlpUri);
        });
    }

    private static TracingExporters[] ParseTracingExporters(ConfigurationManager configuration)
    {
        // Example: ["OTLP", "console"] yields [Otlp, Console], while ["jaeger"] throws. A missing
        // section gives null here.
        string[]? exporters = configuration.GetSection($"{nameof(OpenTelemetryConfigurationProperties)}:TracingExporters").Get<string[]>()?
            .Select(e => e.ToLowerInvariant())
            .ToArray();

        exporters ??= defaultTracingExporters;

        return exporters.Select(e =>
            Enum.TryParse<TracingExporters>(e, true, out var exporter)
                ? exporter
                : throw new ArgumentException("Invalid tracing exporter: " + e)
            ).ToArray();
    }

    private static LoggingExporters[] ParseLoggingExporters(ConfigurationManager configuration)
    {
        // Same parsing as for tracing, with the logging defaults when the section is missing.
        string[]? exporters = configuration.GetSection($"{nameof(OpenTelemetryConfigurationProperties)}:LoggingExporters").Get<string[]>()?
            .Select(e => e.ToLowerInvariant())
            .ToArray();

        exporters ??= defaultLoggingExporters;

        return exporters.Select(e =>
            Enum.TryParse<LoggingExporters>(e, true, out LoggingExporters loggingExporter)
                ? loggingExporter
                : throw new ArgumentException("Invalid logging exporter: " + e)
            ).ToArray();
    }

    private static void SetupTraceExporter(
        WebApplicationBuilder builder,
        string applicationName,
        string applicationVersion,
        Uri otlpUri)
    {
        var tracingExporters = ParseTracingExporters(builder.Configuration);

        builder.Services.AddOpenTelemetry().WithTracing(
                b =>
                {
                    // Every trace is recorded, with no sampling.
                    b.SetSampler(new AlwaysOnSampler());

                    // Activities from the source named Core.Name are captured.
                    b.AddSource(Core.Name).ConfigureResource(resource =>
                    {
                        resource.AddService(applicationName, null, applicationVersion);
                    });

                    // Adds spans for incoming ASP.NET Core requests.
                    b.AddAspNetCoreInstrumentation();

                    if (tracingExporters.Contains(TracingExporters.Otlp))
                    {
                        b.AddOtlpExporter(otlpOptions =>
                        {
                            otlpOptions.Protocol = OtlpExportProtocol.Grpc;
                            otlpOptions.Endpoint = otlpUri;
                        });
                    }

                    if (tracingExporters.Contains(TracingExporters.Console))
                    {
                        b.AddConsoleExporter();
                    }
                })
            .WithMetrics(b =>
                {
                    b.AddAspNetCoreInstrumentation();

                    // Instruments created on the meter named Core.Name are collected.
                    b.AddMeter(Core.Name);

                    b.SetResourceBuilder(
                        ResourceBuilder.CreateDefault().AddService(applicationName, null, applicationVersion));

                    // Metrics export over the same gRPC endpoint whenever tracing lists otlp.
                    if (tracingExporters.Contains(TracingExporters.Otlp))
                    {
                        b.AddOtlpExporter(otlpOptions =>
                        {
                            otlpOptions.Protocol = OtlpExportProtocol.Grpc;
                            otlpOptions.Endpoint = otlpUri;
                        });
                    }

                    if (tracingExporters.Contains(TracingExporters.Console))
                    {
                        b.AddConsoleExporter();
                    }
                }
            );
    }
}

/// <summary>
/// Names the settings section of the telemetry exporters: LoggingExporters (console, file, otlp)
/// and TracingExporters (console, otlp), both lists of names.
/// </summary>
public class OpenTelemetryConfigurationProperties
{
}
