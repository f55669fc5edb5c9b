/*
 * Picks the screen-info service for the running operating system and registers it. The
 * IScreenInfoService that consumers get and the hosted background service are one singleton.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Neutron.OperatorHmi.Services.Monitors.Linux;
using Neutron.OperatorHmi.Services.Monitors.Windows;

namespace Neutron.OperatorHmi.Services.Monitors;

public static class ScreenInfoUtils
{
    /// <summary>
    /// Registers the IScreenInfoService of this platform (also as a hosted service): WindowsScreenInfoService on
    /// Windows, NullScreenInfoService elsewhere.
    /// </summary>
    public static void SetupScreenInfoService(WebApplicationBuilder builder)
    {
        if (OperatingSystem.IsWindows())
        {
            AddScreenInfoService<WindowsScreenInfoService>(builder.Services);
        }
        else
        {
            AddScreenInfoService<NullScreenInfoService>(builder.Services);
        }
    }

    private static void AddScreenInfoService<T>(IServiceCollection services) where T : BackgroundService, IScreenInfoService
    {
        // T is registered once, and both forwarding registrations resolve that same instance.
        // AddHostedService<T> on its own would build a second object, apart from the one consumers
        // query.
        services.AddSingleton<T>();
        services.AddSingleton<IScreenInfoService>(sp => sp.GetRequiredService<T>());
        services.AddHostedService(sp => sp.GetRequiredService<T>());
    }
}
