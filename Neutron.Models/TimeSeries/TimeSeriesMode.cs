namespace Neutron.Models.TimeSeries;

/// <summary>
/// Raw returns the stored points; Continuous bins them into evenly spaced slots of the resolution.
/// </summary>
public enum TimeSeriesMode
{
    Raw,
    Continuous
}
