// Stand-in for SimpleJSON (JSON.Parse, JSONNode), handing the parsing on to System.Text.Json. As in SimpleJSON,
// a missing key or index gives a node that compares equal to null, has Value "" and Count 0, and can be indexed
// further; values convert to string and int. A JSON null literal reads as the value "null".
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        /// <summary>Null for empty text, as SimpleJSON; malformed text throws.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            return new JSONNode(JsonNode.Parse(aJSON, null, options), false);
        }
    }

    public class JSONNode
    {
        readonly JsonNode node;
        readonly bool missing;

        internal JSONNode(JsonNode node, bool missing) { this.node = node; this.missing = missing; }

        static readonly JSONNode Missing = new JSONNode(null, true);

        public JSONNode this[string aKey]
        {
            get
            {
                if (node is JsonObject o && aKey != null && o.TryGetPropertyValue(aKey, out var child)) return new JSONNode(child, false);
                return Missing;
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (node is JsonArray a && aIndex >= 0 && aIndex < a.Count) return new JSONNode(a[aIndex], false);
                if (node is JsonObject o && aIndex >= 0 && aIndex < o.Count) return new JSONNode(o.ElementAt(aIndex).Value, false);
                return Missing;
            }
        }

        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;

        public string Value
        {
            get
            {
                if (missing) return "";
                if (node == null) return "null";
                if (node is JsonValue v)
                {
                    var e = v.GetValue<JsonElement>();
                    switch (e.ValueKind)
                    {
                        case JsonValueKind.String: return e.GetString();
                        case JsonValueKind.True: return "true";
                        case JsonValueKind.False: return "false";
                        // Numbers keep their text as written, so 1.50 gives "1.50" and 1e3 gives
                        // "1e3"; SimpleJSON stores a double and would give "1.5" and "1000".
                        default: return e.GetRawText();
                    }
                }
                return "";
            }
        }

        public int AsInt
        {
            get
            {
                string s = Value;
                if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
        }

        /// <summary>The node as JSON text.</summary>
        public override string ToString() => missing ? "" : node == null ? "null" : node.ToJsonString();

        public static implicit operator string(JSONNode d) => (object)d == null || d.missing ? null : d.Value;

        static bool IsNull(object o) => o == null || (o is JSONNode n && n.missing);
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return b is JSONNode n ? ReferenceEquals(a.node, n.node) : b is string s && a.Value == s;
        }
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => node != null ? node.GetHashCode() : 0;
    }
}
