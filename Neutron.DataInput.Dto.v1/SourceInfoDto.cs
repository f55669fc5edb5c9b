using System.Collections.Generic;

namespace Neutron.DataInput.Dto.v1
{
    /// <summary>
    /// Describes where an input came from. Only Id is required at construction; every other member
    /// may stay null. ParentId lets sources nest, so a device can sit under another source.
    /// Attributes holds extra key-value pairs that have no member of their own.
    /// </summary>
    public class SourceInfoDto
    {
        /// <summary>
        /// Source unique ID
        /// </summary>
        public required string Id { get; init; }

        /// <summary>
        /// Source short human readable name
        /// </summary>
        public string? Name { get; init; }
        /// <summary>
        /// Source long human readable description
        /// </summary>
        public string? Description { get; init; }
        /// <summary>
        /// Source type for metadata
        /// </summary>
        public string? SourceType { get; init; }
        /// <summary>
        /// Physical or logical device type where the data was measured e.g. camera, weight scale, barcode scanner.
        /// </summary>
        public string? DeviceType { get; init; }
        /// <summary>
        /// Parent source ID if the source is nested
        /// </summary>
        public string? ParentId { get; init; }
        /// <summary>
        /// Additional source metadata, key-value pairs
        /// </summary>
        public IDictionary<string, string>? Attributes { get; init; }
    }
}
