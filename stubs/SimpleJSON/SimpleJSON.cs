// Stand-in for SimpleJSON (the 2017+ flavour), written from the game's callers; JSON parsing is handed to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
    public static class JSON
    {
        // Blank text gives an empty object, so a missing save can be filled from its template.
        public static JSONNode Parse(string aJSON)
        {
            string text = (aJSON ?? "").TrimStart('\uFEFF');
            if (text.Trim().Length == 0)
            {
                return new JSONObject();
            }
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(text, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = FromElement(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr[-1] = FromElement(item);
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONValue(JSONValueKind.String, e.GetString());
                case JsonValueKind.Number:
                    return new JSONValue(JSONValueKind.Number, e.GetRawText());
                case JsonValueKind.True:
                    return new JSONValue(JSONValueKind.Bool, "true");
                case JsonValueKind.False:
                    return new JSONValue(JSONValueKind.Bool, "false");
                default:
                    return new JSONValue(JSONValueKind.Null, "");
            }
        }
    }

    public abstract class JSONNode
    {
        // Reading a missing key or index gives a "lazy" node; assigning through it attaches it to this node.
        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazy(this, null); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazy(this, aKey); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count { get { return 0; } }
        public virtual bool IsArray { get { return false; } }
        public virtual bool IsObject { get { return false; } }
        public virtual bool IsBoolean { get { return false; } }
        public virtual bool IsNumber { get { return false; } }
        public virtual bool IsString { get { return false; } }
        internal virtual bool IsNullLike { get { return false; } }

        // A node of another kind gives a fresh empty container that is not attached anywhere.
        public virtual JSONArray AsArray { get { return new JSONArray(); } }
        /// <summary>
        /// The library's AsArray and AsObject give null for a node of another kind. Here the caller
        /// gets an empty container instead, so a null test after them does not catch a wrong kind,
        /// and whatever is added to that container is not kept in the tree.
        /// </summary>
        public virtual JSONObject AsObject { get { return new JSONObject(); } }

        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
            set { Assign(JSONValueKind.Number, FormatDouble(value)); }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
            set { Assign(JSONValueKind.Number, FormatFloat(value)); }
        }

        public long AsLong
        {
            get
            {
                long v;
                return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)AsDouble;
            }
            set { Assign(JSONValueKind.Number, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)AsDouble;
            }
            set { Assign(JSONValueKind.Number, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public bool AsBool
        {
            get
            {
                bool v;
                // Text other than "true" or "false" counts as true here only when it parses to a
                // nonzero number, so "yes" and "0" both read false; the library's AsBool counts
                // any non-empty text as true.
                return bool.TryParse(Value, out v) ? v : AsDouble != 0.0;
            }
            set { Assign(JSONValueKind.Bool, value ? "true" : "false"); }
        }

        // Turns a value node into the given value in place; containers ignore it.
        internal virtual void Assign(JSONValueKind kind, string text)
        {
        }

        public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            yield break;
        }

        internal abstract void WriteTo(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // A missing-key node and a JSON null both compare equal to null.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = a is null || a.IsNullLike;
            bool bNull = b is null || (b is JSONNode n && n.IsNullLike);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator JSONNode(string s)
        {
            return s is null ? new JSONValue(JSONValueKind.Null, "") : new JSONValue(JSONValueKind.String, s);
        }

        public static implicit operator JSONNode(int n) { return new JSONValue(JSONValueKind.Number, n.ToString(CultureInfo.InvariantCulture)); }
        public static implicit operator JSONNode(long n) { return new JSONValue(JSONValueKind.Number, n.ToString(CultureInfo.InvariantCulture)); }
        public static implicit operator JSONNode(float n) { return new JSONValue(JSONValueKind.Number, FormatFloat(n)); }
        public static implicit operator JSONNode(double n) { return new JSONValue(JSONValueKind.Number, FormatDouble(n)); }
        public static implicit operator JSONNode(bool b) { return new JSONValue(JSONValueKind.Bool, b ? "true" : "false"); }
        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> pair) { return pair.Value; }

        /// <summary>
        /// A missing key or a JSON null gives "" here, because only a C# null is tested; the
        /// library tests with its overloaded ==, so such a node gives null there.
        /// </summary>
        public static implicit operator string(JSONNode d) { return d is null ? null : d.Value; }
        public static implicit operator int(JSONNode d) { return d is null ? 0 : d.AsInt; }
        public static implicit operator long(JSONNode d) { return d is null ? 0L : d.AsLong; }
        public static implicit operator float(JSONNode d) { return d is null ? 0f : d.AsFloat; }
        public static implicit operator double(JSONNode d) { return d is null ? 0.0 : d.AsDouble; }
        public static implicit operator bool(JSONNode d) { return d is not null && d.AsBool; }

        // What a container keeps when handed a node: a C# null or an unassigned lazy node becomes a JSON null.
        internal static JSONNode Stored(JSONNode node)
        {
            if (node is JSONLazy lazy)
            {
                node = lazy.Made;
            }
            return node is null ? new JSONValue(JSONValueKind.Null, "") : node;
        }

        // Whole numbers are written without exponent or decimals; others round-trip.
        internal static string FormatDouble(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                return "0";
            }
            if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
            {
                return ((long)d).ToString(CultureInfo.InvariantCulture);
            }
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string FormatFloat(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f) || (f == Math.Floor(f) && Math.Abs(f) < 1e15))
            {
                return FormatDouble(f);
            }
            return f.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ' || char.IsSurrogate(c))
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        // Setting an index below 0 or past the end appends.
        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazy(this, null); }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                {
                    m_List.Add(Stored(value));
                }
                else
                {
                    m_List[aIndex] = Stored(value);
                }
            }
        }

        public override JSONNode this[string aKey]
        {
            set { m_List.Add(Stored(value)); }
        }

        public override int Count { get { return m_List.Count; } }
        public override bool IsArray { get { return true; } }
        public override JSONArray AsArray { get { return this; } }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (JSONNode node in m_List)
            {
                yield return new KeyValuePair<string, JSONNode>(string.Empty, node);
            }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                m_List[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                return m_Dict.TryGetValue(aKey, out node) ? node : new JSONLazy(this, aKey);
            }
            set { m_Dict[aKey] = Stored(value); }
        }

        // By position, in insertion order; setting past the end is ignored.
        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.GetAt(aIndex).Value : new JSONLazy(this, null); }
            set
            {
                if (aIndex >= 0 && aIndex < m_Dict.Count)
                {
                    m_Dict.SetAt(aIndex, Stored(value));
                }
            }
        }

        public override int Count { get { return m_Dict.Count; } }
        public override bool IsObject { get { return true; } }
        public override JSONObject AsObject { get { return this; } }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return m_Dict.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> pair in m_Dict)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                pair.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    internal enum JSONValueKind
    {
        String,
        Number,
        Bool,
        Null
    }

    // String, number, bool or null. A number keeps its text, so 64-bit integers stay exact.
    internal class JSONValue : JSONNode
    {
        private static readonly Regex NumberText = new Regex(@"^-?(0|[1-9][0-9]*)(\.[0-9]+)?([eE][+-]?[0-9]+)?$");

        private JSONValueKind m_Kind;
        private string m_Text;

        public JSONValue(JSONValueKind kind, string text)
        {
            m_Kind = kind;
            m_Text = text ?? "";
        }

        // A number or bool keeps its kind when given matching text; anything else makes it a string.
        public override string Value
        {
            // A JSON null reads as "" here, while the library's null node reads as the text
            // "null".
            get { return m_Kind == JSONValueKind.Null ? "" : m_Text; }
            set
            {
                string s = value ?? "";
                bool keep = (m_Kind == JSONValueKind.Number && NumberText.IsMatch(s))
                    || (m_Kind == JSONValueKind.Bool && (s == "true" || s == "false"));
                if (!keep)
                {
                    m_Kind = JSONValueKind.String;
                }
                m_Text = s;
            }
        }

        public override bool IsBoolean { get { return m_Kind == JSONValueKind.Bool; } }
        public override bool IsNumber { get { return m_Kind == JSONValueKind.Number; } }
        public override bool IsString { get { return m_Kind == JSONValueKind.String; } }
        internal override bool IsNullLike { get { return m_Kind == JSONValueKind.Null; } }

        internal override void Assign(JSONValueKind kind, string text)
        {
            m_Kind = kind;
            m_Text = text;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (m_Kind == JSONValueKind.String)
            {
                WriteString(sb, m_Text);
            }
            else
            {
                sb.Append(m_Kind == JSONValueKind.Null ? "null" : m_Text);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj is null)
            {
                return IsNullLike;
            }
            if (obj is JSONNode n)
            {
                if (IsNullLike || n.IsNullLike)
                {
                    return IsNullLike && n.IsNullLike;
                }
                if (IsNumber && n.IsNumber)
                {
                    return m_Text == n.Value || (AsDouble == n.AsDouble && AsLong == n.AsLong);
                }
                return !IsNumber && IsString == n.IsString && IsBoolean == n.IsBoolean && m_Text == n.Value;
            }
            if (obj is string s)
            {
                return IsString && m_Text == s;
            }
            if (obj is bool b)
            {
                return IsBoolean && AsBool == b;
            }
            if (obj is int || obj is long)
            {
                return IsNumber && AsDouble == Convert.ToDouble(obj) && AsLong == Convert.ToInt64(obj);
            }
            if (obj is float || obj is double)
            {
                return IsNumber && AsDouble == Convert.ToDouble(obj);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return IsNumber ? AsDouble.GetHashCode() : Value.GetHashCode();
        }
    }

    // A missing key or index. It reads as empty; the first assignment through it adds a node to its parent
    // (an object for ["key"], an array for [index], a value for AsInt/Value/...), and later use goes to that node.
    internal class JSONLazy : JSONNode
    {
        private readonly JSONNode m_Parent;
        private readonly string m_Key;
        private JSONNode m_Made;

        public JSONLazy(JSONNode parent, string key)
        {
            m_Parent = parent;
            m_Key = key;
        }

        internal JSONNode Made { get { return m_Made; } }

        private T Make<T>(T node) where T : JSONNode
        {
            if (m_Key is null)
            {
                m_Parent[-1] = node;
            }
            else
            {
                m_Parent[m_Key] = node;
            }
            m_Made = node;
            return node;
        }

        public override JSONNode this[int aIndex]
        {
            get { return m_Made is null ? new JSONLazy(this, null) : m_Made[aIndex]; }
            set
            {
                if (m_Made is null)
                {
                    Make(new JSONArray())[aIndex] = value;
                }
                else
                {
                    m_Made[aIndex] = value;
                }
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return m_Made is null ? new JSONLazy(this, aKey) : m_Made[aKey]; }
            set
            {
                if (m_Made is null)
                {
                    Make(new JSONObject())[aKey] = value;
                }
                else
                {
                    m_Made[aKey] = value;
                }
            }
        }

        public override string Value
        {
            get { return m_Made is null ? "" : m_Made.Value; }
            set
            {
                if (m_Made is null)
                {
                    Make(new JSONValue(JSONValueKind.String, value));
                }
                else
                {
                    m_Made.Value = value;
                }
            }
        }

        public override int Count { get { return m_Made is null ? 0 : m_Made.Count; } }
        public override bool IsArray { get { return m_Made is not null && m_Made.IsArray; } }
        public override bool IsObject { get { return m_Made is not null && m_Made.IsObject; } }
        public override bool IsBoolean { get { return m_Made is not null && m_Made.IsBoolean; } }
        public override bool IsNumber { get { return m_Made is not null && m_Made.IsNumber; } }
        public override bool IsString { get { return m_Made is not null && m_Made.IsString; } }
        internal override bool IsNullLike { get { return m_Made is null || m_Made.IsNullLike; } }

        public override JSONArray AsArray { get { return m_Made is null ? Make(new JSONArray()) : m_Made.AsArray; } }
        public override JSONObject AsObject { get { return m_Made is null ? Make(new JSONObject()) : m_Made.AsObject; } }

        internal override void Assign(JSONValueKind kind, string text)
        {
            if (m_Made is null)
            {
                Make(new JSONValue(kind, text));
            }
            else
            {
                m_Made.Assign(kind, text);
            }
        }

        public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            return m_Made is null ? base.GetEnumerator() : m_Made.GetEnumerator();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (m_Made is null)
            {
                sb.Append("null");
            }
            else
            {
                m_Made.WriteTo(sb);
            }
        }

        public override bool Equals(object obj)
        {
            if (m_Made is not null)
            {
                return m_Made.Equals(obj);
            }
            return obj is null || (obj is JSONNode n && n.IsNullLike);
        }

        public override int GetHashCode()
        {
            return m_Made is null ? 0 : m_Made.GetHashCode();
        }
    }
}
