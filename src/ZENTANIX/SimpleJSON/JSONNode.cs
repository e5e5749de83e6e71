/*
 * Holds a JSON value as a tree of nodes whose leaves keep their value as text, and reads such a
 * tree from a string. The base node answers every container member with an empty result (null
 * children, zero count, ignored setters), so derived nodes override only what they hold. Parse
 * walks the text once with one position passed by ref through every helper. ParseValue dispatches
 * on the first non-space character to ParseObject or ParseString, or reads a bare word. Each
 * helper leaves the position just past what it consumed, so its caller continues from there.
 */
namespace ZENTANIX.SimpleJSON
{
    using System;
    using System.IO;
    using System.Text;
    using System.Globalization;
    using System.Collections.Generic;

    /// <summary>
    /// Base of the JSON tree. Every value is kept as text; the As* members convert it, and Tag
    /// tells what kind of value the text holds.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// On a node that does not override it, reading any key gives null and assigning is
        /// ignored, so a lookup on a leaf returns null instead of throwing.
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return null;
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        /// <summary>
        /// Every As* getter parses this text. The base has none, so its conversions all give their
        /// fallback: 0, 0f, 0.0 or false.
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public JSONBinaryTag Tag { get; set; }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public virtual int AsInt
        {
            get
            {
                int v;
                // Integer style only, so "1.5" and "1e3" give 0. A value beyond int's range, such
                // as "3000000000", also gives 0.
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
            set
            {
                Value = value.ToString(CultureInfo.InvariantCulture);
                Tag = JSONBinaryTag.IntValue;
            }
        }

        public virtual float AsFloat
        {
            get
            {
                float v;
                // Text that is not a number gives 0f. The invariant culture makes the decimal
                // point '.' in both directions, whatever the machine's locale.
                return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
            }
            set
            {
                Value = value.ToString(CultureInfo.InvariantCulture);
                Tag = JSONBinaryTag.FloatValue;
            }
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
            set
            {
                Value = value.ToString(CultureInfo.InvariantCulture);
                Tag = JSONBinaryTag.DoubleValue;
            }
        }

        /// <summary>
        /// Stored as the text "true" or "false", which JSON output writes as a string.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                bool v;
                // bool.TryParse ignores case and surrounding spaces, so "True" reads as true; any
                // other text reads as false.
                return bool.TryParse(Value, out v) && v;
            }
            set
            {
                // Unlike the numeric setters, this one leaves Tag as it was.
                Value = value ? "true" : "false";
            }
        }

        public virtual string ToString(string aPrefix)
        {
            // The prefix is ignored here.
            return ToString();
        }

        public virtual StringBuilder ToJSON(int prefix, StringBuilder builder = null)
        {
            // The base writes nothing: the builder passed in, or a fresh empty one, comes back
            // unchanged.
            return builder ?? new StringBuilder();
        }

        public virtual void Serialize(BinaryWriter aWriter)
        {
        }

        public static string Escape(string aText)
        {
            // Null gives an empty string rather than throwing.
            if (aText == null) return string.Empty;

            // Only backslash, the quote and the five named control characters are escaped; other
            // control characters, '/' and non-ASCII text are copied as they are. For example, a"b
            // becomes a\"b.
            StringBuilder sb = new StringBuilder(aText.Length);
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\"': sb.Append("\\\""); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads one JSON value: objects become JSONClass nodes, strings, numbers and true/false
        /// JSONData nodes. Arrays, null and malformed text throw.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) throw new ArgumentNullException("aJSON");

            // pos always points at the next unread character.
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos);
            SkipSpace(aJSON, ref pos);
            // Whitespace may follow the value, but anything else throws; for example, "{} x" fails
            // at position 3.
            if (pos < aJSON.Length) throw ParseError("unexpected text after the value", pos);
            return node;
        }

        private static JSONNode ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            // Empty or all-space input ends here.
            if (pos >= s.Length) throw ParseError("unexpected end of text", pos);

            char c = s[pos];
            if (c == '{') return ParseObject(s, ref pos);
            if (c == '"') return new JSONData(ParseString(s, ref pos));
            if (c == '[') throw ParseError("arrays are not supported", pos);

            // A bare word runs up to the next structural character, quote or whitespace. So
            // "truex" is read whole and rejected, instead of being read as true followed by stray
            // text.
            int start = pos;
            while (pos < s.Length && ",:{}[]\" \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string word = s.Substring(start, pos - start);
            if (word.Length == 0) throw ParseError("expected a value", start);
            if (word == "true") return new JSONData(true);
            if (word == "false") return new JSONData(false);

            // Only a leading '-' or digit counts as a number, so "+1", ".5" and null are rejected.
            // Int is tried first. A number with a fraction or exponent, or one beyond int's range,
            // falls through to double: "1e5" gives the double 100000, and "3000000000" also
            // becomes a double.
            if (word[0] == '-' || char.IsDigit(word[0]))
            {
                int i;
                if (int.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
                    return new JSONData(i);
                double d;
                if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return new JSONData(d);
            }
            throw ParseError("invalid value '" + word + "'", start);
        }

        private static JSONClass ParseObject(string s, ref int pos)
        {
            JSONClass node = new JSONClass();
            // Skips the '{' that ParseValue saw. The empty-object check below returns before the
            // loop, because the loop requires a key.
            pos++;
            SkipSpace(s, ref pos);
            if (pos < s.Length && s[pos] == '}')
            {
                pos++;
                return node;
            }
            while (true)
            {
                SkipSpace(s, ref pos);
                // A trailing comma, as in {"a":1,}, fails here, since the '}' after the comma is
                // not a quoted key.
                if (pos >= s.Length || s[pos] != '"') throw ParseError("expected a quoted key", pos);
                string key = ParseString(s, ref pos);
                SkipSpace(s, ref pos);
                if (pos >= s.Length || s[pos] != ':') throw ParseError("expected ':' after a key", pos);
                pos++;
                // The value is parsed recursively, so nested objects advance the same pos before
                // the separator check.
                node[key] = ParseValue(s, ref pos);
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return node;
                }
                throw ParseError("expected ',' or '}'", pos);
            }
        }

        private static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            // Skips the opening quote; the loop returns with pos just past the closing one.
            pos++;
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                // Raw characters, including unescaped newlines, are taken as they are.
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                // A backslash at the very end leaves the loop and is reported as an unterminated
                // string.
                if (pos >= s.Length) break;
                char e = s[pos++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            throw ParseError("invalid \\u escape", pos - 2);
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    // Any other escaped character stands for itself. That covers \", \\ and \/,
                    // but it also turns an escape outside JSON such as \x into x.
                    default: sb.Append(e); break;
                }
            }
            throw ParseError("unterminated string", pos);
        }

        /// <summary>
        /// char.IsWhiteSpace accepts more than the four JSON whitespace characters, for example a
        /// non-breaking space.
        /// </summary>
        private static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        private static Exception ParseError(string message, int pos)
        {
            // The exception is returned rather than thrown, so each caller's own throw statement
            // ends that code path.
            return new Exception("JSON parse error at " + pos + ": " + message);
        }
    }
}
