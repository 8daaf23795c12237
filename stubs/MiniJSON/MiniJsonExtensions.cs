// Stand-in for the cloud SDK's MiniJSON helper: parses a JSON object into a Hashtable (via System.Text.Json).
using System;
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
    /// <summary>
    /// Null when the text is not a JSON object. Integral numbers become long, others double.
    /// </summary>
    public static Hashtable hashtableFromJson(this string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    return null;
                return (Hashtable)ToValue(doc.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
        catch (ArgumentNullException)
        {
            return null;
        }
    }

    static object ToValue(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                    table[p.Name] = ToValue(p.Value);
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(ToValue(item));
                return list;
            case JsonValueKind.String:
                return e.GetString();
            // Integral numbers come back as long and others as double, whereas MiniJSON returns
            // every number as double.
            case JsonValueKind.Number:
                long l;
                if (e.TryGetInt64(out l))
                    return l;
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
