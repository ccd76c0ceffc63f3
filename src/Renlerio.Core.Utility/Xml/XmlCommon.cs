using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.IO;

namespace Renlerio.Core.Utility.Xml
{
    using Threading;

    /// <summary>
    /// Common functions for processing Xml
    /// </summary>
    public static class XmlCommon
    {
        /// <summary>
        /// The cdata start.
        /// </summary>
        public const string CDataStart = "<![CDATA[";

        /// <summary>
        /// The cdata end.
        /// </summary>
        public const string CDataEnd = "]]>";

        /// <summary>
        /// Reg ex used to strip out some of the Xml whitespace
        /// Whitespace matching needs to be more aggressive for
        /// XAMLS.
        /// </summary>
        private static readonly Regex _regXmlStripWhitespace = new Regex(
            @"\>\s+\<",
            RegexOptions.Multiline);

        /// <summary>
        /// Strips the whitespace between Xml delimiters.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>
        /// new string
        /// </returns>
        public static string StripXmlWhitespace(string xml)
        {
            // Example: "<a>\n  <b/>" becomes "<a><b/>". Whitespace-only text between tags is
            // removed everywhere, including inside mixed content.
            return _regXmlStripWhitespace.Replace(xml, "><");
        }

        /// <summary>
        /// Writes the XML node to a file.
        /// </summary>
        /// <param name="fileName">The file to write.</param>
        /// <param name="node">The node to write.</param>
        public static void WriteXmlToFile(string fileName, XmlNode node)
        {
            // Uses UTF-8.
            WriteXmlToFile(fileName, node, UTF8Encoding.UTF8);
        }

        /// <summary>
        /// Writes the XML node to a file, using the specified encoding.
        /// </summary>
        /// <param name="fileName">The file to write.</param>
        /// <param name="node">The node to write.</param>
        /// <param name="encoding">The encoding to write the file in.</param>
        /// <remarks>
        /// Use an XmlTextWriter here, so we can apply some formatting to the XML file.  Note that the
        /// Formatting property only applies to XmlTextWriter instances.
        /// </remarks>
        public static void WriteXmlToFile(string fileName, XmlNode node, Encoding encoding)
        {
            // A null node writes nothing, and no file is created or overwritten.
            if (node == null) return;
            // An existing file is overwritten. Disposing the writer flushes and closes it.
            using (XmlTextWriter writer = new XmlTextWriter(fileName, encoding))
            {
                // One tab per nesting level.
                writer.Formatting = Formatting.Indented;
                writer.IndentChar = '\t';
                writer.Indentation = 1;
                node.WriteTo(writer);
            }
        }

        /// <summary>
        /// Removes extra encoding data from an XML document string before returning it.  
        /// </summary>
        /// <param name="xml">The XML document to manipulate.</param>
        /// <returns>The manipulated XML document.</returns>
        /// <remarks>
        /// Specifically the method removes anything that is not a whitespace character that occurs in the string prior to the '&lt;' character.  If no &lt; character is found
        /// it simply returns the original string passed to this method.
        /// </remarks>
        public static string RemoveEncodingCharacters(string xml)
        {
            if (String.IsNullOrEmpty(xml)) return xml;
            // Everything before the first '<' is dropped, whitespace included. Example: "  <a/>"
            // becomes "<a/>".
            if (xml[0] != '<')
            {
                var pos = xml.IndexOf('<');
                // With no '<', the input is returned unchanged.
                if (-1 != pos) xml = xml.Substring(pos);
            }
            return xml;
        }

        /// <summary>
        /// A generic formatting routine using the Xml XmlTextWriter.  This method expects XmlDocuments
        /// and XmlElements.
        /// </summary>
        /// <param name="node">The node to format</param>
        /// <param name="includePreamble"> If true, the returned document will contain
        /// the xml preamble, e.g. &lt;?xml version="1.0"?&gt;, 
        /// otherwise it only contains the elements.</param>
        /// <returns>
        /// string
        /// </returns>
        static string formatXml(XmlNode node, bool includePreamble)
        {
            // A null node yields null rather than an exception.
            if (node == null) return null;

            // Works on a deep clone, so adding or removing the declaration never changes the
            // caller's node.
            node = node.CloneNode(true);
            XmlNode child = node.FirstChild;

            // Only the first child is checked for a declaration.
            if (child is XmlDeclaration)
            {
                if (!includePreamble) node.RemoveChild(child);
            }
            else if (includePreamble)
            {
                // An element cannot carry a declaration, so includePreamble adds nothing for
                // elements.
                if (node is XmlDocument doc)
                {
                    // dealing with an Xml document, supply the default declaration and insert it before the root element
                    XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                    doc.InsertBefore(decl, doc.DocumentElement);
                }
            }

            StringWriterWithEncoding sw = new StringWriterWithEncoding(Encoding.UTF8);
            XmlTextWriter writer = new XmlTextWriter(sw);
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 1;
            writer.IndentChar = '\t';

            node.WriteTo(writer);
            // Closing flushes everything into sw before it is read.
            writer.Close();

            return sw.ToString();
        }


