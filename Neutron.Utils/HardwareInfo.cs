using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Neutron.Utils;

/// <summary>
/// Hardware information required to uniquely identify a machine.
/// </summary>
[ExcludeFromCodeCoverage(Justification = "Relies on system hardware calls that will differ based on the specific hardware configuration of each host.")]
public abstract class HardwareInfo
{
    /// <summary>
    /// Retrieves a unique identifier for the machine this code is executing on.
    /// </summary>
    /// <returns>A unique identifier for the machine this code is executing on.</returns>
    public static Guid GetId()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            using var key =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            var machineGuid =
                (key?.GetValue(@"MachineGuid")?.ToString()) ??
                throw new InvalidOperationException("Unable to retrieved Machine Guid from Windows registry.");
            try
            {
                // When converting the machineGuid to a byte array, the bytes are already in the correct order.
                // If we get the string ordering back out a Guid-99c9c0ee-43c3-4da8-834d-d0d764ff3d18 will be the string value,
                // but, if we get a byte array and treat it as a Guid the bytes will be swapped so we will receive:
                //
                // EE-C0-C9-99-C3-43-A8-4D-83-4D-D0-D7-64-FF-3D-18, which is not the same.
                return GuidMac(Guid.Parse(machineGuid).ToByteArray(bigEndian: true));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to convert Machine Guid registry value to a valid Guid", ex);
            }
        }
        else
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The first existing file wins, so a machine with both files always uses
            // /etc/machine-id.
            const string
                etcMachineId = "/etc/machine-id"/* Typical on most Linux systems */,
                varLibDbusMachineId = "/var/lib/dbus/machine-id"/* Typical on Linux systems with an older D-Bus implementation that don't implement /etc/machine-id */;
            var filePath =
                File.Exists(etcMachineId) ? etcMachineId :
                File.Exists(varLibDbusMachineId) ? varLibDbusMachineId :
                throw new InvalidOperationException(
                $"Unable to retrieve hardware GUID because neither {etcMachineId} nor {varLibDbusMachineId} exist.");
            using var reader = new StreamReader(filePath);
            var line = reader.ReadLine() ?? throw new InvalidOperationException($"Unexpected end of file for {filePath}");
            try
            {
                // The first line must be exactly 32 hex digits to give the 16 bytes GuidMac
                // requires; anything else ends in the wrapped exception below.
                return GuidMac(Convert.FromHexString(line));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Error reading into a Guid from {filePath}", ex);
            }
        }

        // Platforms other than Windows and Linux always reach this throw.
        throw new NotImplementedException("The OS that neutron is running on is not supported at this time.");
    }

    /// <summary>
    /// Gets the client machine name.
    /// </summary>
    public static string GetName() => Dns.GetHostName();

    /// <summary>
    /// Gets the first <c>IPv4</c> address that isn't the loop back address.
    /// </summary>
    public static string GetLocalIpAddress(ILogger? logger = null)
    {
        try
        {
            using Socket socket = new(AddressFamily.InterNetwork, SocketType.Dgram, 0);
            // Connecting a UDP socket sends no packet; it only makes the OS pick the outbound
            // route, whose local address is then read back.
            socket.Connect("8.8.8.8", 65530);
            var endPoint = socket.LocalEndPoint as IPEndPoint;
            if (endPoint != null)
            {
                return endPoint.Address.ToString();
            }
        }
        catch (Exception ex)
        {
            if (logger != null)
            {
                logger.LogWarning(ex, "Unable to determine ip address by connecting to remote system, falling back to another method.");
            }
        }

        // Reached both when the connect throws and when no IPv4 endpoint comes back.
        return GetLocalIpAddressInternal();

        // Fallback method for determining the local IP address.
        string GetLocalIpAddressInternal()
        {
            // Interfaces that are up and not loopback; those with a gateway are preferred below.
            var operationalInterfaces = NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .ToArray();

            var ipv4Address = operationalInterfaces
            .Where(nic => nic.GetIPProperties().GatewayAddresses.Count > 0)
            .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
            .Where(ipInfo => ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(ipInfo => ipInfo.Address.ToString())
            .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(ipv4Address))
            {
                return ipv4Address;
            }

            var ipAddr = operationalInterfaces
            .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
            .Where(ipInfo => ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(ipInfo => ipInfo.Address.ToString())
            .FirstOrDefault(addr => ipFormat.IsMatch(addr));

            // With no usable address the loopback text is returned instead of throwing.
            return ipAddr ?? "127.0.0.1";
        }
    }

    /// <summary>
    /// Hashing the machine id rather than returning it keeps the raw id out of the result while
    /// staying stable for the same machine.
    /// </summary>
    private static Guid GuidMac(byte[] machineGuid)
    {
        // Only 16-byte inputs are accepted, matching the size of a Guid.
        if (machineGuid.Length != 16)
        {
            throw new ArgumentOutOfRangeException(nameof(machineGuid));
        }

        using var hmac = new HMACSHA256(machineGuid);
        // The machine id is the HMAC key and the fixed namespace is the message; the 32-byte
        // digest is cut to the 16 bytes a Guid holds.
        var hash = hmac.ComputeHash(guidMacNamespace.ToByteArray(bigEndian: true)).Take(16).ToArray();

        // Sets the version nibble to 4 so the result reads as a version 4 Guid.
        hash[6] = (byte)(0x40 | (hash[6] & 0x0f));
        // Sets the top two bits of byte 8 to 10, the RFC 4122 variant.
        hash[8] = (byte)(0x80 | (hash[8] & 0x3f));
        // Big-endian reading keeps the bytes in the positions the version and variant bits were
        // written to.
        return new Guid(hash, bigEndian: true);
    }

    /// <summary>
    /// Each octet must have one to three digits; the pattern does not bound values to 255.
    /// </summary>
    private static readonly Regex ipFormat = new Regex(@"^(\d{1,3}\.){3}(\d{1,3})$");

    /// <summary>
    /// Changing this value changes every identifier produced by GetId.
    /// </summary>
    private static readonly Guid guidMacNamespace = Guid.Parse("6599B7FB-B72C-4AD1-8F99-6B6E3BC7CD27");

    /// <summary>
    /// Logs machine info like operating system, processors, and memory.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public static void LogMachineInfo(ILogger logger)
    {
        // The WMI queries below are Windows-only, so other platforms log nothing.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return;
        }

        logger.LogInformation("Environment: OSPlatform: {0}, Version: {1}, Locale: {2}",
            Environment.OSVersion.Platform.ToString(), Environment.OSVersion.Version.ToString(), System.Globalization.CultureInfo.CurrentCulture.Name);

        var clockSpeed = 0;
        using (var cosSearcher = new ManagementObjectSearcher(@"SELECT MaxClockSpeed, ExtClock, L2CacheSize, L3CacheSize FROM Win32_Processor"))
        {
            foreach (var item in cosSearcher.Get())
            {
                // On machines with several processors only the last one's speed is kept.
                clockSpeed = Convert.ToInt32(item["MaxClockSpeed"]);
            }
        }

        var logicalProcessors = 0;
        using (var wqlSearcher = new ManagementObjectSearcher(@"SELECT NumberOfLogicalProcessors FROM Win32_Processor"))
        {
            foreach (var item in wqlSearcher.Get())
            {
                // Logical processors are summed across all processor entries.
                logicalProcessors += Convert.ToInt32(item["NumberOfLogicalProcessors"]);
            }
        }

        ulong mbOfMemory = 0u;
        using (var memSearcher = new ManagementObjectSearcher(@"SELECT TotalPhysicalMemory FROM Win32_ComputerSystem"))
        {
            foreach (var item in memSearcher.Get())
            {
                // 1048576 bytes is one MB; 16 GiB of memory logs as 16384.
                mbOfMemory += (ulong)item["TotalPhysicalMemory"] / 1048576;
            }
        }

        logger.LogInformation("Processor: {0} MHz, Logical processors: {1}, Physical memory: {2} MB",
            clockSpeed, logicalProcessors, mbOfMemory);

        using var searcher = new ManagementObjectSearcher(@"SELECT Caption, Version, SerialNumber FROM Win32_OperatingSystem");
        foreach (var os in searcher.Get())
        {
            logger.LogInformation("Operating System: {0} {1} {2}",
                os["Caption"], os["Version"], os["SerialNumber"]);
        }
    }
}
