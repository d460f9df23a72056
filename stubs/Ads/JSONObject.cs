// Stands in for the Xchange ad SDK's JSON node: parses JSON text; a node converts to string, int and float.
using System.Globalization;
using System.Text.Json;

namespace XchangeAd
{
    public class JSONObject
    {
        private readonly JsonElement _value;
        private readonly bool _exists;

        public JSONObject(string json) : this(JsonDocument.Parse(json).RootElement.Clone(), true)
        {
        }

        private JSONObject(JsonElement value, bool exists)
        {
            _value = value;
            _exists = exists;
        }

        /// <summary>
        /// The member of that name; a node holding nothing when missing.
        /// </summary>
        public JSONObject this[string key]
        {
            get
            {
                if (_exists && _value.ValueKind == JsonValueKind.Object && _value.TryGetProperty(key, out var child))
                {
                    return new JSONObject(child, true);
                }
                return new JSONObject(default, false);
            }
        }

        public override string ToString()
        {
            return (string)this ?? string.Empty;
        }

        public static implicit operator string(JSONObject node)
        {
            if (node == null || !node._exists || node._value.ValueKind == JsonValueKind.Null)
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
