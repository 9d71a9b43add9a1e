/*
 * Declares two helpers for SmallXmlParser. DefaultHandler has a callback for each parsing event,
 * and every one of them does nothing, so it fits where a handler is required but no events need
 * handling. SmallXmlParserException carries the line and column of a parse error.
 */
using System;

namespace SpaceRush.Xml {
	#region Classes
	/// <summary>
	/// Default handler with dummy implementations
	/// </summary>
	class DefaultHandler : SmallXmlParser.IContentHandler
	{
		public void OnStartParsing(SmallXmlParser parser)
		{
		}
		public void OnEndParsing(SmallXmlParser parser)
		{
		}
		public void OnStartElement(string name, SmallXmlParser.IAttrList attrs)
		{
		}
		public void OnEndElement(string name)
		{
		}
		public void OnChars(string s)
		{
		}
		public void OnIgnorableWhitespace(string s)
		{
		}
		public void OnProcessingInstruction(string name, string text)
		{
		}
	}
	
	/// <summary>
	/// Unchecked exceptions will be wrapped in this type.
	/// </summary>
	public class SmallXmlParserException : Exception
	{
		private int line;

		private int column;

		public SmallXmlParserException(string msg, int line, int column)
			: base(string.Format("{0}. At ({1},{2})", msg, line, column))
		{
			this.line = line;
			this.column = column;
		}

		public int Line
		{
			get { return line; }
		}
		
		public int Column
		{
			get { return column; }
		}
		
	}
	#endregion Classes
}
