using System.Text.Json.Serialization;

namespace Neutron.Models.Observations;

/// <summary>
/// Represents a measurement value with unit, limit and description metadata
/// </summary>
/// <param name="Value">Observed value before the correction</param>
/// <param name="Meta">Measurement metadata</param>
/// <param name="Limits">Limits</param>
/// <param name="ErrorCode">If machine has to return error with this measurement, code is passed here</param>
public record MeasurementValue(
    double? Value,
    MeasurementMeta? Meta = default,
    MeasurementLimits? Limits = default,
    int? ErrorCode = default) : IDataValue;
