namespace Neutron.DataAccess;

/// <summary>
/// Current resolutions supported by the default Neutron database adapter
/// </summary>
public record DataResolutions(
    string[] Measurements,
    string[] Classifications,
    string[] Identifications,
    string[] Events,
    string[] Images,
    string[] Locations,
    string[] Text,
    string[] Counters);
