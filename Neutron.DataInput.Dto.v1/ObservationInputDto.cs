/*
 * Binds one observation from JSON: its timestamp, required source info, optional ids and job id,
 * error lists, and string-keyed maps of measurements, classifications, identifications and images.
 */
namespace Neutron.DataInput.Dto.v1
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Represents input data read by Passive sensors
    /// </summary>
    public class ObservationInputDto
    {
        [JsonPropertyName("id")]
        public Guid? Id { get; init; }

        [JsonPropertyName("timestamp")]
        public DateTime Timestamp { get; init; }

        /// <summary>
        /// Because the property is marked required, System.Text.Json rejects JSON without "src",
        /// and object initializers must set it.
        /// </summary>
        [JsonPropertyName("src")]
        public required SourceInfoDto SourceInfo { get; init; }

        [JsonPropertyName("parentId")]
        public Guid? ParentId { get; init; }

        [JsonPropertyName("jId")]
        public string? JobId { get; init; }

        [JsonPropertyName("errors")]
        public ErrorInfoInputDto[]? Errors { get; init; }

        /// <summary>
        /// "error" and "errors" bind to separate arrays, and nothing here merges them.
        /// </summary>
        [JsonPropertyName("error")]
        public ErrorInfoInputDto[]? Error { get; init; }

        /// <summary>
        /// The JSON key "read" fills this map, which stays null when the key is absent.
        /// </summary>
        [JsonPropertyName("read")]
        public Dictionary<string, MeasurementInputDto>? Measurements { get; init; }

        [JsonPropertyName("derive")]
        public Dictionary<string, ClassificationInputDto>? Classifications { get; init; }

        [JsonPropertyName("identify")]
        public Dictionary<string, IdentificationInputDto>? Identifications { get; init; }

        [JsonPropertyName("image")]
        public Dictionary<string, ImageInputDto>? Images { get; init; }
    }
}
