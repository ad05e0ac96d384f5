// Stand-in for SimpleJSON (JSON.Parse / JSONNode; third-party script package). Parsing is handed to Newtonsoft.Json;
// a missing index or key reads as a node that == null, like SimpleJSON's lazy nodes.
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new StringReader(aJSON)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                // Numbers with a fraction become decimal, which keeps trailing zeros, so Value of
                // 1.0 reads "1.0"; SimpleJSON stores a double and gives "1".
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                return JSONNode.Wrap(JToken.ReadFrom(reader));
            }
        }
    }

    public class JSONNode
    {
        private static readonly JSONNode missing = new JSONNode(null);

        private readonly JToken token;

        private JSONNode(JToken token) { this.token = token; }

        internal static JSONNode Wrap(JToken token) { return token == null ? missing : new JSONNode(token); }

        private bool IsNullish { get { return token == null || token.Type == JTokenType.Null; } }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (token is JArray array)
                    return aIndex >= 0 && aIndex < array.Count ? Wrap(array[aIndex]) : missing;
                if (token is JObject obj)
                    return aIndex >= 0 && aIndex < obj.Count ? Wrap(obj.Properties().ElementAt(aIndex).Value) : missing;
                return missing;
            }
        }

        public JSONNode this[string aKey]
        {
            get { return token is JObject obj && aKey != null && obj.TryGetValue(aKey, out var v) ? Wrap(v) : missing; }
        }

        public string Value
        {
            get
            {
                if (token is JValue v)
                {
                    if (v.Type == JTokenType.Null) return "null";
                    if (v.Type == JTokenType.String) return (string)v.Value;
                    if (v.Type == JTokenType.Boolean) return (bool)v.Value ? "true" : "false";
                    return System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                }
                return "";
            }
        }

        public override string ToString() { return token == null ? "" : token.ToString(Formatting.None); }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a.IsNullish;
            bool bNull = b == null || (b is JSONNode n && n.IsNullish);
            if (aNull || bNull) return aNull && bNull;
            return b is JSONNode other && ReferenceEquals(a.token, other.token);
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object obj) { return this == obj; }

        public override int GetHashCode() { return token == null ? 0 : token.GetHashCode(); }
    }
}
