// Stands in for the Boomlagoon JSON plug-in's JSONObject and JSONArray, the rest of the library
// whose JsonValue is in src/Boomlagoon/JSON/. Parse hands the text to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        readonly OrderedDictionary<string, JsonValue> values = new OrderedDictionary<string, JsonValue>();

        public JSONObject()
        {
        }

        /// <summary>A deep copy.</summary>
        public JSONObject(JSONObject other)
        {
            foreach (var pair in other.values)
            {
                values[pair.Key] = new JsonValue(pair.Value);
            }
        }

        /// <summary>Adds the value, or replaces the one the key has.</summary>
        public void Add(string key, JsonValue value)
        {
            values[key] = value;
        }

        public void Remove(string key)
        {
            values.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        /// <summary>Null when the key is missing.</summary>
        public JsonValue GetValue(string key)
        {
            values.TryGetValue(key, out JsonValue value);
            return value;
        }

        public double GetNumber(string key)
        {
            var value = Get(key, JsonType.Number);
            return value == null ? double.NaN : value.Number;
        }

        public JSONObject GetObject(string key)
        {
            var value = Get(key, JsonType.Object);
            return value == null ? null : value.Obj;
        }

        JsonValue Get(string key, JsonType type)
        {
            var value = GetValue(key);
            if (value == null || value.Type != type)
            {
                DebugLog.Error("JSONObject: " + key + " is not a " + type);
                return null;
            }
            return value;
        }

        /// <summary>The object the text holds, or null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                using (var document = JsonDocument.Parse(text))
                {
                    var root = document.RootElement;
                    return root.ValueKind == JsonValueKind.Object ? ToValue(root).Obj : null;
                }
            }
            catch (JsonException e)
            {
                DebugLog.Error("JSONObject.Parse: " + e.Message);
                return null;
            }
        }

        internal static JsonValue ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, ToValue(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray())
                    {
                        array.Add(ToValue(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return new JsonValue(JsonType.Null);
            }
        }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var pair in values)
            {
                parts.Add(new JsonValue(pair.Key) + ":" + pair.Value);
            }
            return "{" + string.Join(",", parts) + "}";
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JSONArray
    {
        readonly List<JsonValue> values = new List<JsonValue>();

        public JSONArray()
        {
        }

        /// <summary>A deep copy.</summary>
        public JSONArray(JSONArray other)
        {
            foreach (var value in other.values)
            {
                values.Add(new JsonValue(value));
            }
        }

        public void Add(JsonValue value)
        {
            values.Add(value);
        }

        public override string ToString()
        {
            return "[" + string.Join(",", values) + "]";
        }
    }
}
