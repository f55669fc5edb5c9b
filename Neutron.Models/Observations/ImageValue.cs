/*
 * Immutable data value locating an image by URI, with optional metadata and error code.
 */
namespace Neutron.Models.Observations;

public record ImageValue(
    string Uri,
    ImageMeta Meta = null,
    int? ErrorCode = null
) : IDataValue;
