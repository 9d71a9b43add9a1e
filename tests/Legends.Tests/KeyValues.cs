/*
 * Tests the KV1 key-values parser on one text with nested blocks, quoted and bare tokens, escaped
 * quotes and // comments, then on malformed texts that must throw.
 */
using System.Linq;
using KVLib;
using Xunit;

namespace Legends.Tests
{
    public class KeyValues
    {
        [Fact]
        public void ReadsBlocksValuesAndComments()
        {
            const string text = @"// unit definitions
""Units""
{
    ""knight""
    {
        ""Name""    ""Sir \""Bob\""""
        ""stats""
        {
            ""hp""      ""12.5""
            armor     3 // a bare value
        }
    }
}
""Second"" ""root""";
            // ParseAll returns one node for each top-level pair, whether it is a block or a plain
            // key and value.
            var roots = KVParser.KV1.ParseAll(text);

            Assert.Equal(2, roots.Length);
            var knight = roots[0]["knight"];
            Assert.Equal("Sir \"Bob\"", knight["Name"].GetString());
            // GetFloat and GetInt convert the stored strings, whether they were quoted or bare;
            // the bare 3 ends before its trailing comment.
            Assert.Equal(12.5f, knight["stats"]["hp"].GetFloat());
            Assert.Equal(3, knight["stats"]["armor"].GetInt());
            // Children keep the order they have in the text.
            Assert.Equal(new[] { "hp", "armor" }, knight["stats"].Children.Select(kv => kv.Key));
            Assert.Same(knight, knight["stats"].Parent);
            // A missing key gives null instead of throwing, while a plain value gives an empty
            // child list.
            Assert.Null(knight["Missing"]);
            Assert.Empty(knight["Name"].Children);
            Assert.Equal("root", roots[1].Value);
        }

        [Theory]
        [InlineData("\"Units\" { \"hp\" \"10\" ")]
        [InlineData("\"Units\" { \"hp\" \"10 }")]
        [InlineData("\"Units\" }")]
        [InlineData("\"Units\"")]
        public void MalformedTextThrowsWithTheCause(string text)
        {
            var e = Assert.Throws<KeyValueParsingException>(() => KVParser.KV1.ParseAll(text));
            // The parsing exception must wrap the underlying error as its inner exception.
            Assert.NotNull(e.InnerException);
        }
    }
}
