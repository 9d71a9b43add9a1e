/*
 * Static entry point for key-value text parsing. The obsolete methods forward to KV1, an
 * assignable parser that is a PenguinParser by default.
 */
using System;

namespace KVLib
{
    public static class KVParser
    {
        [Obsolete("Please use KVParser.KV1.Parse()")]
        public static KeyValue ParseKeyValueText(string text)
        {
            return KV1.Parse(text);
        }


        [Obsolete("Please use KVParser.KV1.ParseAll()")]
        public static KeyValue[] ParseAllKVRootNodes(string text)
        {
            return KV1.ParseAll(text);
        }

        /// <summary>
        /// The field is public and writable, so assigning another parser changes what both wrapper
        /// methods use.
        /// </summary>
        public static KeyValues.IKVParser KV1 = new KeyValues.PenguinParser();
    }

    public class KeyValueParsingException : Exception
    {
        public KeyValueParsingException(string message, Exception inner) : base(message, inner) { }
    }
}
