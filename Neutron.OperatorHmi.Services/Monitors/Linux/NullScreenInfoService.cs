/*
 * Returns an empty screen list and, as a hosted background service, finishes its work at once
 * without doing anything.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Extensions.Hosting;

namespace Neutron.OperatorHmi.Services.Monitors.Linux;

public class NullScreenInfoService : BackgroundService, IScreenInfoService
{
    public ScreenInfo[] GetAllScreens() => Array.Empty<ScreenInfo>();

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.CompletedTask;
    }
}
