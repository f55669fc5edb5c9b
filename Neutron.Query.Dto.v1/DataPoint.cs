/*
 * Immutable record pairing a timestamp with a value of any type T.
 */
namespace Neutron.Query.Dto.v1;

public record DataPoint<T>(System.DateTime Timestamp, T Value);
