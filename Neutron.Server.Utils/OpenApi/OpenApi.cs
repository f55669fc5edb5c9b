/*
 * Sets up Swashbuckle OpenAPI generation and serving. SetupSwaggerGen fills a SwaggerGenOptions
 * with one "v1.0.0" document, a globally required Bearer header scheme, XML comments from the app
 * directory, and a oneOf description of ITimeSeriesDto. The SetupSwaggerUi extension serves the UI
 * for the given endpoints and rewrites the document's server URL from proxy headers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;
using Neutron.Query.Dto.v1;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Neutron.Server.Utils.OpenApi;

public static class OpenApi
{
    public static void SetupSwaggerGen(SwaggerGenOptions c)
    {
        // The URL passed to SwaggerEndPoint must point at this document name's JSON, or the UI
        // cannot load it.
        c.SwaggerDoc("v1.0.0", new OpenApiInfo
        {
            Version = "v1.0.0",
            Title = "SignalBridge.Api",
            Description = "A signalbridge restful-web service.",
        });

        c.SupportNonNullableReferenceTypes();
        c.UseOneOfForPolymorphism();

        // As an ApiKey scheme, the UI sends the typed value verbatim in Authorization, so users
        // must include the "Bearer " prefix themselves.
        c.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
        {
            Description = "Jwt bearer authentication.",
            Name = "Authorization",
            In = ParameterLocation.Header,
            Type = SecuritySchemeType.ApiKey,
            Scheme = "Bearer",
        });

        // The Id must match the "Bearer" definition name above, and the empty array means no
        // scopes.
        var scheme = new OpenApiSecurityRequirement
        {
            { new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "Bearer" } }, new string[] { } },
        };

        // Added globally, so every operation is shown as requiring the token.
        c.AddSecurityRequirement(scheme);

        var projectDir = AppContext.BaseDirectory;
        // Every .xml file in the base directory is included, not only documentation files.
        var xmlFiles = Directory.GetFiles(projectDir, "*.xml", SearchOption.TopDirectoryOnly).ToList();
        foreach (var t in xmlFiles)
        {
            // GetFiles already returns full paths, so Combine returns t unchanged.
            var xmlPath = Path.Combine(projectDir, t);
            if (File.Exists(xmlPath))
            {
                // true also uses controller summaries as tag descriptions.
                c.IncludeXmlComments(xmlPath, true);
            }
        }

        c.SchemaFilter<AddRequiredPropertySchemaFilter>();
        // Adds a discriminator on ITimeSeriesDto keyed by its "kind" property, so clients can tell
        // the oneOf variants apart.
        c.SchemaFilter<AddDiscriminatorSchemaFilter>(typeof(ITimeSeriesDto), nameof(ITimeSeriesDto));

        // An empty schema lets JsonNode properties hold any JSON value.
        c.MapType<System.Text.Json.Nodes.JsonNode>(() => new OpenApiSchema());

        // Only ITimeSeriesDto gets subtypes; a new implementation missing from this list is left
        // out of its oneOf.
        c.SelectSubTypesUsing(baseType =>
        {
            if (baseType == typeof(ITimeSeriesDto))
            {
                return [
                    typeof(EventTimeSeriesDto),
                    typeof(MeasurementTimeSeriesDto),
                    typeof(ClassificationTimeSeriesDto),
                    typeof(IdentificationTimeSeriesDto),
                    typeof(ImageTimeSeriesDto),
                    typeof(MeasurementAggregateTimeSeriesDto),
                    typeof(ClassificationAggregateTimeSeriesDto)
                ];
            }

            return [];
        });
    }


    /// <summary>
    /// Url and Name pair for one UI entry; null values are rejected at construction.
    /// </summary>
    public class SwaggerEndPoint
    {
        private readonly string _url;
        private readonly string _name;

        public SwaggerEndPoint(string url, string name)
        {
            _url = url ?? throw new ArgumentNullException(nameof(url));
            _name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Url
        {
            get
            {
                return _url;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }

    public static void SetupSwaggerUi(this IApplicationBuilder app, params SwaggerEndPoint[] swaggerEndPoints)
    {
        app.UseSwaggerUI(c =>
        {
            c.RoutePrefix = "api-docs";
            for (var i = 0; i < swaggerEndPoints.Length; i++)
            {
                var ep = swaggerEndPoints[i];
                c.SwaggerEndpoint(ep.Url, ep.Name);
            }
        });

        app.UseSwagger(swaggerOptions =>
        {
            swaggerOptions.PreSerializeFilters.Add((swaggerDoc, httpRequest) =>
            {
                if (httpRequest.Headers.ContainsKey("X-Forwarded-Proto") && httpRequest.Headers.ContainsKey("X-Forwarded-Host"))
                {
                    var forwardedHost = httpRequest.Headers["X-Forwarded-Host"];
                    var forwardedProto = httpRequest.Headers["X-Forwarded-Proto"];
                    var serverUrl = $"{forwardedProto}://{forwardedHost}";
                    swaggerDoc.Servers = new List<OpenApiServer> { new OpenApiServer { Url = serverUrl } };
                }
            });
        });
    }
}
