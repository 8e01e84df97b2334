/*
 * Models one JSON value as a tagged union. Type says which of Str, Number, Obj, Array or Boolean
 * holds the data, and the other properties keep their defaults. The constructors and implicit
 * conversions set both the tag and the matching property, so raw values can be used wherever a
 * JsonValue is expected. The copy constructor copies the tagged property and builds new JSONObject
 * or JSONArray instances from the source's. ToString writes the value as JSON text according to
 * the tag. DebugLog forwards messages to Unity's console.
 */
using System;

namespace Boomlagoon.JSON
{
    internal static class DebugLog
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Error(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    public enum JsonType { String, Number, Object, Array, Boolean, Null }

    public class JsonValue
    {
        public JsonValue(JsonType type)
        {
            Type = type;
        }

        public JsonValue(string str)
        {
            Type = JsonType.String;
            Str = str;
        }

        public JsonValue(double number)
        {
            Type = JsonType.Number;
            Number = number;
        }

        /// <summary>
        /// A null JSONObject gives a Null value rather than an Object with no content, so ToString
        /// prints "null" instead of calling into a missing object.
        /// </summary>
        public JsonValue(JSONObject obj)
        {
            if (obj == null)
            {
                Type = JsonType.Null;
            }
            else
            {
                Type = JsonType.Object;
                Obj = obj;
            }
        }

        public JsonValue(JSONArray array)
        {
            Type = JsonType.Array;
            Array = array;
        }

        public JsonValue(bool b)
        {
            Type = JsonType.Boolean;
            Boolean = b;
        }


        /// <summary>
        /// Only the property named by the tag is copied, and Parent is not copied, so it starts
        /// null. A source whose Type is Null copies just the tag.
        /// </summary>
        public JsonValue(JsonValue other)
        {
            Type = other.Type;
            switch (Type)
            {
                case JsonType.String:
                    Str = other.Str;
                    break;

                case JsonType.Boolean:
                    Boolean = other.Boolean;
                    break;

                case JsonType.Number:
                    Number = other.Number;
                    break;

                case JsonType.Object:
                    if (other.Obj != null)
                    {
                        Obj = new JSONObject(other.Obj);
                    }
                    break;

                case JsonType.Array:
                    Array = new JSONArray(other.Array);
                    break;
            }
        }

        /// <summary>
        /// Only the constructors set the tag, so a value's kind is fixed once it is created. The
        /// data properties stay settable and are not checked against it.
        /// </summary>
        public JsonType Type { get; private set; }

        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set;  }

        /// <summary>
        /// No constructor here sets it, so it starts null in every new value and in copies.
        /// </summary>
        public JsonValue Parent { get; set; }

        #region Implicit Conversion Operators
        /// <summary>
        /// For example, assigning 3.5 where a JsonValue is expected yields Type Number with Number
        /// 3.5.
        /// </summary>
        public static implicit operator JsonValue(string str)
        {
            return new JsonValue(str);
        }

        public static implicit operator JsonValue(Double number)
        {
            return new JsonValue(number);
        }

        public static implicit operator JsonValue(JSONObject obj)
        {
            return new JsonValue(obj);
        }

        public static implicit operator JsonValue(JSONArray array)
        {
            return new JsonValue(array);
        }

        public static implicit operator JsonValue(bool b)
        {
            return new JsonValue(b);
        }
        #endregion

        public override string ToString()
        {
            switch (Type)
            {
                case JsonType.Object:
                    return Obj.ToString();

                case JsonType.Array:
                    return Array.ToString();

                case JsonType.Boolean:
                    return Boolean ? "true" : "false";

                case JsonType.Number:
                    // Invariant culture makes 1.5 print as "1.5" even where the locale writes
                    // decimals with a comma.
                    return Number.ToString(System.Globalization.CultureInfo.InvariantCulture);

                case JsonType.String:
                    // Str is written between double quotes as it is stored.
                    return "\"" + Str + "\"";

                case JsonType.Null:
                    return "null";

                // Only reached for a value outside the enum, such as an integer cast to JsonType.
                default:
                    return "null";
            }
        }

    }
}
