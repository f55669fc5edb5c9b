using System.Configuration;

namespace Neutron.Utils;

/// <summary>
/// Options for the garbage collector.
/// </summary>
public class GarbageCollectionOptions
{
    /// <summary>
    /// Gets or sets a value indicating whether manual intervals should be used for garbage collection.
    /// </summary>
    public bool ManualGcEnabled { get; set; }

    /// <summary>
    /// Gets or sets the time interval, in minutes, in which the garbage collector should be manually evoked.
    /// </summary>
    public double GcPeriodInMins { get; set; } = 5;

    /// <summary>
    /// Constructs a new instance of the <see cref="GarbageCollectionOptions"/> class.
    /// </summary>
    public static GarbageCollectionOptions FromAppConfig()
    {
        // A missing section or a section of another type gives null, and the lookups below then
        // parse null, which fails and falls back to the defaults.
        var collection = ConfigurationManager.GetSection("garbageCollection") as System.Collections.Specialized.NameValueCollection;
        // TryParse sets isEnabled to false on failure, so only a successful parse may supply the
        // value.
        bool enabledParsed = bool.TryParse(collection?["ManualGcEnabled"], out var isEnabled);
        bool periodParsed = double.TryParse(collection?["GcPeriodInMins"], out var minutes);

        // An unparsable or absent period keeps the same 5-minute default as the property
        // initialiser.
        return new GarbageCollectionOptions
        {
            ManualGcEnabled = enabledParsed ? isEnabled : false,
            GcPeriodInMins = periodParsed ? minutes : 5
        };
    }
}
