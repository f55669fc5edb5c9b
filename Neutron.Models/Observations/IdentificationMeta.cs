namespace Neutron.Models.Observations;

/// <summary>
/// Contiene metadatos sobre el proceso de identificación y evento de datos observacionales.
/// </summary>
public record IdentificationMeta(string Name, string Description);
