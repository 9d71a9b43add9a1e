/*
 * Parses JSON text by recursive descent, with one cursor shared across a single string. Parse
 * builds a Reader, reads one value and rejects the result unless only whitespace follows it.
 * ReadValue looks at the first non-space character and hands off to the object, array, string,
 * literal or number reader. Those readers advance the cursor and call ReadValue again for nested
 * values. A failure at any depth returns null up the chain, so one bad token discards the whole
 * tree.
 */
using System.Globalization;
using System.Text;

namespace Elrizo.IronJSON
{
    /// <summary>
    /// Reads JSON text into JSONNode trees. Text that is not valid JSON gives null rather than an
    /// exception, so callers test the result (for example "node == null || !node.IsObject").
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (text == null)
            {
                return null;
            }
            var reader = new Reader(text);
            JSONNode node = reader.ReadValue();
            // Trailing text makes the whole parse fail: for "1 2", 1 is read, then AtEnd finds '2'
            // and null is returned.
            if (ReferenceEquals(node, null) || !reader.AtEnd())
            {
                return null;
            }
            return node;
        }

        private class Reader
        {
            private readonly string text;
            private int position;

            public Reader(string text)
            {
                this.text = text;
            }

            public bool AtEnd()
            {
                SkipSpace();
                return position >= text.Length;
            }

            private void SkipSpace()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
            }

            /// <summary>
            /// Consumes c only when it is next after whitespace, so a false result leaves the
            /// cursor on the unexpected char for the caller to reject.
            /// </summary>
            private bool Next(char c)
            {
                SkipSpace();
                if (position < text.Length && text[position] == c)
                {
                    position++;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A value, or null when the text there is not one.
            /// </summary>
            public JSONNode ReadValue()
            {
                SkipSpace();
                if (position >= text.Length)
                {
                    return null;
                }
                char c = text[position];
                if (c == '{')
                {
                    return ReadObject();
                }
                if (c == '[')
                {
                    return ReadArray();
                }
                if (c == '"')
                {
                    string s = ReadString();
                    return s == null ? null : new JSONValue(JSONNodeType.String, s);
                }
                // Literals are matched by prefix only, so "trueX" reads true and leaves X behind,
                // where the caller then fails on it.
                if (ReadWord("true"))
                {
                    return new JSONValue(JSONNodeType.Boolean, "true");
                }
                if (ReadWord("false"))
                {
                    return new JSONValue(JSONNodeType.Boolean, "false");
                }
                if (ReadWord("null"))
                {
                    return new JSONValue(JSONNodeType.NullValue, "null");
                }
                // Anything else is tried as a number; a char that cannot start one gives an empty
                // span and so null.
                return ReadNumber();
            }

            private bool ReadWord(string word)
            {
                if (string.CompareOrdinal(text, position, word, 0, word.Length) == 0)
                {
                    position += word.Length;
                    return true;
                }
                return false;
            }

            private JSONNode ReadObject()
            {
                // Skips the '{' that ReadValue found; an immediate '}' gives an empty object.
                position++;
                var node = new JSONObject();
                if (Next('}'))
                {
                    return node;
                }
                do
                {
                    SkipSpace();
                    // A trailing comma fails here: for {"a":1,} the loop expects a quoted key and
                    // finds '}'.
                    if (position >= text.Length || text[position] != '"')
                    {
                        return null;
                    }
                    string key = ReadString();
                    if (key == null || !Next(':'))
                    {
                        return null;
                    }
                    JSONNode value = ReadValue();
                    if (ReferenceEquals(value, null))
                    {
                        return null;
                    }
                    // A repeated key replaces the earlier value at its first position:
                    // {"a":1,"a":2} gives one member, a = 2.
                    node[key] = value;
                } while (Next(','));
                // Without a closing brace where one is due, the whole object is discarded.
                return Next('}') ? node : null;
            }

            private JSONNode ReadArray()
            {
                position++;
                var node = new JSONArray();
                if (Next(']'))
                {
                    return node;
                }
                do
                {
                    JSONNode value = ReadValue();
                    if (ReferenceEquals(value, null))
                    {
                        return null;
                    }
                    node.items.Add(value);
                } while (Next(','));
                // As with objects, [1,] fails, because ReadValue finds ']' and ReadNumber returns
                // null for the empty span.
                return Next(']') ? node : null;
            }

            /// <summary>
            /// A quoted string with its escapes resolved; null when it is not closed or has a bad
            /// escape.
            /// </summary>
            private string ReadString()
            {
                position++;
                var sb = new StringBuilder();
                while (position < text.Length)
                {
                    // Any char other than a quote or a backslash, including a raw newline, is
                    // copied as it stands.
                    char c = text[position++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (position >= text.Length)
                    {
                        return null;
                    }
                    char escaped = text[position++];
                    switch (escaped)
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
                            int code;
                            if (position + 4 > text.Length
                                || !int.TryParse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                return null;
                            }
                            sb.Append((char)code);
                            position += 4;
                            break;
                        default:
                            return null;
                    }
                }
                // Reaching the end of the text before a closing quote means the string is
                // unterminated.
                return null;
            }

            private JSONNode ReadNumber()
            {
                int start = position;
                // Collects chars from this set and lets double.TryParse judge their shape, so
                // "1-2" is collected whole and rejected, while "+1" or ".5" pass.
                while (position < text.Length && "+-0123456789.eE".IndexOf(text[position]) >= 0)
                {
                    position++;
                }
                string number = text.Substring(start, position - start);
                double parsed;
                if (number.Length == 0
                    || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                {
                    return null;
                }
                // The matched text is kept rather than the parsed double, so AsLong can read large
                // whole numbers exactly.
                return new JSONValue(JSONNodeType.Number, number);
            }
        }
    }
}
