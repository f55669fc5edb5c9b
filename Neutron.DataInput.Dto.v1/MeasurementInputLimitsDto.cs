/*
 * Holds optional warning and critical thresholds, each with a low and a high side, bound from
 * JSON; a field stays null when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace Neutron.DataInput.Dto.v1
{
    public class MeasurementInputLimitsDto
    {
        [JsonPropertyName("warningLow")]
        public double? WarningLow { get; init; }

        [JsonPropertyName("warningHigh")]
        public double? WarningHigh { get; init; }

        [JsonPropertyName("criticalLow")]
        public double? CriticalLow { get; init; }

        [JsonPropertyName("criticalHigh")]
        public double? CriticalHigh { get; init; }
    }
}