        /// <summary>
        /// Extension method, Formats an XmlNode.
        /// </summary>
        /// <param name="node">An XmlDocument or XmlElement to format</param>
        /// <param name="includePreamble">
        /// If true, the returned document will contain
        /// the xml preamble, e.g. &lt;?xml version="1.0"?&gt;,
        /// otherwise it only contains the elements.
        /// Applies only to documents, not elements.</param>
        /// <returns>A formatted string representtation of the xml contained in the given node</returns>
        public static string FormatXml(this XmlNode node, bool includePreamble = false)
        {
            return formatXml(node, includePreamble);
        }

        /// <summary>
        /// Extension method, Formats an XmlNode.
        /// </summary>
        /// <param name="xml">The xml to format</param>
        /// <param name="includePreamble">
        /// If true, the returned document will contain
        /// the xml preamble, e.g. &lt;?xml version="1.0"?&gt;,
        /// otherwise it only contains the elements.</param>
        /// <returns>A formatted string representation of the given xml string.</returns>
        public static string FormatXml(this string xml, bool includePreamble = false)
        {
            // Null or empty input throws ArgumentException; malformed XML throws XmlException from
            // LoadXml.
            if (string.IsNullOrEmpty(xml)) throw new ArgumentException("Invalid XML.  Cannot be Null or Empty.");
            
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return formatXml(doc, includePreamble);
        }

        /// <summary>
        /// Gets an XPathNavigator to a given XML string.
        /// </summary>
        /// <param name="xml">The XML string you want the navigator on.</param>
        /// <returns>XPathNavigator</returns>
        public static XPathNavigator GetNavigator(string xml)
        {
            // XPathDocument reads the whole input up front, so the navigator stays usable after
            // the reader is disposed.
            using (StringReader reader = new StringReader(xml))
            {
                return new XPathDocument(reader).CreateNavigator();
            }
        }
        

