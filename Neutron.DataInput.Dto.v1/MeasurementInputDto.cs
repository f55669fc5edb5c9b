/*
 * Carries one measurement bound from JSON: a nullable value with optional metadata, limit and
 * tolerance objects, and two separate nullable error fields.
 */
using System.Text.Json.Serialization;

namespace Neutron.DataInput.Dto.v1
{
    public class MeasurementInputDto
    {
        /// <summary>
        /// The attribute makes System.Text.Json use this empty constructor and then fill the
        /// properties through their init setters.
        /// </summary>
        [JsonConstructor]
        public MeasurementInputDto() { }

        /// <summary>
        /// This constructor leaves Limits and Tolerance null.
        /// </summary>
        public MeasurementInputDto(double? value, MeasurementMetaDto meta = null, int? errorCode = null)
        {
            Value = value;
            Meta = meta;
            ErrorCode = errorCode;
        }

        [JsonPropertyName("value")]
        public double? Value { get; init; }

        [JsonPropertyName("meta")]
        public MeasurementMetaDto Meta { get; init; }

        [JsonPropertyName("limits")]
        public MeasurementInputLimitsDto Limits { get; init; }

        [JsonPropertyName("tolerance")]
        public MeasurementInputToleranceDto Tolerance { get; init; }

        [JsonPropertyName("errorCode")]
        public int? ErrorCode { get; init; }

        [JsonPropertyName("error")]
        public int? Error { get; init; }
    }
}
