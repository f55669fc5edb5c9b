using System.Text.Json;
using System.Text.Json.Nodes;
using LiteDB;

namespace Neutron.Dashboards;

/// <summary>
///     Helpers for storing dashboards: the mapping of free-form JSON to and from LiteDB values.
/// </summary>
public static class DashboardUtils
{
    /// <summary>
    ///     The name every dashboards backup folder in DashboardsAutoBackupDirectory starts with.
    /// </summary>
    public const string DashboardBackupFilenamePrefix = "dashboards-backup-";

    /// <summary>
    ///     Maps a JSON node to a LiteDB value: objects to documents, arrays to arrays, numbers to Int32, Int64 or
    ///     Double. LiteDB compares document keys without regard to case.
    /// </summary>
    public static BsonValue FromJson(JsonNode? node)
    {
        switch (node)
        {
            case null:
                return BsonValue.Null;
            case JsonObject jsonObject:
                var document = new BsonDocument();
                foreach (KeyValuePair<string, JsonNode?> property in jsonObject)
                {
                    document[property.Key] = FromJson(property.Value);
                }
                return document;
            case JsonArray jsonArray:
                return new BsonArray(jsonArray.Select(FromJson));
        }

        JsonElement element = System.Text.Json.JsonSerializer.SerializeToElement(node);
        switch (element.ValueKind)
        {
            case JsonValueKind.String:
                return new BsonValue(element.GetString());
            case JsonValueKind.Number:
                if (element.TryGetInt32(out int i)) return new BsonValue(i);
                if (element.TryGetInt64(out long l)) return new BsonValue(l);
                return new BsonValue(element.GetDouble());
            case JsonValueKind.True:
            case JsonValueKind.False:
                return new BsonValue(element.GetBoolean());
            default:
                return BsonValue.Null;
        }
    }

    /// <summary>
    ///     Maps a LiteDB value back to a JSON node; the reverse of <see cref="FromJson" />.
    /// </summary>
    public static JsonNode? FromBson(BsonValue value)
    {
        switch (value.Type)
        {
            case BsonType.Null:
                return null;
            case BsonType.Document:
                return new JsonObject(value.AsDocument.Select(p => KeyValuePair.Create(p.Key, FromBson(p.Value))));
            case BsonType.Array:
                return new JsonArray(value.AsArray.Select(FromBson).ToArray());
            case BsonType.String:
                return JsonValue.Create(value.AsString);
            case BsonType.Int32:
                return JsonValue.Create(value.AsInt32);
            case BsonType.Int64:
                return JsonValue.Create(value.AsInt64);
            case BsonType.Double:
                return JsonValue.Create(value.AsDouble);
            case BsonType.Decimal:
                return JsonValue.Create(value.AsDecimal);
            case BsonType.Boolean:
                return JsonValue.Create(value.AsBoolean);
            default:
                // Values that JSON has no form for (dates, ids, binary) come back in LiteDB's extended JSON.
                return JsonNode.Parse(LiteDB.JsonSerializer.Serialize(value));
        }
    }
}
