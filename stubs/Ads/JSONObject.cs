// Stands in for the Xchange ad SDK's JSON node: parses JSON text; a node converts to string, int and float.
using System.Globalization;
using System.Text.Json;

namespace XchangeAd
{
    public class JSONObject
    {
        // Undefined when the member is missing.
        private readonly JsonElement _value;

        public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement.Clone())
        {
        }

        private JSONObject(JsonElement value)
        {
            _value = value;
        }

        // The member of that name; a node holding nothing when missing.
        public JSONObject this[string key]
        {
            get
            {
                if (_value.ValueKind == JsonValueKind.Object && _value.TryGetProperty(key, out var child))
                {
                    return new JSONObject(child);
                }
                return new JSONObject(default(JsonElement));
            }
        }

        public static implicit operator string(JSONObject node)
        {
            if (node == null || node._value.ValueKind == JsonValueKind.Undefined || node._value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            return node._value.ValueKind == JsonValueKind.String ? node._value.GetString() : node._value.GetRawText();
        }

        public static implicit operator float(JSONObject node)
        {
            return (float)ToDouble(node);
        }

        public static implicit operator int(JSONObject node)
        {
            return (int)ToDouble(node);
        }

        private static double ToDouble(JSONObject node)
        {
            double.TryParse((string)node, NumberStyles.Float, CultureInfo.InvariantCulture, out var d);
            return d;
        }
    }
}
