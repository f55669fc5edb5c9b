/*
 * Lists the kinds of metric information as enum values, numbered implicitly from zero.
 */
namespace Neutron.Registry.Dto.v1
{
    public enum MetricInfoType
    {
        Measurement,
        Classification,
        Identification,
        Event,
        Image,
        Counter, 
        Text,
        Location,
        /// <summary>
        /// Implicit value 8; inserting a member above would renumber those after it.
        /// </summary>
        ResultSequence
    }
}
