namespace Neutron.DataInput.Dto.v1;

/// <summary>
/// Metadata for identification enrichment
/// </summary>
/// <param name="Name">The name of this metadata</param>
/// <param name="Description">Indicates the description for the metadata</param>
public record IdentificationMetaDto(string Name, string Description);
