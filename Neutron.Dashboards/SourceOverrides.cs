using System.Text.Json.Serialization;

namespace Neutron.Dashboards;

/// <summary>
///     This object contains a mapping of sources to other sources: a source (or id) provided will be remapped to another
///     source.
/// </summary>
public class SourceOverrides
{
    public static string SettingsDirectory;
    public static string SettingFile;

    public SourceOverrides(Dictionary<string, string> sourceOverrideMappings)
    {
        SourceOverrideMappings = sourceOverrideMappings;
    }

    /// <summary>
    /// Deserialization fails when the sourceOverrides key is missing, rather than leaving the
    /// mapping null.
    /// </summary>
    [JsonPropertyName("sourceOverrides")]
    [JsonRequired]
    public Dictionary<string, string> SourceOverrideMappings { get; set; }

    static SourceOverrides()
    {
        SettingFile = "settings.json";
        // Settings live under the machine-wide application data folder, shared by all users.
        var applicationDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "obralia",
            "logstream",
            "registry"
        );
        SettingsDirectory = applicationDataFolder ?? "";
    }
}
