/*
 * Tests the JSON library on three kinds of input. The first parses one object and reads typed
 * values from it. The second builds an object by assigning through keys that don't exist yet, then
 * serializes it and parses the text again. The third parses malformed text.
 */
using Elrizo.IronJSON;
using Xunit;

namespace Legends.Tests
{
    public class Json
    {
        [Fact]
        public void ReadsSaveHeaderFields()
        {
            // The input covers an escaped quote inside a string, a 19-digit number, a negative
            // number, a nested array holding an object, and a member whose value is an explicit
            // null.
            JSONNode node = JSON.Parse(
                "{ \"saveGuid\": \"a\\\"b\", \"deleted\": false, \"timestamp\": 1700000000123456789," +
                "  \"saveVersion\": -991, \"list\": [1, {\"x\": null}], \"gone\": null }");

            Assert.True(node.IsObject);
            Assert.Equal("a\"b", node["saveGuid"].Value);
            Assert.False(node["deleted"].AsBool);
            // The value is above 2^53, so it compares equal only if it is read without passing
            // through a double.
            Assert.Equal(1700000000123456789L, node["timestamp"].AsLong);
            Assert.Equal(-991, node["saveVersion"].AsInt);
            Assert.True(node["missing"] == null);
            Assert.True(node["gone"] == null);
            Assert.True(node["list"] != null);
        }

        [Fact]
        public void SettingsWrittenThroughMissingKeysSurviveARoundTrip()
        {
            JSONNode json = JSON.Parse("{}");
            // Assigning through a key that is not present must create the member, or the round
            // trip below would find nothing.
            json["flag"].AsBool = true;
            json["count"].AsInt = 3;
            json["ratio"].AsFloat = 0.5f;
            json["name"] = "x\ny";
            json.Remove("count");

            JSONNode again = JSON.Parse(json.ToString());
            // Members are written in the order they were added, with no space and nothing left of
            // the removed key; the newline comes out as the \n escape and 0.5 is written as 0.5.
            Assert.Equal("{\"flag\":true,\"ratio\":0.5,\"name\":\"x\\ny\"}", json.ToString());
            Assert.True(again["flag"].AsBool);
            Assert.Equal(0.5f, again["ratio"].AsFloat);
            Assert.Equal("x\ny", again["name"].Value);
            Assert.True(again["count"] == null);
        }

        [Theory]
        [InlineData("{\"a\": 1")]
        [InlineData("{\"a\" 1}")]
        [InlineData("{\"a\": tru}")]
        [InlineData("{\"a\": \"open}")]
        [InlineData("{} {}")]
        [InlineData("")]
        public void MalformedTextGivesNull(string text)
        {
            // ReferenceEquals asks for a real null reference, a stricter check than the ==
            // comparison used for absent keys above.
            Assert.True(ReferenceEquals(JSON.Parse(text), null));
        }
    }
}
