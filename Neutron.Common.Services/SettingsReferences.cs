/*
 * Names the configuration sections and keys the server reads, together with the in-memory and
 * default database locations and the production environment name.
 */
namespace Neutron.Common.Services;

/// <summary>
/// Section and key names of the server's settings.
/// </summary>
public static class SettingsReferences
{
    public const string ServerConfiguration = "ServerConfiguration";

    public const string InstanceIdKey = "InstanceId";

    public const string InstanceNameKey = "InstanceName";

    public const string InstanceAddressKey = "InstanceAddress";

    public const string Gc = "Gc";

    public const string ResourceMonitoringSection = "ResourceMonitoring";

    public const string StorageConfiguration = "StorageConfiguration";

    /// <summary>
    /// ":memory:" is the path that DuckDB and SQLite take for a database held only in memory, not
    /// in a file.
    /// </summary>
    public const string InMemoryDatabaseLocation = ":memory:";

    public const string DefaultDatabaseFileName = "neutron.db";
}

public static class EnvNames
{
    public const string Production = "Production";
}
