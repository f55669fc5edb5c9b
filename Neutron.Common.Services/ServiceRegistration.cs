/*
 * Registers the services a Neutron host shares on a WebApplicationBuilder. These are instance and
 * system identity, source info, the data input, query, registry, garbage-collection and dashboard
 * hosted services, optional resource monitoring, and one LiteDB database. Identity values come
 * from the server configuration section, and each one falls back to a hardware lookup when its key
 * is missing. The satellite flag decides which dashboard storage is registered. The database
 * factory reads StorageOptions bound from the storage section, which chooses between an in-memory
 * database and a file path.
 */
using LiteDB;
using LiteDB.Engine;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Neutron.Dashboards;
using Neutron.DataInput;
using Neutron.DataInput.Services;
using Neutron.Models;
using Neutron.Models.Observations;
using Neutron.Query.Services;
using Neutron.Query;
using Neutron.Query.Dto;
using Neutron.Registry;
using Neutron.Registry.Services;
using Neutron.Registry.Services.V1;
using Neutron.Server.Utils;
using Neutron.Utils;
using System.IO;
using System.Reflection;
using System;

namespace Neutron.Common.Services;

/// <summary>
/// T is used only as the category of the logger passed to the local address lookup.
/// </summary>
public static class ServiceRegistration<T>
{
    public static void RegisterCommonServices(WebApplicationBuilder builder, bool isSatellite, bool canSupportMultiRoot = true)
    {
        IConfigurationSection? resourceMonitoringSection = builder.Configuration.GetSection(SettingsReferences.ResourceMonitoringSection);

        builder.Services.AddSingleton<IShadowRegistry, ShadowRegistry>();

        // The factory runs when the instance info is first resolved. Each value falls back on its
        // own: with only the name configured, the id comes from HardwareInfo.GetId() and the
        // address from the local IP lookup.
        builder.Services.AddSingleton<NeutronInstanceInfo>(serviceProvider =>
        {
            ILogger<T>? logger = serviceProvider.GetService<ILogger<T>>();

            IConfiguration configuration = serviceProvider.GetRequiredService<IConfiguration>();

            string id = configuration
                .GetSection(SettingsReferences.ServerConfiguration)[SettingsReferences.InstanceIdKey] ??
                HardwareInfo.GetId().ToString();

            string name = configuration.GetSection(SettingsReferences.ServerConfiguration)[SettingsReferences.InstanceNameKey] ??
                HardwareInfo.GetName();

            string address = configuration.GetSection(SettingsReferences.ServerConfiguration)[SettingsReferences.InstanceAddressKey] ??
                HardwareInfo.GetLocalIpAddress(logger!);

            return new NeutronInstanceInfo(
                id,
                name,
                AppInfo.ApplicationVersion,
                address,
                EnvNames.Production,
                canSupportMultiRoot
            );
        });

        builder.Services.AddSingleton<SystemInfo>(new SystemInfo(EnvNames.Production, AppInfo.ApplicationVersion));

        builder.Services.AddSingleton<SourceInfo>(serviceProvider => 
        {
            return ServiceCollectionUtils.CreateSourceInfo(serviceProvider.GetRequiredService<IConfiguration>());
        });

        builder.Services.Configure<GarbageCollectionOptions>(builder.Configuration.GetSection(SettingsReferences.Gc));

        ServiceCollectionUtils.AddHostedService<IDataInputV1Service, DataInputV1Service>(builder.Services);
        ServiceCollectionUtils.AddHostedService<IDataInputV2Service, DataInputV2Service>(builder.Services);

        ServiceCollectionUtils.AddHostedService<IDataQueryService, QueryService>(builder.Services);

        builder.Services.AddSingleton<IRegistryV1Adapter, RegistryV1Adapter>();

        builder.Services.AddHostedService<RegistryService>();

        builder.Services.AddHostedService<GcService>();

        // Only one IDashboardStorage implementation is registered, chosen by isSatellite.
        if (isSatellite)
        {
            ServiceCollectionUtils.AddHostedService<IDashboardStorage, SatelliteDashboardStorage>(builder.Services);
        }
        else
        {
            ServiceCollectionUtils.AddHostedService<IDashboardStorage, DashboardStorage>(builder.Services);
        }

        // When the resource monitoring section is absent, neither its options nor
        // ResourceMonitorService are registered, so no monitoring runs.
        if (resourceMonitoringSection.Exists())
        {
            builder.Services.Configure<ResourceMonitorOptions>(resourceMonitoringSection);
            builder.Services.AddHostedService<ResourceMonitorService>();
        }

        builder.Services.Configure<StorageOptions>(builder.Configuration.GetSection(SettingsReferences.StorageConfiguration));

        // This factory runs once, on the database's first resolution, because it is registered as
        // a singleton.
        ILiteDatabase LiteDatabaseFactory (IServiceProvider serviceProvider)
        {
            LiteDatabase? database = null;

            IOptions<StorageOptions>? storageOptions = serviceProvider.GetService<IOptions<StorageOptions>>();
            
            string? location = storageOptions is not null ? storageOptions.Value.Location : null;

            // A location equal to the in-memory marker gives a database backed by a MemoryStream,
            // so its data lasts only as long as the process.
            if (location == SettingsReferences.InMemoryDatabaseLocation)
            {
                database = new LiteDatabase(new MemoryStream());
            }
            else
            {
                string databasePath;

                // %NAME% tokens in the configured location are replaced with environment variable
                // values before the path is used.
                if (!string.IsNullOrWhiteSpace(location))
                {
                    databasePath = Environment.ExpandEnvironmentVariables(storageOptions!.Value.Location!);
                }
                else
                {
                    // With no location set, the default file sits next to the executing assembly;
                    // if that directory is null, Combine gets an empty string and yields just the
                    // file name.
                    string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";

                    databasePath = Path.Combine(assemblyDir, SettingsReferences.DefaultDatabaseFileName);
                }

                string? pathDir = Path.GetDirectoryName(databasePath);

                // Missing parent directories are created first; a bare file name gives an empty
                // directory, and nothing is created.
                if (!string.IsNullOrEmpty(pathDir) && !Directory.Exists(pathDir))
                {
                    Directory.CreateDirectory(pathDir);
                }

                database = new LiteDatabase(databasePath);
            }

            // When the opened database's collation differs from ja-JP, the database is rebuilt
            // with it, so string ordering and indexes follow ja-JP rules.
            Collation collation = new Collation("ja-JP");

            if (database.Collation != collation)
            {
                database.Rebuild(new RebuildOptions
                {
                    Collation = collation,
                });
            }

            if (database is null)
            {
                throw new InvalidOperationException();
            }
            
            return database;
        }

        // Every consumer of ILiteDatabase gets the same instance built by the factory above.
        builder.Services.AddSingleton(LiteDatabaseFactory);
    }
}

/// <summary>
/// Bound from the storage configuration section; Location may hold the in-memory marker, a path
/// with environment variables, or nothing.
/// </summary>
public class StorageOptions
{
    public string? Location { get; set; }
}
