using System.Data.Common;

namespace Data.Extensions;

/// <summary>
/// Null-tolerant column reads for DbDataReader result rows.
/// </summary>
internal static class DataReaderExtensions
{
    /// <summary>
    /// DBNull yields default(T): null for references/nullables, zero for value types.
    /// </summary>
    public static T? GetFieldOrDefault<T>(this DbDataReader reader, int ordinal) =>
        reader.IsDBNull(ordinal) ? default : reader.GetFieldValue<T>(ordinal);
}
