/*
 * Immutable data value holding an identification string, with optional metadata and error code.
 */
namespace Neutron.Models.Observations;

public record IdentificationValue(
    string Value,
    IdentificationMeta Meta = null,
    int? ErrorCode = null
) : IDataValue;
