namespace Neutron.DataInput.Dto.v1;

/// <summary>
/// Metadata for classification enrichment
/// </summary>
/// <param name="Name">The name of this metadata</param>
/// <param name="Description">Indicates the description for the metadata</param>
public record ClassificationMetaDto(string Name, string Description, string[] Categories);
