using LiteDB;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Neutron.Dashboards;

/// <summary>
///     A dashboard storage implementation that also stores Satellite widgets' templates in the dashboards database.
/// </summary>
public class SatelliteDashboardStorage : DashboardStorage
{
    /// <summary>
    /// Null when no configuration is given or the key is absent, which turns off backup cleanup in
    /// ClearDashboards.
    /// </summary>
    private readonly string? _backupRoot;

    /// <inheritdoc />
    public SatelliteDashboardStorage(ILiteDatabase database, IConfiguration? configuration, ILogger<DashboardStorage>? logger = null) : base(database, logger)
    {
        if (configuration != null)
        {
            string? backupRoot = configuration.GetSection("DashboardsAutoBackupDirectory").Value;
            // Expands environment variables such as %APPDATA% so the configured folder can be
            // machine-relative.
            _backupRoot = backupRoot != null ? Environment.ExpandEnvironmentVariables(backupRoot) : null;
        }
    }

    /// <inheritdoc />
    public override Task ClearDashboards()
    {
        // Without a backup folder, or before any backup made it, there is nothing to remove.
        if (_backupRoot == null || !Directory.Exists(_backupRoot))
        {
            return base.ClearDashboards();
        }

        // Find previous backups and remove them
        var backups = Directory.GetDirectories(_backupRoot, $"{DashboardUtils.DashboardBackupFilenamePrefix}*")
            .OrderByDescending(f => Directory.GetCreationTime(f))
            .ToList();
        foreach (string backup in backups)
        {
            try
            {
                // Recursive delete, since each backup is a folder with contents.
                Directory.Delete(backup, true);
            } catch (Exception e)
            {
                // A failed delete is logged and skipped so the remaining backups are still tried
                // and the dashboards are still cleared.
                _logger.LogWarning(e, $"Failed to delete previous dashboards backup: {backup}");
            }
        }

        return base.ClearDashboards();
    }
}
