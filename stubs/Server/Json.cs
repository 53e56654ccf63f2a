// Part of the game's server stand-in: small helpers over System.Text.Json nodes.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AlmeliaServer;

public static class Json
{
    public static double Num(JsonNode node, double fallback = 0)
    {
        if (node is not JsonValue value) return fallback;
        switch (value.GetValueKind())
        {
            case JsonValueKind.Number: return double.Parse(value.ToJsonString(), CultureInfo.InvariantCulture);
            case JsonValueKind.True: return 1;
            case JsonValueKind.False: return 0;
            case JsonValueKind.String:
                return double.TryParse(value.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : fallback;
            default: return fallback;
        }
    }

    public static int Int(JsonObject obj, string key, int fallback = 0) =>
        obj == null || obj[key] == null ? fallback : (int)Num(obj[key], fallback);

    public static long Long(JsonObject obj, string key, long fallback = 0) =>
        obj == null || obj[key] == null ? fallback : (long)Num(obj[key], fallback);

    public static string Str(JsonObject obj, string key, string fallback = null)
    {
        JsonNode node = obj?[key];
        if (node == null) return fallback;
        return node is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : node.ToJsonString();
    }

    public static bool Bool(JsonObject obj, string key, bool fallback = false)
    {
        JsonNode node = obj?[key];
        if (node is not JsonValue v) return fallback;
        return v.GetValueKind() switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Number => Num(v) != 0,
            JsonValueKind.String => v.GetValue<string>() is string s && (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)),
            _ => fallback,
        };
    }

    public static JsonObject Obj(JsonObject parent, string key)
    {
        if (parent[key] is JsonObject o) return o;
        o = new JsonObject();
        parent[key] = o;
        return o;
    }

    public static JsonArray Arr(JsonObject parent, string key)
    {
        if (parent[key] is JsonArray a) return a;
        a = new JsonArray();
        parent[key] = a;
        return a;
    }

    public static JsonNode Clone(JsonNode node) => node?.DeepClone();

    /// <summary>A string parameter that holds JSON, parsed; null when it is not JSON.</summary>
    public static JsonNode ParseOrNull(string text)
    {
        if (string.IsNullOrEmpty(text)) return null;
        try { return JsonNode.Parse(text); } catch (JsonException) { return null; }
    }

    public static string Iso(DateTime utc) => utc.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

    public static long EpochMs(DateTime utc) => (long)(utc.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds;
}
