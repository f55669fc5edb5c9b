using System.Text.Json;
using System.Text.Json.Serialization;

namespace Neutron.Utils;

/// <summary>
/// System.Text.Json options.
/// </summary>
public abstract class JsonOptions
{
    /// <summary>
    /// Gets the default JSON Serializer options for this application.
    /// </summary>
    public static readonly JsonSerializerOptions Default = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() },
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };
}
