namespace Neutron.Models.Observations;

/// <summary>
/// Representa un valor clasificado dentro de un dominio de datos observacionales,
/// incluyendo metadatos de interpretación y códigos de error asociados.
/// </summary>
public record ClassificationValue(string Value, ClassificationMeta? Meta = default, int? ErrorCode = default) : IDataValue;
