namespace Neutron.DataInput.Dto.v1;

/// <summary>
/// Represents error information.
/// </summary>
public class ErrorInfoInputDto
{
    /// <summary>
    /// Gets the error code associated with the error.
    /// </summary>
    public int? Code { get; init; }

    /// <summary>
    /// Gets the error message describing the error.
    /// </summary>
    public string Message { get; init; }
}
