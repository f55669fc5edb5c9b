using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Neutron.Models.Observations;
using Neutron.Utils;

namespace Neutron.Common.Services;

public static class ServiceCollectionUtils
{
    /// <summary>
    /// Registers one instance of TImpl that serves as TService and runs as a hosted service.
    /// </summary>
    public static void AddHostedService<TService, TImpl>(this IServiceCollection services)
        where TService : class
        where TImpl : class, TService, IHostedService
    {
        services.AddSingleton<TImpl>();
        services.AddSingleton<TService>(serviceProvider => serviceProvider.GetRequiredService<TImpl>());
        services.AddHostedService(serviceProvider => serviceProvider.GetRequiredService<TImpl>());
    }

    /// <summary>
    /// The source that stands for this instance, named as the server configuration names it.
    /// </summary>
    public static SourceInfo CreateSourceInfo(IConfiguration configuration)
    {
        IConfigurationSection section = configuration.GetSection(SettingsReferences.ServerConfiguration);

        return SourceInfo.Create(
            section[SettingsReferences.InstanceIdKey] ?? HardwareInfo.GetId().ToString(),
            section[SettingsReferences.InstanceNameKey] ?? HardwareInfo.GetName());
    }
}
