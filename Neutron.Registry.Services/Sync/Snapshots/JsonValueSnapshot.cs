/*
 * Keeps the latest JSON value of a synced item and the time it was set, taking the initial value
 * from SyncData and then replacing both on each ValueChange.
 */
using System.Text.Json.Nodes;

namespace Sync.Snapshots;

internal class JsonValueSnapshot
{
    private JsonNode? _JsonValue;
    private DateTime _Timestamp;

    public JsonValueSnapshot(Cognex.Edge.Messages.Sync.SyncData data)
    {
        LoadInitial(data);
    }

    public DateTime GetTimestamp() => _Timestamp;

    public JsonNode? GetJsonValue() => _JsonValue;

    public void LoadInitial(Cognex.Edge.Messages.Sync.SyncData model)
    {
        // Without an initial value, or with a non-JSON one, the value stays null and the timestamp
        // stays at its default unless set earlier.
        if (model.InitialValue is null)
            return;

        if (model.InitialValue.ValueTypeCase != Cognex.Edge.Messages.Sync.SyncValue.ValueTypeOneofCase.JsonValue)
            return;

        _JsonValue = JsonNode.Parse(model.InitialValue.JsonValue.Memory.Span);
        _Timestamp = DateTime.UtcNow;
    }

    public void ApplyChange(Cognex.Edge.Messages.Sync.ValueChange change)
    {
        // Changes carry their own timestamp, whereas the initial load stamps the current UTC time.
        _Timestamp = change.Timestamp.ToDateTime();
        _JsonValue = JsonNode.Parse(change.Value.JsonValue.Span);
    }
}