        public static XPathNavigator GetNavigatorFromFile(string fileName)
        {
            // XmlSpace.None drops insignificant whitespace nodes.
            return new XPathDocument(fileName, XmlSpace.None).CreateNavigator();
        }

        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static string GetAttributeValue(this XmlNode node, string attribute, string defaultValue)
        {
            // Attributes is null for non-element nodes, which also yields the default.
            XmlAttribute attrib = node.Attributes?[attribute];
            return attrib == null ? defaultValue : attrib.Value;
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static int GetAttributeValue(this XmlNode node, string attribute, int defaultValue)
        {
            XmlAttribute attrib = node.Attributes?[attribute];
            // A present but empty or non-numeric value throws FormatException. The navigator and
            // reader overloads fall back to the default instead.
            return attrib == null ? defaultValue : int.Parse(attrib.Value);
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static Guid GetAttributeValue(this XmlNode node, string attribute, Guid defaultValue)
        {
            XmlAttribute attrib = node.Attributes?[attribute];
            // A present but malformed value throws FormatException.
            return attrib == null ? defaultValue : new Guid(attrib.Value);
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XmlNode node, string attribute, bool defaultValue)
        {
            XmlAttribute attrib = node.Attributes?[attribute];
            string value = attrib?.Value;
            // A present value that isBooleanTrue rejects yields false, not the default.
            return value == null ? defaultValue : isBooleanTrue(value);
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static DateTime GetAttributeValue(this XmlNode node, string attribute, DateTime defaultValue)
        {
            XmlAttribute attrib = node.Attributes?[attribute];
            if (attrib == null) return defaultValue;
            // An unparseable value yields the default. Parsing follows the current culture.
            return DateTime.TryParse(attrib.Value, out DateTime val) ? val : defaultValue;
        }
       
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="nav"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static string GetAttributeValue(this XPathNavigator nav, string attribute, string defaultValue)
        {
            // GetAttribute returns an empty string for a missing attribute, so missing and empty
            // both give the default.
            string val = nav.GetAttribute(attribute, string.Empty);
            return (val?.Length == 0) ? defaultValue : val;
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="nav"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static int GetAttributeValue(this XPathNavigator nav, string attribute, int defaultValue)
        {
            string val = nav.GetAttribute(attribute, string.Empty);
            // Missing, empty or non-numeric values all give the default.
            return (val == null || val.Length == 0 || !int.TryParse(val, out int result)) ? defaultValue : result;
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="nav"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static char GetAttributeValue(this XPathNavigator nav, string attribute, char defaultValue)
        {
            string val = nav.GetAttribute(attribute, string.Empty);
            // Only the first character is used; "abc" gives 'a'.
            return (string.IsNullOrEmpty(val)) ? defaultValue : val[0];
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="nav"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static Guid GetAttributeValue(this XPathNavigator nav, string attribute, Guid defaultValue)
        {
            string val = nav.GetAttribute(attribute, string.Empty);
            return (val == null || val.Length == 0 || !Guid.TryParse(val, out Guid result)) ? defaultValue : result;
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="nav"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XPathNavigator nav, string attribute, bool defaultValue)
        {
            string value = nav.GetAttribute(attribute, string.Empty);
            // Empty counts as missing here, but whitespace-only does not, unlike the XmlReader
            // overload.
            value = value?.Length == 0 ? null : value;
            return (value == null) ? 
                defaultValue : 
                isBooleanTrue(value);
        }
        
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="reader">XmlReader instance</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static string GetAttributeValue(this XmlReader reader, string attribute, string defaultValue = null)
        {
            string val = reader.GetAttribute(attribute);
            // XmlReader returns null for a missing attribute. An empty value is returned as empty,
            // not replaced by the default.
            return (val ?? defaultValue);
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="reader">XmlReader instance</param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static int GetAttributeValue(this XmlReader reader, string attribute, int defaultValue)
        {
            string val = reader.GetAttribute(attribute);
            // A present but non-numeric value gives the default.
            return ( val != null && int.TryParse(val, out int result)) ? result : defaultValue;
        }
        /// <summary>
        /// Obtains an element content value
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="attribute">Attribute name</param>
        /// <param name="defaultValue">Value to default to, if this node is missing</param>
        /// <returns></returns>
        public static bool GetAttributeValue(this XmlReader reader, string attribute, bool defaultValue)
        {
            string attrib = reader.GetAttribute(attribute);
            // Whitespace-only values count as missing.
            string value = string.IsNullOrWhiteSpace(attrib) ? null : attrib;
            return (value == null) ? 
                defaultValue : 
                isBooleanTrue(value);
        }
        static bool isBooleanTrue(string value)
        {
            // "1" must match exactly; " 1" or "01" give false.
            return value.AreEqual("true") || @"1" == value;
        }


        /// <summary>
        /// Sets the attribute value.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="attribute">The attribute.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static XmlNode SetAttributeValue(this XmlNode node, string attribute, string value)
        {
            // A null node is returned unchanged.
            if (node == null) return node;
            XmlAttribute attrib = node.Attributes?[attribute];
            if (attrib == null)
            {
                // Throws ArgumentException if the node cannot hold attributes.
                node.AppendAttribute(attribute, value);
            }
            else
            {
                node.Attributes[attribute].Value = value;
            }
            return node;
        }

        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static string GetNodeValue(this XPathNavigator nav, string xPath, string defaultValue)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            // Only the first match is read, and its Value includes all descendant text. Empty text
            // counts as missing.
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? Iterator.Current.Value : defaultValue;
        }
        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static int GetNodeValue(this XPathNavigator nav, string xPath, int defaultValue)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            // A present but non-numeric value throws FormatException.
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? int.Parse(Iterator.Current.Value) : defaultValue;
        }
        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static float GetNodeValue(this XPathNavigator nav, string xPath, float defaultValue)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            // float.Parse follows the current culture, so "1.5" can fail where the comma is the
            // decimal separator.
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? float.Parse(Iterator.Current.Value) : defaultValue;
        }
        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static bool GetNodeValue(this XPathNavigator nav, string xPath, bool defaultValue)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            // bool.Parse accepts only "true" or "false" in any case, with surrounding whitespace;
            // "1" throws.
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? bool.Parse(Iterator.Current.Value) : defaultValue;
        }
        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static Guid GetNodeValue(this XPathNavigator nav, string xPath, Guid defaultValue)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? new Guid(Iterator.Current.Value) : defaultValue;
        }
        /// <summary>
        /// Returns the contents of an element node located
        /// at the given xPath location.
        /// </summary>
        /// <param name="nav">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <param name="defaultValue">
        /// Value to default to, if this node is missing
        /// </param>
        /// <param name="provider">An IFormatProvider that supplies culture-specific formatting information.</param>
        /// <returns>
        /// Returns the element text from a child node,
        /// or defaultValue if the node is missing or empty.
        /// </returns>
        public static decimal GetNodeValue(this XPathNavigator nav, string xPath, decimal defaultValue, IFormatProvider provider)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            // provider decides the decimal and group separators.
            return Iterator.MoveNext() && Iterator.Current.Value.Length > 0 ? decimal.Parse(Iterator.Current.Value, provider) : defaultValue;
        }

      

        /// <summary>
        /// Determines if the node specified by XPath exists.
        /// </summary>
        /// <param name="nav">
        /// The navigator instance to check.
        /// </param>
        /// <param name="xPath">
        /// The xpath to the desired node
        /// </param>
        /// <returns>
        /// True if it does, false otherwise.
        /// </returns>
        public static bool NodeExists(this XPathNavigator nav, string xPath)
        {
            XPathNodeIterator Iterator = nav.Select(xPath);
            Iterator.MoveNext();
            // CurrentPosition is 1 after a successful first MoveNext and 0 when nothing matched.
            return (Iterator.CurrentPosition == 1);
        }

        /// <summary>
        /// Gets the attributes contained in a string of Xml.
        /// </summary>
        /// <param name="xml">The string containing Xml.</param>
        /// <returns>A collection of StringPair objects. Where StringPair.Name = the Name of the attribute, and StringPair.Value = the attribute value.</returns>
        public static List<StringPair> GetAttributes(string xml)
        {
            XPathNavigator nav = XmlCommon.GetNavigator(xml);
            // Moves from the root to its first child. If that child is a comment, the result is
            // empty.
            nav.MoveToFirstChild();

            return GetAttributes(nav);
        }


        /// <summary>
        /// Gets the attributes assigned to the node located by the navigator.
        /// </summary>
        /// <param name="nav">Assumes the node is already navigatored to its appropriate element</param>
        /// <returns></returns>
        public static List<StringPair> GetAttributes(this XPathNavigator nav)
        {
            List<StringPair> results = new List<StringPair>();

            // Works on a clone so the caller's navigator keeps its position.
            XPathNavigator tempNav = nav.Clone();
            if (tempNav.MoveToFirstAttribute())
            {
                // Attributes come in document order; namespace declarations are not included.
                results.Add(new StringPair(tempNav.Name, tempNav.Value));

                while (tempNav.MoveToNextAttribute())
                    results.Add(new StringPair(tempNav.Name, tempNav.Value));
            }

            return results;
        }

        /// <summary>
        /// Computes a value from its XML encoded equivalent
        /// </summary>
        public static string XmlDecode(this string value)
        {
            if (value == null)
                return null;
            var sb = new StringBuilder();
            value.xmlDecode(new StringWriter(sb));
            return sb.ToString();
        }

        /// <summary>
        /// Stopping at '&amp;' as well as ';' keeps a stray '&amp;' from swallowing a later entity.
        /// </summary>
        static readonly char[] endOfEntity = new char[] {';', '&'};
        /// <summary>
        /// xmlDecode()
        /// </summary>
        /// <param name="value"></param>
        /// <param name="output"></param>
        private static void xmlDecode(this string value, TextWriter output)
        {
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];

                if (ch == '&')
                {
                    // Example: "a &lt; b" becomes "a < b". "&amp;lt;" becomes "&lt;", because each
                    // '&' is decoded only once.
                    int epos = value.IndexOfAny(endOfEntity, i + 1);
                    // Unknown names and numeric references such as "&#38;" are written through
                    // unchanged, one character at a time.
                    if (epos > i && ';' == value[epos])
                    {
                        string entity = value.Substring(i + 1, epos - i - 1);

                        switch (entity)
                        {
                            case "lt":
                                ch = '<';
                                // Jumps to the ';' so the loop's increment resumes right after the
                                // entity.
                                i = epos;
                                break;
                            case "gt":
                                ch = '>';
                                i = epos;
                                break;
                            case "apos":
                                ch = '\'';
                                i = epos;
                                break;
                            case "quot":
                                ch = '\"';
                                i = epos;
                                break;
                            case "amp":
                                ch = '&';
                                i = epos;
                                break;
                        }
                    }
                }
                output.Write(ch);
            }
        }

