using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SpaceRush.Xml {
	/// <summary>
	/// A small event-driven XML reader: it walks the text once and tells a content handler about
	/// each element, run of text and processing instruction, in document order. Comments and the
	/// doctype are skipped; CDATA sections arrive as text. It checks that tags nest and close, and
	/// any error is thrown as a SmallXmlParserException with the line and column.
	/// </summary>
	public class SmallXmlParser
	{
		/// <summary>
		/// Calls come in document order. OnStartParsing comes first, and OnEndParsing only after
		/// the whole text has parsed; after an error there are no further calls.
		/// </summary>
		public interface IContentHandler
		{
			void OnStartParsing(SmallXmlParser parser);
			void OnEndParsing(SmallXmlParser parser);
			void OnStartElement(string name, IAttrList attrs);
			void OnEndElement(string name);
			void OnChars(string s);
			void OnIgnorableWhitespace(string s);
			void OnProcessingInstruction(string name, string text);
		}

		public interface IAttrList
		{
			int Length { get; }
			string GetName(int i);
			string GetValue(int i);
			/// <summary>
			/// The value of the named attribute, or null when the element has none by that name.
			/// </summary>
			string GetValue(string name);
		}

		/// <summary>
		/// names and values are parallel lists: index i of one belongs with index i of the other.
		/// </summary>
		private class AttrList : IAttrList
		{
			public readonly List<string> names = new List<string>();
			public readonly List<string> values = new List<string>();

			public int Length {
				get { return names.Count; }
			}

			public string GetName(int i)
			{
				return names[i];
			}

			public string GetValue(int i)
			{
				return values[i];
			}

			public string GetValue(string name)
			{
				int i = names.IndexOf(name);
				// ReadStartTag rejects repeated names, so the first match is the only one.
				return i < 0 ? null : values[i];
			}
		}

		private TextReader reader;
		private IContentHandler handler;
		/// <summary>
		/// line starts at 1. column counts the characters read since the last newline, so it is 0
		/// right after one.
		/// </summary>
		private int line;
		private int column;
		private readonly Stack<string> elementNames = new Stack<string>();
		private readonly StringBuilder buffer = new StringBuilder();

		public int Line {
			get { return line; }
		}

		public int Column {
			get { return column; }
		}

		public void Parse(TextReader input, IContentHandler handler)
		{
			this.reader = input;
			this.handler = handler;
			line = 1;
			column = 0;
			// Reset so that one parser can read several documents.
			elementNames.Clear();
			buffer.Length = 0;
			try {
				handler.OnStartParsing(this);
				bool seenRoot = false;
				while (Peek() >= 0) {
					if (Peek() == '<') {
						Read();
						if (ReadMarkup()) {
							seenRoot = true;
						}
					} else {
						ReadText();
					}
					// Once the root element has closed, no second element may follow, so the rest
					// of the text is read by ReadMisc.
					if (seenRoot && elementNames.Count == 0) {
						ReadMisc();
						break;
					}
				}
				if (elementNames.Count > 0) {
					throw Error("Missing end tag for '" + elementNames.Peek() + "'");
				}
				if (!seenRoot) {
					throw Error("No root element");
				}
				handler.OnEndParsing(this);
			} catch (SmallXmlParserException) {
				throw;
			} catch (Exception e) {
				throw new SmallXmlParserException(e.Message, line, column);
			}
		}

		private int Peek()
		{
			return reader.Peek();
		}

		private int Read()
		{
			// Only Read moves the position; Peek leaves line and column alone.
			int c = reader.Read();
			if (c == '\n') {
				line++;
				column = 0;
			} else if (c >= 0) {
				column++;
			}
			return c;
		}

		private SmallXmlParserException Error(string msg)
		{
			return new SmallXmlParserException(msg, line, column);
		}

		private void Expect(int expected)
		{
			int c = Read();
			if (c != expected) {
				throw Error(string.Format("Expected '{0}' but found {1}", (char)expected, c < 0 ? "end of text" : "'" + (char)c + "'"));
			}
		}

		private void SkipWhitespace()
		{
			while (Peek() >= 0 && char.IsWhiteSpace((char)Peek())) {
				Read();
			}
		}

		/// <summary>
		/// After the root element only whitespace, comments and processing instructions may follow.
		/// </summary>
		private void ReadMisc()
		{
			while (true) {
				SkipWhitespace();
				if (Peek() < 0) {
					return;
				}
				Expect('<');
				if (ReadMarkup()) {
					throw Error("More than one root element");
				}
			}
		}

		/// <summary>
		/// Reads what follows a '&lt;'; true when it was a start tag.
		/// </summary>
		private bool ReadMarkup()
		{
			int c = Peek();
			if (c == '/') {
				Read();
				ReadEndTag();
				return false;
			}
			if (c == '?') {
				Read();
				ReadProcessingInstruction();
				return false;
			}
			if (c == '!') {
				Read();
				ReadDeclaration();
				return false;
			}
			ReadStartTag();
			return true;
		}

		private void ReadStartTag()
		{
			string name = ReadName();
			var attrs = new AttrList();
			while (true) {
				SkipWhitespace();
				int c = Peek();
				// End of text leaves the loop so that Expect('>') below reports it.
				if (c == '/' || c == '>' || c < 0) {
					break;
				}
				string attrName = ReadName();
				if (attrs.names.Contains(attrName)) {
					throw Error("Attribute '" + attrName + "' given twice");
				}
				SkipWhitespace();
				Expect('=');
				SkipWhitespace();
				int quote = Read();
				if (quote != '"' && quote != '\'') {
					throw Error("Attribute value of '" + attrName + "' is not quoted");
				}
				attrs.names.Add(attrName);
				attrs.values.Add(ReadUntilQuote(quote));
			}
			// A tag like <a/> gives OnStartElement and OnEndElement at once and is never pushed.
			bool empty = Peek() == '/';
			if (empty) {
				Read();
			}
			Expect('>');
			handler.OnStartElement(name, attrs);
			if (empty) {
				handler.OnEndElement(name);
			} else {
				elementNames.Push(name);
			}
		}

		private void ReadEndTag()
		{
			string name = ReadName();
			SkipWhitespace();
			Expect('>');
			if (elementNames.Count == 0) {
				throw Error("End tag '" + name + "' without a start tag");
			}
			string open = elementNames.Pop();
			if (open != name) {
				throw Error("End tag '" + name + "' does not match start tag '" + open + "'");
			}
			handler.OnEndElement(name);
		}

		private void ReadProcessingInstruction()
		{
			string name = ReadName();
			SkipWhitespace();
			buffer.Length = 0;
			while (true) {
				int c = Read();
				if (c < 0) {
					throw Error("Unclosed processing instruction");
				}
				if (c == '?' && Peek() == '>') {
					Read();
					break;
				}
				buffer.Append((char)c);
			}
			// Leading whitespace was skipped above and trailing whitespace is trimmed here: <?pi
			// a b ?> gives "pi" and "a b".
			handler.OnProcessingInstruction(name, buffer.ToString().TrimEnd());
		}

		/// <summary>
		/// A comment or a doctype is skipped; a CDATA section is passed on as text.
		/// </summary>
		private void ReadDeclaration()
		{
			if (Peek() == '-') {
				Read();
				Expect('-');
				SkipUntil("-->", "Unclosed comment");
				return;
			}
			if (Peek() == '[') {
				foreach (char expected in "[CDATA[") {
					Expect(expected);
				}
				if (elementNames.Count == 0) {
					throw Error("CDATA outside the root element");
				}
				handler.OnChars(SkipUntil("]]>", "Unclosed CDATA section"));
				return;
			}
			// A doctype is skipped by counting angle brackets so that markup in its internal
			// subset does not end it early: <!DOCTYPE r [<!ELEMENT r ANY>]> goes depth 1, 2, 1, 0.
			int depth = 1;
			while (depth > 0) {
				int c = Read();
				if (c < 0) {
					throw Error("Unclosed declaration");
				}
				if (c == '<') {
					depth++;
				} else if (c == '>') {
					depth--;
				}
			}
		}

		/// <summary>
		/// Reads up to and including end and returns what came before it, so "x]]&gt;" returns "x".
		/// It shares buffer with ReadProcessingInstruction.
		/// </summary>
		private string SkipUntil(string end, string error)
		{
			buffer.Length = 0;
			while (true) {
				int c = Read();
				if (c < 0) {
					throw Error(error);
				}
				buffer.Append((char)c);
				if (buffer.Length >= end.Length && buffer.ToString(buffer.Length - end.Length, end.Length) == end) {
					return buffer.ToString(0, buffer.Length - end.Length);
				}
			}
		}

		private void ReadText()
		{
			var text = new StringBuilder();
			// A reference makes the run count as real text even when it stands for a space, so
			// "&#32;" reaches OnChars. Whitespace-only runs go to OnIgnorableWhitespace inside
			// elements too.
			bool whitespaceOnly = true;
			while (Peek() >= 0 && Peek() != '<') {
				int c = Read();
				if (c == '&') {
					text.Append(ReadReference());
					whitespaceOnly = false;
				} else {
					text.Append((char)c);
					whitespaceOnly &= char.IsWhiteSpace((char)c);
				}
			}
			// Whitespace is the only text allowed before and after the root element.
			if (whitespaceOnly) {
				handler.OnIgnorableWhitespace(text.ToString());
			} else if (elementNames.Count == 0) {
				throw Error("Text outside the root element");
			} else {
				handler.OnChars(text.ToString());
			}
		}

		private string ReadUntilQuote(int quote)
		{
			var value = new StringBuilder();
			while (true) {
				int c = Read();
				if (c < 0) {
					throw Error("Unclosed attribute value");
				}
				if (c == quote) {
					return value.ToString();
				}
				if (c == '<') {
					throw Error("'<' in an attribute value");
				}
				if (c == '&') {
					value.Append(ReadReference());
				} else {
					value.Append((char)c);
				}
			}
		}

		/// <summary>
		/// The text of an entity or character reference, after its '&amp;'.
		/// </summary>
		private string ReadReference()
		{
			var name = new StringBuilder();
			while (true) {
				int c = Read();
				if (c < 0 || c == '<' || char.IsWhiteSpace((char)c)) {
					throw Error("Unclosed reference");
				}
				if (c == ';') {
					break;
				}
				name.Append((char)c);
			}
			string reference = name.ToString();
			switch (reference) {
			case "lt": return "<";
			case "gt": return ">";
			case "amp": return "&";
			case "quot": return "\"";
			case "apos": return "'";
			}
			int code;
			// Decimal follows '#' and hex follows "#x". NumberStyles.None rejects signs and
			// spaces, so "&#x41;" and "&#65;" both give code 65. ConvertFromUtf32 throws for codes
			// past 0x10FFFF or in the surrogate range, and Parse rethrows that with the position.
			if (reference.StartsWith("#x") && int.TryParse(reference.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)
				|| reference.StartsWith("#") && !reference.StartsWith("#x") && int.TryParse(reference.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out code)) {
				return char.ConvertFromUtf32(code);
			}
			throw Error("Unknown reference '&" + reference + ";'");
		}

		private string ReadName()
		{
			var name = new StringBuilder();
			while (Peek() >= 0) {
				char c = (char)Peek();
				if (char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-' || c == '.') {
					// A name may contain digits, '-' and '.' but may not start with them: "<1a>"
					// fails with "Expected a name".
					if (name.Length == 0 && (char.IsDigit(c) || c == '-' || c == '.')) {
						break;
					}
					name.Append(c);
					Read();
				} else {
					break;
				}
			}
			if (name.Length == 0) {
				int c = Peek();
				throw Error("Expected a name but found " + (c < 0 ? "end of text" : "'" + (char)c + "'"));
			}
			return name.ToString();
		}
	}
}
