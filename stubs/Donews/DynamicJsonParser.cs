// Stand-in for the Donews dynamic JSON parser (an outside library no package registry serves):
// ParseJson reads a JSON text with System.Text.Json into dynamic objects, the members InvokeParser reads.
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;

namespace Donews
{
    public static class DynamicJsonParser
    {
        /// <summary>
        /// An object becomes an ExpandoObject (members by name), an array a List of values, a number a long
        /// (or a double when it has a fraction), a string a string, true/false a bool, null null.
        /// </summary>
        public static dynamic ParseJson(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToValue(document.RootElement);
            }
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    IDictionary<string, object> obj = new ExpandoObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj[property.Name] = ToValue(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ToValue).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? (object)l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
