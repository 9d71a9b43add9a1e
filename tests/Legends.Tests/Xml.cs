/*
 * Runs SmallXmlParser over short texts with a handler that logs each callback as a string, so a
 * whole parse can be compared as one list. One test checks the order of callbacks and the decoding
 * of entities, attributes and CDATA. The others check that malformed input throws
 * SmallXmlParserException with the line where parsing failed.
 */
using System.Collections.Generic;
using System.IO;
using SpaceRush.Xml;
using Xunit;

namespace Legends.Tests
{
    public class Xml
    {
        /// <summary>
        /// Logs each event as a short marker: start, end, "&lt;name a=v&gt;", "&lt;/name&gt;",
        /// quoted text, and "?target text". Ignorable whitespace is dropped, so indentation between
        /// tags leaves no entry.
        /// </summary>
        private class Recorder : SmallXmlParser.IContentHandler
        {
            public readonly List<string> events = new List<string>();

            public void OnStartParsing(SmallXmlParser parser) { events.Add("start"); }
            public void OnEndParsing(SmallXmlParser parser) { events.Add("end"); }
            public void OnStartElement(string name, SmallXmlParser.IAttrList attrs)
            {
                var text = "<" + name;
                for (int i = 0; i < attrs.Length; i++)
                {
                    text += " " + attrs.GetName(i) + "=" + attrs.GetValue(i);
                }
                events.Add(text + ">");
            }
            public void OnEndElement(string name) { events.Add("</" + name + ">"); }
            public void OnChars(string s) { events.Add("'" + s + "'"); }
            public void OnIgnorableWhitespace(string s) { }
            public void OnProcessingInstruction(string name, string text) { events.Add("?" + name + " " + text); }
        }

        [Fact]
        public void ReportsElementsTextAndAttributesInOrder()
        {
            var recorder = new Recorder();
            new SmallXmlParser().Parse(new StringReader(
                "<?xml version=\"1.0\"?>\n<!-- sheet -->\n<sheet name='a &amp; b'>\n  <sprite id=\"1\"/>Tom &lt;3<![CDATA[<x>]]></sheet>\n"),
                recorder);

            // The comment leaves no entry, and the self-closing sprite gives a start and an end.
            // Entities are decoded in the attribute and in the text, and the text and the CDATA
            // arrive as two separate entries.
            Assert.Equal(new[] {
                "start", "?xml version=\"1.0\"", "<sheet name=a & b>", "<sprite id=1>", "</sprite>",
                "'Tom <3'", "'<x>'", "</sheet>", "end" }, recorder.events);
        }

        /// <summary>
        /// The cases are a mismatched close, an unquoted attribute, an unknown entity, a second
        /// root element, and input that ends inside an element.
        /// </summary>
        [Theory]
        [InlineData("<a><b></a>", 1)]
        [InlineData("<a>\n<b x=1/></a>", 2)]
        [InlineData("<a>\n\n&nope;</a>", 3)]
        [InlineData("<a></a><b/>", 1)]
        [InlineData("<a>", 1)]
        public void MalformedTextThrowsWithThePlace(string text, int line)
        {
            var e = Assert.Throws<SmallXmlParserException>(
                () => new SmallXmlParser().Parse(new StringReader(text), new Recorder()));
            Assert.Equal(line, e.Line);
        }
    }
}
