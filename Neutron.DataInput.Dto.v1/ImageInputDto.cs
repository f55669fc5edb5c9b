namespace Neutron.DataInput.Dto.v1
{
    /// <summary>
    /// Metadata describing an image input (name and description).
    /// </summary>
    /// <param name="Name">Image short name</param>
    /// <param name="Description">Image details</param>
    public record ImageMetaDto(
        string Name,
        string Description);

    /// <summary>
    /// Image input with URI including MIME (data:base64...) and metadata.
    /// </summary>
    /// <param name="Uri">URL or URI base64:jpg:65w4e6rv5w6v46v4w65v4w65v4 b64 encoded, jpg mime image URI</param>
    /// <param name="Meta">Metadata describing an image input (name and description).</param>
    /// <param name="ErrorCode">Image input may fail. Error code identifies the source and cause of failure</param>
    /// <param name="Error">Image input may fail. In that case, Error property holds the error details</param>
    public record ImageInputDto(
        string Uri,
        ImageMetaDto? Meta = null,
        int? ErrorCode = null,
        int? Error = null);
}
