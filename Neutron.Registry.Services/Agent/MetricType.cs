/*
 * Defines eight metric kinds with explicit numeric values.
 */
namespace Neutron.Registry.Services.Agent;

public enum MetricType
{
    /// <summary>
    /// Numbering starts at 1, so default(MetricType), which is 0, matches no member.
    /// </summary>
    Measurement = 1,
    Classification = 2,
    Identification = 3,
    Counter = 4,
    Text = 5,
    Image = 6,
    Location = 7,
    ResultSequence = 8,
}
