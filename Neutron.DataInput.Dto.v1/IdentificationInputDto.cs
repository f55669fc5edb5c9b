namespace Neutron.DataInput.Dto.v1
{
    /// <summary>
    /// Identify a part or object by code (e.g., barcode or explicit ID).
    /// </summary>
    /// <param name="Value">Identification code</param>
    /// <param name="Meta">Meta data, associated with identification code</param>
    /// <param name="ErrorCode">Identification may fail. Error code identifies the source and cause of failure</param>
    /// <param name="Error">Identification may fail. In that case, Error property holds the error details</param>
    public record IdentificationInputDto(
        string Value,
        IdentificationMetaDto? Meta = null,
        int? ErrorCode = null,
        int? Error = null);
}
