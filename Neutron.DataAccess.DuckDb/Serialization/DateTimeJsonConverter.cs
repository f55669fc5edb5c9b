/*
 * Converts DateTime to and from JSON strings. Reading uses DateTime.Parse under the current
 * culture, and writing uses a format pattern taken from the string resource table.
 */
using System.Text.Json.Serialization;
using System.Text.Json;
using Neutron.DataAccess;

namespace Neutron.DataAccess.Serialization;

internal class DateTimeJsonConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader utf8JsonReader, Type type, JsonSerializerOptions options)
    {
        string? str = utf8JsonReader.GetString();
        if (str != null)
            return DateTime.Parse(str);
        // A JSON null has no string, so this throws rather than returning a default DateTime.
        throw new InvalidOperationException();
    }

    public override void Write(
        Utf8JsonWriter utf8JsonWriter,
        DateTime dateTimeValue,
        JsonSerializerOptions options)
    {
        utf8JsonWriter.WriteStringValue(dateTimeValue.ToString(Resources.Strings.TXlCpBW7ik(4440)));
    }
}
