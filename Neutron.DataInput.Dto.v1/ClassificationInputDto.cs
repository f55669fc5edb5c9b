namespace Neutron.DataInput.Dto.v1;

/// <summary>
/// Metadata for classification enrichment
/// </summary>
/// <param name="Value">The name of this metadata</param>
/// <param name="Meta">The metadata object</param>

public record ClassificationInputDto(string Value, ClassificationMetaDto? Meta = null, int? ErrorCode = null, int? Error = null);
