/*
 * Builds and runs the satellite web host: it registers JSON, database, operator HMI monitor,
 * named-pipe input and connection services, then wires CORS, health checks, controllers, optional
 * Swagger UI and a static file server for OpenAPI files. All service registration must happen
 * before builder.Build(), and after it the order of the Use and Map calls decides how a request is
 * handled. A failure while logging startup information only logs an error, while a failure inside
 * the host stops the process with exit code 1.
 */
using Neutron.Common.Services;
using Neutron.DataAccess;
using Neutron.DataAccess.DuckDb;
using Neutron.DataInput.Connections;
using Neutron.DataInput.Connections.Services;
using Neutron.DataInput.Pipes;
using Neutron.DataInput.Pipes.Internal;
using Neutron.OperatorHmi;
using Neutron.OperatorHmi.Services;
using Neutron.OperatorHmi.Services.Monitors;
using Neutron.Server.Utils;
using Neutron.Server.Utils.OpenApi;

using System.Diagnostics;
using System.Reflection;
using System.Text.Json.Serialization;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Neutron.Utils;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Versioning;
using Swashbuckle.AspNetCore.SwaggerGen;

internal class Program {

	private static void Main(string[] args) {
		// Used both for telemetry setup and as the Windows service name.
		var applicationName = "Neutron.Satellite.Server";

		var builder = WebApplication.CreateBuilder(args);

		var corsPolicyName = "allowAll";

		TelemetryUtils.Setup(builder, applicationName, AppInfo.ApplicationVersion);

		// Configuration sources added later win on duplicate keys, so this makes command-line
		// arguments override the sources added before it.
		builder.Configuration.AddCommandLine(args);

		// This MVC JsonOptions applies to controller responses, unlike the similarly named
		// Http.Json options type. Enums travel as names, null properties are left out, and values
		// such as NaN or Infinity are read and written as the string literals "NaN" and
		// "Infinity".
		builder.Services.Configure<Microsoft.AspNetCore.Mvc.JsonOptions>(options => {
			options.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter());
			options.JsonSerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
			options.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;
		});

		ServiceRegistration<Program>.RegisterCommonServices(builder, isSatellite: true);

		// Binds DuckDbOptions from the "databaseOptions" configuration section.
		builder.Services.Configure<DuckDbOptions>(builder.Configuration.GetSection("databaseOptions"));

		// Add the services to the container.
		builder.Services.AddHostedService<IDataAccessLayer, DuckDbAccess>();

		builder.Services.AddHostedService<IOperatorHmiMonitorsService, OperatorHmiMonitorsService>();

		builder.Services.AddSingleton<INotificationPipeService, MonitorNotificationPipeService>();

		builder.Services.AddHostedService<NamedPipeDataInputService>();

		builder.Services.AddSingleton<INamedPipeFactory, DefaultNamedPipeFactory>();
		builder.Services.AddSingleton<IConnectionClientFactory, WebSocketClientFactory>();

		builder.Services.AddHostedService<IConnectionManager, ConnectionManager>();

		ScreenInfoUtils.SetupScreenInfoService(builder);

		// A request that names no API version is handled as version 1.0.
		builder.Services.AddApiVersioning(config => {
			config.DefaultApiVersion = new ApiVersion(1, 0);
			config.AssumeDefaultVersionWhenUnspecified = true;
		});

		// Add services to the container.
		builder.Services.AddControllers();

		// Health Checks, https://learn.microsoft.com/en-us/aspnet/core/host-and-deploy/health-checks?view=aspnetcore-7.0
		builder.Services.AddHealthChecks();

		// Setup OpenAPI/Swagger
		builder.Services.AddEndpointsApiExplorer();

		// The policy allows every origin, header and method, and the pipeline applies it by name
		// through UseCors.
		builder.Services.AddCors(options => {

			options.AddPolicy(corsPolicyName, corsBuilder => {
				corsBuilder.AllowAnyHeader()
				   .AllowAnyOrigin()
				   .AllowAnyMethod();
			});
		});

		builder.Services.AddSwaggerGen(OpenApi.SetupSwaggerGen);

		// The service name is used only when the process runs as a Windows service.
		builder.Services.AddWindowsService(options => {
			options.ServiceName = applicationName;
		});

		var app = builder.Build();

		// Configure the HTTP request pipeline.
		if (app.Configuration.GetValue<bool>("serviceRegistration:useOpenApi", false)) {
			OpenApi.SetupSwaggerUi(app, new OpenApi.SwaggerEndPoint("/swagger/v1.0.0/swagger.json", "v1"));
		}

		app.UseCors(corsPolicyName);

		app.MapHealthChecks("/api/health");

		app.MapControllers();

		// With a rooted configured path, Path.Combine below ignores AppContext.BaseDirectory. The
		// fallback is built the same way, so "..\Api\Generated\" from C:\app\bin resolves to
		// C:\app\Api\Generated.
		var openApiFilesPath = app.Configuration.GetValue<string>("serviceRegistration:openApiFilesPath");

		if (string.IsNullOrEmpty(openApiFilesPath)) {
			// The current directory is used when no folder can be derived from the assembly
			// location.
			var contentRootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Directory.GetCurrentDirectory();

			openApiFilesPath = Path.Combine(contentRootPath, @"..\Api\Generated\" /* Relative path for streamlined development (not for production) */);
		}

		// A relative path is taken from the application folder. PhysicalFileProvider needs an
		// existing folder and throws otherwise,
		// so a bad configured path stops startup here.
		app.UseFileServer(new FileServerOptions() {
			FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, openApiFilesPath)),
			RequestPath = new PathString("/api/swagger")
		});

		// Errors here are caught, so a failure to read the version or machine data never stops
		// startup.
		try {
			var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

			app.Logger.LogInformation("Application Version: {Version}", version);

			HardwareInfo.LogMachineInfo(app.Logger);
		} catch (Exception e) {
			app.Logger.LogError(e, "Failed to log application information");
		}

		// Blocks until shutdown. A failure is printed and logged, and the process exits with code 1.
		try {
			app.Run();
		} catch (Exception e) {
			Console.WriteLine($"Fatal error: {e}");
			app.Logger.LogCritical(e, "Application terminated unexpectedly: {Message}", e.Message);
			Environment.ExitCode = 1;
		}
	}
}
