/*
 * Immutable name and description pair that describes an image value.
 */
namespace Neutron.Models.Observations;

public record ImageMeta(string Name, string Description);
