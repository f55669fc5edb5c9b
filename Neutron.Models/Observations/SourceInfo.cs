/*
 * Immutable description of a data source: a required Id plus optional name, description, type,
 * parent Id and string attribute map.
 */
using System.Collections.Generic;

namespace Neutron.Models.Observations;

public record SourceInfo(
    string Id,
    string Name = null,
    string Description = null,
    string SourceType = null,
    string ParentId = null,
    IDictionary<string, string> Attributes = null
)
{
    /// <summary>
    /// Factory that passes its arguments unchanged to the positional constructor, in the same
    /// order.
    /// </summary>
    public static SourceInfo Create(
        string id,
        string name = null,
        string description = null,
        string sourceType = null,
        string parentId = null,
        IDictionary<string, string> attributes = null)
        => new(id, name, description, sourceType, parentId, attributes);

}
