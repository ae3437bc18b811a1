// Stand-in for SimpleJSON (namespace SimpleJSON), the small JSON library. Not the library's code:
// written from what the game calls. JSON.Parse reads standard JSON into a tree of nodes: objects
// (keys in file order), arrays, strings, numbers, true/false and null. Indexing a node by a key it
// lacks gives an empty node (Value "", no children) rather than null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses a JSON text. Throws FormatException, with the offset, on malformed input.</summary>
        public static JSONNode Parse(string json)
        {
            if (json == null)
            {
                throw new ArgumentNullException(nameof(json));
            }
            return new JSONParser(json).ParseDocument();
        }
    }

    /// <summary>Any JSON value.</summary>
    public abstract class JSONNode
    {
        /// <summary>The member with this key; an empty node when there is none or this is not an object.</summary>
        public virtual JSONNode this[string key]
        {
            get { return new JSONMissing(); }
        }

        /// <summary>The value as text: a string's contents, a number or true/false as written, "" otherwise.</summary>
        public virtual string Value
        {
            get { return ""; }
        }

        /// <summary>The children: an object's member values in order, an array's elements; none for other values.</summary>
        public virtual IEnumerator<JSONNode> GetEnumerator()
        {
            yield break;
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            // A missing key gives a new JSONMissing, which has no == overload, so comparing it
            // with null gives false in this stub; in SimpleJSON the node for a missing key
            // compares equal to null.
            get { return key != null && members.TryGetValue(key, out JSONNode node) ? node : new JSONMissing(); }
        }

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (string key in keys)
            {
                yield return members[key];
            }
        }

        /// <summary>A repeated key keeps its first place and takes the later value.</summary>
        internal void Add(string key, JSONNode value)
        {
            if (!members.ContainsKey(key))
            {
                keys.Add(key);
            }
            members[key] = value;
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (JSONNode item in items)
            {
                yield return item;
            }
        }

        internal void Add(JSONNode item)
        {
            items.Add(item);
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string data;

        public JSONString(string value)
        {
            data = value ?? "";
        }

        public override string Value
        {
            get { return data; }
        }
    }

    public class JSONNumber : JSONNode
    {
        private readonly string literal;

        internal JSONNumber(string literal)
        {
            this.literal = literal;
        }

        public override string Value
        {
            // The number's text comes back exactly as written, so 1.50 stays "1.50"; SimpleJSON
            // stores a double and writes it back, giving "1.5".
            get { return literal; }
        }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool data;

        public JSONBool(bool value)
        {
            data = value;
        }

        public override string Value
        {
            get { return data ? "true" : "false"; }
        }
    }

    /// <summary>
    /// Value here falls back to the base class and gives "", and the node does not compare equal to
    /// null; SimpleJSON's JSONNull gives "null" as its Value and compares equal to null.
    /// </summary>
    public class JSONNull : JSONNode
    {
    }

    /// <summary>What indexing gives for a key that is not there.</summary>
    internal sealed class JSONMissing : JSONNode
    {
    }

    internal sealed class JSONParser
    {
        private readonly string text;
        private int pos;

        public JSONParser(string text)
        {
            this.text = text;
        }

        public JSONNode ParseDocument()
        {
            if (pos < text.Length && text[pos] == '\uFEFF')
            {
                pos++;
            }
            JSONNode root = ParseValue();
            SkipWhitespace();
            if (pos < text.Length)
            {
                throw Error("unexpected '" + text[pos] + "' after the end of the document");
            }
            return root;
        }

        private JSONNode ParseValue()
        {
            SkipWhitespace();
            if (pos >= text.Length)
            {
                throw Error("unexpected end of text, a value was expected");
            }
            char c = text[pos];
            switch (c)
            {
                case '{':
                    return ParseObject();
                case '[':
                    return ParseArray();
                case '"':
                    return new JSONString(ParseString());
                case 't':
                    ExpectWord("true");
                    return new JSONBool(true);
                case 'f':
                    ExpectWord("false");
                    return new JSONBool(false);
                case 'n':
                    ExpectWord("null");
                    return new JSONNull();
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ParseNumber();
            }
            throw Error("unexpected '" + c + "', a value was expected");
        }

        private JSONObject ParseObject()
        {
            JSONObject obj = new JSONObject();
            pos++;
            SkipWhitespace();
            if (Peek() == '}')
            {
                pos++;
                return obj;
            }
            while (true)
            {
                SkipWhitespace();
                if (Peek() != '"')
                {
                    throw Error("a quoted key was expected");
                }
                string key = ParseString();
                SkipWhitespace();
                Expect(':');
                obj.Add(key, ParseValue());
                SkipWhitespace();
                char c = Peek();
                pos++;
                if (c == '}')
                {
                    return obj;
                }
                if (c != ',')
                {
                    pos--;
                    throw Error("',' or '}' was expected in an object");
                }
            }
        }

        private JSONArray ParseArray()
        {
            JSONArray array = new JSONArray();
            pos++;
            SkipWhitespace();
            if (Peek() == ']')
            {
                pos++;
                return array;
            }
            while (true)
            {
                array.Add(ParseValue());
                SkipWhitespace();
                char c = Peek();
                pos++;
                if (c == ']')
                {
                    return array;
                }
                if (c != ',')
                {
                    pos--;
                    throw Error("',' or ']' was expected in an array");
                }
            }
        }

        private string ParseString()
        {
            pos++;
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                if (pos >= text.Length)
                {
                    throw Error("unterminated string");
                }
                char c = text[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= text.Length)
                {
                    throw Error("unterminated escape");
                }
                char e = text[pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        // Characters outside the BMP arrive as two \u escapes (a surrogate pair),
                        // which simply follow each other in the string.
                        if (pos + 4 > text.Length || !int.TryParse(text.AsSpan(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out int code))
                        {
                            throw Error("\\u must be followed by four hex digits");
                        }
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default:
                        pos--;
                        throw Error("unknown escape '\\" + e + "'");
                }
            }
        }

        private JSONNumber ParseNumber()
        {
            int start = pos;
            if (Peek() == '-')
            {
                pos++;
            }
            int digits = SkipDigits();
            if (digits == 0)
            {
                throw Error("a digit was expected");
            }
            if (Peek() == '.')
            {
                pos++;
                if (SkipDigits() == 0)
                {
                    throw Error("a digit was expected after '.'");
                }
            }
            if (Peek() == 'e' || Peek() == 'E')
            {
                pos++;
                if (Peek() == '+' || Peek() == '-')
                {
                    pos++;
                }
                if (SkipDigits() == 0)
                {
                    throw Error("a digit was expected in the exponent");
                }
            }
            return new JSONNumber(text.Substring(start, pos - start));
        }

        private int SkipDigits()
        {
            int start = pos;
            while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9')
            {
                pos++;
            }
            return pos - start;
        }

        private void ExpectWord(string word)
        {
            if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
            {
                throw Error("'" + word + "' was expected");
            }
            pos += word.Length;
        }

        private void Expect(char c)
        {
            if (Peek() != c)
            {
                throw Error("'" + c + "' was expected");
            }
            pos++;
        }

        private char Peek()
        {
            return pos < text.Length ? text[pos] : '\0';
        }

        private void SkipWhitespace()
        {
            while (pos < text.Length && (text[pos] == ' ' || text[pos] == '\t' || text[pos] == '\n' || text[pos] == '\r'))
            {
                pos++;
            }
        }

        private FormatException Error(string message)
        {
            return new FormatException("JSON: " + message + " at offset " + pos + ".");
        }
    }
}
