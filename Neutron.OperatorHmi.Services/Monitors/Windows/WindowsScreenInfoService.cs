/*
 * Lists the machine's monitors as ScreenInfo records, using one of two Windows sources.
 * GetAllScreens checks the current process's session. An interactive session enumerates monitors
 * through user32 callbacks. Session 0, which has no interactive desktop, queries WMI for desktop
 * monitors instead. The callback path fills a new ScreenCollector on each call and copies its list
 * out, so calls share no state. ExecuteAsync does no background work and completes immediately.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ResourceStrings;

namespace Neutron.OperatorHmi.Services.Monitors.Windows;

public class WindowsScreenInfoService : BackgroundService, IScreenInfoService
{
    private readonly ILogger<WindowsScreenInfoService>? _logger;

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(nint hdc, nint lprcClip,
        MonitorEnumProc lpfnEnum, nint dwData);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool GetMonitorInfo(nint hMonitor, ref MonitorInfoEx lpmi);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    private struct MonitorInfoEx
    {
        public int cbSize;
        public Rect monitorRect;
        public Rect workRect;
        public uint flags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string deviceName;
    }

    private delegate bool MonitorEnumProc(nint hMonitor, nint hdcMonitor,
        ref Rect lprcMonitor, nint dwData);

    public WindowsScreenInfoService(ILogger<WindowsScreenInfoService>? logger = null)
    {
        _logger = logger;
    }

    public ScreenInfo[] GetAllScreens()
    {
        using var process = System.Diagnostics.Process.GetCurrentProcess();

        if (process.SessionId != 0)
        {
            return GetAllScreensFromDisplayMonitors();
        }

        return GetAllScreensFromWmi();
    }

    private ScreenInfo[] GetAllScreensFromWmi()
    {
        if (!OperatingSystem.IsWindows()) throw new PlatformNotSupportedException();

        var allScreens = new List<ScreenInfo>();

        try
        {
            // The first argument is the management scope, read from the resource table; the query
            // returns one object per desktop monitor that WMI reports.
            using var searcher = new ManagementObjectSearcher(
                StringResourceReader.LoadString(338),
                "SELECT * FROM Win32_DesktopMonitor");
            foreach (ManagementObject desktopMonitor in searcher.Get())
            {
                var screenInfo = new ScreenInfo
                {
                    DeviceName = desktopMonitor["DeviceID"]?.ToString() ?? string.Empty,
                    IsPrimary = false,
                };

                allScreens.Add(screenInfo);
            }

            return allScreens.ToArray();
        }
        catch (Exception exc)
        {
            // Any failure in the query is logged as a warning, or skipped when no logger was
            // injected, and the method then returns an empty array instead of throwing.
            _logger?.LogWarning(exc, exc.Message);
        }

        return Array.Empty<ScreenInfo>();
    }

    private ScreenInfo[] GetAllScreensFromDisplayMonitors()
    {
        var collector = new ScreenCollector();
        // The delegate only needs to stay alive for this synchronous call; the callback fills
        // collector.screens before it returns.
        EnumDisplayMonitors(nint.Zero, nint.Zero,
            new MonitorEnumProc(collector.OnMonitorEnum), nint.Zero);
        return collector.screens.ToArray();
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        return Task.CompletedTask;
    }

    private sealed class ScreenCollector
    {
        public List<ScreenInfo> screens = [];

        internal bool OnMonitorEnum(nint hMonitor, nint hdcMonitor, ref Rect lprcMonitor, nint dwData)
        {
            var mi = new MonitorInfoEx();
            // cbSize must hold the struct size before the call so that GetMonitorInfo fills the
            // extended layout, including the 32-character device name.
            mi.cbSize = Marshal.SizeOf(typeof(MonitorInfoEx));
            // A monitor whose info can't be read is skipped, and returning true keeps the
            // enumeration going to the next monitor.
            if (!GetMonitorInfo(hMonitor, ref mi))
                return true;
            var screenInfo = new ScreenInfo
            {
                DeviceName = mi.deviceName,
                IsPrimary = (mi.flags & 1U) != 0,
            };
            screens.Add(screenInfo);
            return true;
        }
    }
}
