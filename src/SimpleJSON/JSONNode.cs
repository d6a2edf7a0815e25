/*
 * Reads JSON text into a tree of nodes and gives typed access to their values. Parse walks the
 * text once with a shared index: ParseValue looks at the first character to build an object, an
 * array, a quoted string or a bare literal, calling itself for nested values and ParseString for
 * quoted text. Base JSONNode members return empty defaults that subclasses override, and the As
 * properties convert a node's text with the invariant culture. Equality is by reference, except
 * that a JSONLazyCreator compares equal to null.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7
    }

    /// <summary>
    /// A JSON value: an object (JSONClass), an array (JSONArray) or text (JSONData).
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// Base defaults: the indexers give null and ignore writes, Value is empty and Count is
        /// zero, so a node type that overrides none of them behaves as an empty leaf.
        /// </summary>
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            // Keyless adds go through the keyed overload with an empty key, so a subclass only
            // needs to override Add(string, JSONNode).
            Add("", aItem);
        }

        public virtual JSONNode Remove(string aKey) { return null; }
        public virtual JSONNode Remove(int aIndex) { return null; }
        public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual void Serialize(BinaryWriter aWriter)
        {
        }

        public virtual int AsInt
        {
            // Failed parsing leaves 0: "3.5" gives 0 here because NumberStyles.Integer refuses the
            // decimal point, while AsFloat gives 3.5.
            get { int v; int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v); return v; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            get { float v; float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual double AsDouble
        {
            get { double v; double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v); return v; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            // bool.TryParse ignores case and surrounding spaces, so "True" gives true; "1" or any
            // text it cannot parse gives false.
            get { bool v; bool.TryParse(Value, out v); return v; }
            set { Value = value ? "true" : "false"; }
        }

        // A missing key (a lazy creator) reads as null.
        public static implicit operator string(JSONNode d)
        {
            // d == null uses the overloaded operator below, which is how a lazy creator comes out
            // as null instead of its empty Value.
            return d == null ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            // b is typed object, so b == null is a plain reference test and does not call this
            // operator again.
            if (b == null && a is JSONLazyCreator)
                return true;
            // Otherwise only the same instance is equal: two nodes holding the same text compare
            // unequal.
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Equals and GetHashCode both stay reference-based, so they agree with each other in
            // hash collections.
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder();
            // A null text escapes to an empty string; characters not listed, including '/' and
            // other control characters, pass through unchanged, so a"b becomes a\"b.
            foreach (char c in aText ?? "")
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Parses JSON text. Numbers, true, false and null are kept as their text in a JSONData.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            // i is passed by ref through every helper so they all advance the same position; text
            // after the first complete value is not read.
            return ParseValue(aJSON, ref i);
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            // Nothing checks for the end of the text, so truncated input such as "[1" reads past
            // the end and throws IndexOutOfRangeException.
            if (s[i] == '{')
            {
                JSONClass obj = new JSONClass();
                i++;
                SkipSpace(s, ref i);
                while (s[i] != '}')
                {
                    string key = ParseString(s, ref i);
                    SkipSpace(s, ref i);
                    // The separator is skipped without checking that it is a colon.
                    i++; // ':'
                    obj.Add(key, ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    // Commas between members are optional; a missing comma is accepted, and so is
                    // a trailing one.
                    if (s[i] == ',')
                    {
                        i++;
                        SkipSpace(s, ref i);
                    }
                }
                // Steps past the closing brace. Trace for {"a":1}: the key "a" leaves i at 4, the
                // colon moves it to 5, the bare value 1 stops at the brace at 6, and this makes i
                // 7.
                i++;
                return obj;
            }
            if (s[i] == '[')
            {
                JSONArray array = new JSONArray();
                i++;
                SkipSpace(s, ref i);
                while (s[i] != ']')
                {
                    // As with objects, a missing comma or a trailing comma such as [1,] is
                    // accepted.
                    array.Add(ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (s[i] == ',')
                        i++;
                    SkipSpace(s, ref i);
                }
                i++;
                return array;
            }
            if (s[i] == '"')
                return new JSONData(ParseString(s, ref i));
            // A bare literal ends at a comma, a closing bracket or brace, whitespace or the end of
            // the text; nothing checks that it is a valid number or keyword.
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0)
                i++;
            return new JSONData(s.Substring(start, i - start));
        }

        static string ParseString(string s, ref int i)
        {
            StringBuilder result = new StringBuilder();
            i++; // '"'
            // The loop ends only at an unescaped quote: an escaped quote is consumed with its
            // backslash below, so it never reaches this test.
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c == '\\')
                {
                    c = s[i++];
                    // Escapes not listed keep the escaped character itself, which is how \", \\
                    // and \/ come out as ", \ and /.
                    switch (c)
                    {
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'u': c = (char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber); i += 4; break;
                    }
                }
                result.Append(c);
            }
            i++;
            return result.ToString();
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override void Add(string aKey, JSONNode aItem)
        {
            // The key is ignored; items are kept in insertion order.
            m_List.Add(aItem);
        }

        public override string ToString()
        {
            // Each child is written with its own ToString and separated by ", ".
            return "[" + string.Join(", ", m_List) + "]";
        }
    }

    /// <summary>
    /// What a missing key of a JSONClass returns: equal to null.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        /// <summary>
        /// Both arguments are ignored; the node keeps no link to a parent or a key.
        /// </summary>
        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
        }

        public override string Value
        {
            // Reads as empty text, so AsInt, AsFloat and AsDouble give 0 and AsBool gives false.
            get { return ""; }
        }

        public override string ToString()
        {
            return "";
        }
    }
}
