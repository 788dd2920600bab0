/*
 * Converts between JSON text and .NET objects with System.Text.Json. The typed path deserializes
 * directly, while the untyped path walks a JsonDocument into lists, dictionaries and plain values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Torridex.Client
{
    /// <summary>
    /// JSON 文本与对象之间的转换。
    /// </summary>
    public static class Json
    {
        public static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json);
        }

        /// <summary>
        /// 不指定类型的转换：数组为 List（全是字符串时为 List&lt;string&gt;），对象为 Dictionary，其余为字符串、数或布尔值。
        /// </summary>
        public static object DeserializeJsonToObject(string json)
        {
            // The document is disposed when the using block ends, which is why ToObject copies
            // every value out rather than returning JsonElements.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement);
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Array:
                    // An empty array passes All, so [] becomes an empty List<string>. A mixed
                    // array such as ["a",1] becomes a List<object> holding "a" and 1.0.
                    if (element.EnumerateArray().All(e => e.ValueKind == JsonValueKind.String))
                        return element.EnumerateArray().Select(e => e.GetString()).ToList();
                    return element.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.Object:
                    // Duplicate property names make ToDictionary throw ArgumentException.
                    return element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // Every number becomes a double, so 3 comes back as 3.0, and integers beyond
                    // 2^53 lose precision.
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    // JSON null and any other kind give null.
                    return null;
            }
        }
    }
}
