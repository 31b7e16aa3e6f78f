// Stand-in for MiniJSON (the global MiniJson class that ships with the game's plugins). Decoding
// is handed to System.Text.Json and gives back what MiniJSON gives: Dictionary<string, object>
// for an object, List<object> for an array, long for a whole number, double for any other number,
// string, bool, or null. Text that is not JSON decodes to null.
using System.Collections.Generic;
using System.Text.Json;

public static class MiniJson
{
    public static object JsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (var doc = JsonDocument.Parse(json))
                return Convert(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var obj = new Dictionary<string, object>();
                foreach (var p in e.EnumerateObject()) obj[p.Name] = Convert(p.Value);
                return obj;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                string raw = e.GetRawText();
                long whole;
                if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out whole)) return whole;
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }
}
