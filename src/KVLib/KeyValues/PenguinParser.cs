using System;
using System.Collections.Generic;
using System.Text;

namespace KVLib.KeyValues
{
    /// <summary>
    /// KeyValues 1 text: a key followed by either a value or a block in braces, for example
    /// "Unit" { "hp" "10" }. Keys and values are quoted strings (with \" \\ \n \t escapes) or bare
    /// words; // starts a comment that runs to the end of the line. Values are kept as text.
    /// Malformed text throws a KeyValueParsingException whose inner exception tells where.
    /// </summary>
    public class PenguinParser : IKVParser
    {
        public KeyValue Parse(string text)
        {
            // Only the first root is returned; later roots are still parsed and must be well
            // formed.
            var roots = ParseAll(text);
            if (roots.Length == 0)
            {
                throw new KeyValueParsingException("No key values found", new FormatException("The text holds no root node"));
            }
            return roots[0];
        }

        public KeyValue[] ParseAll(string text)
        {
            try
            {
                // Null text reads as empty: ParseAll returns no roots and Parse throws.
                var reader = new Reader(text ?? "");
                var roots = new List<KeyValue>();
                string key;
                while ((key = reader.NextToken()) != null)
                {
                    if (reader.LastWasBrace)
                    {
                        throw reader.Error("Expected a key but found '" + key + "'");
                    }
                    roots.Add(ReadPair(reader, key));
                }
                return roots.ToArray();
            }
            catch (FormatException e)
            {
                throw new KeyValueParsingException("Could not parse key values: " + e.Message, e);
            }
        }

        /// <summary>
        /// Reads what follows a key: a value, or a block of pairs closed by its brace.
        /// </summary>
        private static KeyValue ReadPair(Reader reader, string key)
        {
            var token = reader.NextToken();
            if (token == null)
            {
                throw reader.Error("Missing value for key '" + key + "'");
            }
            if (!reader.LastWasBrace)
            {
                // The cast binds the call to the constructor taking an object value.
                return new KeyValue(key, (object)token);
            }
            // A brace other than "{" here is a "}" straight after a key.
            if (token != "{")
            {
                throw reader.Error("Unexpected '}' after key '" + key + "'");
            }

            var node = new KeyValue(key);
            while (true)
            {
                var childKey = reader.NextToken();
                if (childKey == null)
                {
                    throw reader.Error("Missing '}' to close '" + key + "'");
                }
                if (reader.LastWasBrace)
                {
                    if (childKey == "}")
                    {
                        return node;
                    }
                    // The only brace left here is a "{" with no key before it.
                    throw reader.Error("Expected a key but found '{' in '" + key + "'");
                }
                node.AddChildren(ReadPair(reader, childKey));
            }
        }

        private class Reader
        {
            private readonly string text;
            private int position;
            private int line = 1;

            public Reader(string text)
            {
                this.text = text;
            }

            /// <summary>
            /// True when the last token was a brace rather than a key or value.
            /// </summary>
            public bool LastWasBrace { get; private set; }

            public FormatException Error(string message)
            {
                return new FormatException(message + " at line " + line);
            }

            /// <summary>
            /// The next key, value or brace; null at the end of the text.
            /// </summary>
            public string NextToken()
            {
                SkipSpaceAndComments();
                // Cleared before every token, so a quoted "{" counts as a value, not a brace;
                // callers test this flag instead of the token text for that reason.
                LastWasBrace = false;
                if (position >= text.Length)
                {
                    return null;
                }

                char c = text[position];
                if (c == '{' || c == '}')
                {
                    position++;
                    LastWasBrace = true;
                    return c.ToString();
                }
                if (c == '"')
                {
                    return ReadQuoted();
                }

                int start = position;
                // A bare word ends at whitespace, a quote or a brace, so a{ gives "a" then "{". A
                // double slash inside a word, as in a//b, stays part of the word.
                while (position < text.Length && !char.IsWhiteSpace(text[position])
                       && text[position] != '"' && text[position] != '{' && text[position] != '}')
                {
                    position++;
                }
                return text.Substring(start, position - start);
            }

            private string ReadQuoted()
            {
                // Saved so the error for an unclosed quote names the line where the quote opened.
                int startLine = line;
                position++;
                var sb = new StringBuilder();
                while (position < text.Length)
                {
                    char c = text[position++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c == '\n')
                    {
                        line++;
                    }
                    // Unknown escapes keep their backslash, so "a\b" stays as written. A backslash
                    // as the last character leaves the quote unclosed.
                    if (c == '\\' && position < text.Length)
                    {
                        char escaped = text[position++];
                        switch (escaped)
                        {
                            case 'n': sb.Append('\n'); break;
                            case 't': sb.Append('\t'); break;
                            case '"': sb.Append('"'); break;
                            case '\\': sb.Append('\\'); break;
                            default: sb.Append('\\').Append(escaped); break;
                        }
                        continue;
                    }
                    sb.Append(c);
                }
                line = startLine;
                throw Error("Unclosed quote");
            }

            private void SkipSpaceAndComments()
            {
                while (position < text.Length)
                {
                    char c = text[position];
                    // Only '\n' counts lines, so "\r\n" counts once and a lone '\r' not at all.
                    if (c == '\n')
                    {
                        line++;
                        position++;
                    }
                    else if (char.IsWhiteSpace(c))
                    {
                        position++;
                    }
                    else if (c == '/' && position + 1 < text.Length && text[position + 1] == '/')
                    {
                        // Stops before the '\n' so the next pass counts that line.
                        while (position < text.Length && text[position] != '\n')
                        {
                            position++;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
    }
}