        /// <summary>
        /// Returns a value that is XML encoded
        /// </summary>
        public static string XmlEncode(this string value)
        {
            // Null gives null. Input with nothing to encode comes back as the same string
            // instance.
            if (value == null)
                return null;

            // The chars that need XML encoding are
            // <,&,>,',"
            int mixedPos = getNextCharToEncode(value, 0);
            if (-1 == mixedPos)       // Nothing to encode .. 
                return value;

            // Room for the input plus a little growth. Each encoded character adds 3 to 5
            // characters.
            var sb = new StringBuilder(value.Length + 5);

            int size = value.Length;

            int startPos = 0;
            for (; ; )
            {
                // Append all of the non-encoding chars we haven't appended yet.
                if (mixedPos > startPos)
                {
                    sb.Append(value, startPos, mixedPos - startPos);
                }

                char c = value[mixedPos];
                switch (c)
                {
                    // Handle the fixed cases delimited by ;
                    case '<':
                        sb.Append("&lt;");
                        break;
                    case '>':
                        sb.Append("&gt;");
                        break;
                    case '\'':
                        sb.Append("&apos;");
                        break;
                    case '"':
                        sb.Append("&quot;");
                        break;
                    case '&':
                        sb.Append("&amp;");
                        break;
                }
                // Skip the char that we just encoded, and see if there are 
                // more encodings.
                startPos = mixedPos + 1;
                if (startPos > size)
                    break;

                // Example: "a<b&c" becomes "a&lt;b&amp;c". Unencoded runs are copied in single
                // Append calls.
                mixedPos = getNextCharToEncode(value, startPos);
                if (-1 == mixedPos)
                {
                    // No more encodings, so just append all the remaining chars.
                    if (startPos < size)
                    {
                        sb.Append(value, startPos, size - startPos);
                    }
                    break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// getNextCharToEncode()
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startPos"></param>
        /// <returns></returns>
        private static unsafe int getNextCharToEncode(string value, int startPos)
        {
            // Returns an absolute index: value.Length - len. Example: "ab&" from 0 finds '&' with
            // len 1, giving 3 - 1 = 2.
            int len = value.Length - startPos;
            // The string is pinned for the scan; pointers reach only indices below value.Length.
            fixed (char* pStr = value)
            {
                var ptr = pStr + startPos;
                while (len > 0)
                {
                    char ch = *ptr;

                    // ><'"&
                    if (ch <= '>')
                    {
                        switch (ch)
                        {
                            case '<':
                            case '>':
                            case '"':
                            case '\'':
                            case '&':
                                return value.Length - len;
                        }
                    }

                    ptr++;
                    len--;
                }
            }
            return -1;
        }

        /// <summary>
        /// Determines if the specified arbitrary test value is defined
        /// as CData according to Xml UTF8 standards.
        /// </summary>
        /// <param name="value">Text, presumably Xml, that is to be tested for being CData.</param>
        /// <returns>True if the text begins with &lt;![CDATA[ and ends with ]]&gt;, else false.</returns>
        public static bool IsCData(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Both markers are required. They cannot overlap, so a match is at least 12 characters
            // long.
            return (((value.StartsWith(CDataStart, StringComparison.InvariantCulture)) && (value.EndsWith(CDataEnd, StringComparison.InvariantCulture))));
        }

        /// <summary>
        /// Returns an input value with CData UTF8 Encoding added.
        /// </summary>
        /// <param name="value">A string containing arbitrary text that is to have UTF8 Xml 
        /// CData encoding applied.</param>
        /// <returns>The given value with &lt;![CDATA[ and ]]&gt; encoding added to the beginning 
        /// and end of the given string, respectively.</returns>
        public static string AddCData(string value)
        {
            // A null value gives an empty section, since concatenation treats null as empty.
            return (CDataStart + value + CDataEnd);
        }

        /// <summary>
        /// Removes the CData encoding from an input string if it had been applied.
        /// </summary>
        /// <param name="value">The string/item to have CData encoding removed if present.</param>
        /// <returns>
        /// Returns the given value without the CData encoding if it was present. The original
        /// string is returned otherwise.
        /// </returns>
        public static string RemoveCData(string value)
        {
            if (value == null)
            {
                return value;
            }
            // Example: "<![CDATA[x]]>" becomes "x". The length is at least 12 after the check, so
            // the substring length is never negative.
            return IsCData(value) ? value.Substring(CDataStart.Length, value.Length - CDataStart.Length - CDataEnd.Length) : value;
        }

        /// <summary>
        /// Determines if the character is a valid Xml character.
        /// </summary>
        /// <param name="c">The char to test.</param>
        /// <returns>True if the character is a valid Xml char, otherwise false.</returns>
        public static bool IsValidXmlChar(char c)
        {
            // Tests a single UTF-16 unit. Surrogate halves (D800–DFFF) and FFFE/FFFF are rejected,
            // so characters outside the BMP test invalid unit by unit.
            return ((c == '\x9') || (c == '\xA') || (c == '\xD') || (((c >= '\x20') && (c <= '\xD7FF')) || ((c >= '\xE000') && (c <= '\xFFFD'))));
        }

    }
}
