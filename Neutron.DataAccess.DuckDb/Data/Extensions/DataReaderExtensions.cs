using System.Data.Common;
using System.Text.Json;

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

    /// <summary>
    /// Reads a JSON column (web naming, as the values are written) into T; JSON null yields default(T).
    /// </summary>
    public static T? GetJsonData<T>(this DbDataReader reader, int ordinal = 0) =>
        JsonSerializer.Deserialize<T>(reader.GetString(ordinal), JsonSerializerOptions.Web);
}
