namespace Neutron.Models.Observations;

/// <summary>
/// Contiene metadatos sobre el proceso de clasificación de datos observacionales.
/// </summary>
public record ClassificationMeta(string Name, string Description, string[] Categories);
