using FluentValidation;

namespace Neutron.Models.Observations;

/// <summary>
/// Contiene información sobre errores emitidos por fuentes de datos, estaciones o sensores,
/// incluyendo códigos de error y mensajes descriptivos.
/// </summary>
public record ErrorInfo(int? Code, string Message);
