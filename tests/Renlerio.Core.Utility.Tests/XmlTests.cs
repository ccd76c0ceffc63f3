/*
 * Tests for the XML helpers in Renlerio.Core.Utility.Xml. They cover formatting and whitespace
 * stripping, byte-order-mark removal and navigators built from strings or files. They also check
 * typed reads of attributes and node values through XmlNode, XPathNavigator and XmlReader, where
 * missing, empty or unparseable values fall back to the caller's default. Further tests cover
 * entity encoding, CDATA and character validity, DOM building through XmlDocumentCommon, and LINQ
 * to XML extensions that create missing attributes and elements on demand.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Renlerio.Core.Utility.Xml;
using Xunit;

namespace Renlerio.Core.Utility.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Expected indented output is built with Environment.NewLine, so the assertions match the
        /// formatter's line breaks on any platform.
        /// </summary>
        private static readonly string nl = Environment.NewLine;

        /// <summary>
        /// Parses the string into a new XmlDocument; LoadXml throws on malformed input.
        /// </summary>
        private static XmlDocument load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        [Fact]
        public void J45_FormattingAndFiles()
        {
            Assert.Equal("<a><b /></a>", XmlCommon.StripXmlWhitespace("<a>\n  <b />\n</a>"));
            // FormatXml indents with a tab and adds no declaration by default; passing true on the
            // string overload prepends a UTF-8 declaration.
            Assert.Equal($"<a>{nl}\t<b>1</b>{nl}</a>", "<a><b>1</b></a>".FormatXml());
            Assert.Equal($"<?xml version=\"1.0\" encoding=\"UTF-8\"?>{nl}<a />", "<a/>".FormatXml(true));
            // An existing declaration in the input is dropped from the output.
            Assert.Equal("<a />", "<?xml version=\"1.0\"?><a/>".FormatXml());
            // On the XmlNode overload, true still gives tab-indented output with no declaration.
            Assert.Equal($"<a>{nl}\t<b />{nl}</a>", load("<a><b/></a>").DocumentElement.FormatXml(true));
            // A null node returns null, while an empty string throws ArgumentException.
            Assert.Null(((XmlNode)null).FormatXml());
            Assert.Throws<ArgumentException>(() => "".FormatXml());

            // The leading U+FEFF byte order mark is removed; text without it, including the empty
            // string, is returned unchanged.
            Assert.Equal("<a/>", XmlCommon.RemoveEncodingCharacters("\uFEFF<a/>"));
            Assert.Equal("abc", XmlCommon.RemoveEncodingCharacters("abc"));
            Assert.Equal("", XmlCommon.RemoveEncodingCharacters(""));

            Assert.Equal("t", XmlCommon.GetNavigator("<a x='1'><b>t</b></a>").SelectSingleNode("/a/b").Value);

            // The temporary file is deleted in finally even if an assertion fails.
            var path = Path.GetTempFileName();
            try
            {
                XmlCommon.WriteXmlToFile(path, load("<a><b>1</b></a>"));
                // The file holds the same tab-indented text as FormatXml, with no declaration.
                Assert.Equal($"<a>{nl}\t<b>1</b>{nl}</a>", File.ReadAllText(path));
                Assert.Equal("1", XmlCommon.GetNavigatorFromFile(path).SelectSingleNode("/a/b").Value);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void J46_BooleanAttributesReadTrueInAnyCaseAndOne()
        {
            const string xml = "<a upper='TRUE' one='1' no='no' />";
            var node = load(xml).DocumentElement;
            var nav = XmlCommon.GetNavigator(xml);
            // The navigator starts at the document root and the reader before any content, so both
            // are moved onto the <a> element first; attribute lookups read from the current node.
            nav.MoveToFirstChild();
            var reader = XmlReader.Create(new StringReader(xml));
            reader.MoveToContent();

            // Only "missing" gets true as its default, so its true result comes from the default,
            // while "TRUE" and "1" parse as true and "no" as false.
            Assert.Equal(new[] { true, true, false, true }, new[] { "upper", "one", "no", "missing" }.Select(a => node.GetAttributeValue(a, a == "missing")));
            Assert.Equal(new[] { true, true, false, true }, new[] { "upper", "one", "no", "missing" }.Select(a => nav.GetAttributeValue(a, a == "missing")));
            Assert.Equal(new[] { true, true, false, true }, new[] { "upper", "one", "no", "missing" }.Select(a => reader.GetAttributeValue(a, a == "missing")));
        }

        [Fact]
        public void J46_AttributeAndNodeValues()
        {
            var guid = Guid.NewGuid();
            // The guid is interpolated into both an attribute and an element, so Guid parsing is
            // checked on each path.
            var xml = $"<a s='text' n='42' bad='x' g='{guid}' d='2024-01-02' c='yes' empty=''><v>3</v><f>1.5</f><b>true</b><g>{guid}</g><m>2.5</m><e/></a>";
            var node = load(xml).DocumentElement;
            Assert.Equal("text", node.GetAttributeValue("s", "def"));
            Assert.Equal("def", node.GetAttributeValue("missing", "def"));
            Assert.Equal(42, node.GetAttributeValue("n", 0));
            Assert.Equal(7, node.GetAttributeValue("missing", 7));
            Assert.Equal(guid, node.GetAttributeValue("g", Guid.Empty));
            Assert.Equal(new DateTime(2024, 1, 2), node.GetAttributeValue("d", DateTime.MinValue));
            // The text "x" cannot be parsed as a date, so the default comes back instead of an
            // exception being thrown.
            Assert.Equal(DateTime.MinValue, node.GetAttributeValue("bad", DateTime.MinValue));

            var nav = XmlCommon.GetNavigator(xml);
            Assert.Equal(3, nav.GetNodeValue("/a/v", 0));
            Assert.Equal("3", nav.GetNodeValue("/a/v", "def"));
            Assert.Equal("def", nav.GetNodeValue("/a/missing", "def"));
            // The empty element <e/> is treated like a missing node: both the string and the int
            // reads return the default.
            Assert.Equal("def", nav.GetNodeValue("/a/e", "def"));
            Assert.Equal(7, nav.GetNodeValue("/a/e", 7));
            Assert.Equal(1.5f, nav.GetNodeValue("/a/f", 0f));
            Assert.True(nav.GetNodeValue("/a/b", false));
            Assert.Equal(guid, nav.GetNodeValue("/a/g", Guid.Empty));
            // The decimal is read with an explicit culture, here the invariant one.
            Assert.Equal(2.5m, nav.GetNodeValue("/a/m", 0m, CultureInfo.InvariantCulture));
            Assert.True(nav.NodeExists("/a/v"));
            Assert.False(nav.NodeExists("/a/z"));

            // The navigator is moved from the root onto <a> before the attribute reads.
            nav.MoveToFirstChild();
            Assert.Equal("text", nav.GetAttributeValue("s", "def"));
            // An empty attribute value returns the default, not "".
            Assert.Equal("def", nav.GetAttributeValue("empty", "def"));
            Assert.Equal(42, nav.GetAttributeValue("n", 0));
            Assert.Equal(-1, nav.GetAttributeValue("bad", -1));
            // A char read takes the first character of the value, so "yes" gives 'y'.
            Assert.Equal('y', nav.GetAttributeValue("c", 'n'));
            Assert.Equal('n', nav.GetAttributeValue("missing", 'n'));
            Assert.Equal(guid, nav.GetAttributeValue("g", Guid.Empty));
            Assert.Equal(Guid.Empty, nav.GetAttributeValue("bad", Guid.Empty));
            // The pairs come back in document order, with the name in First and the value in
            // Second.
            Assert.Equal(new[] { "s", "n", "bad", "g", "d", "c", "empty" }, nav.GetAttributes().Select(p => p.First));
            Assert.Equal(new[] { ("x", "1"), ("y", "2") }, XmlCommon.GetAttributes("<a x='1' y='2'/>").Select(p => (p.First, p.Second)));

            var reader = XmlReader.Create(new StringReader(xml));
            reader.MoveToContent();
            // The reader overload without a default returns null for a missing attribute.
            Assert.Equal("text", reader.GetAttributeValue("s"));
            Assert.Null(reader.GetAttributeValue("missing"));
            Assert.Equal(42, reader.GetAttributeValue("n", 0));
            Assert.Equal(-1, reader.GetAttributeValue("bad", -1));

            // SetAttributeValue overwrites an existing attribute, adds a missing one and returns
            // the node so calls can be chained; on a null node it returns null.
            node.SetAttributeValue("s", "changed").SetAttributeValue("added", "new");
            Assert.Equal(("changed", "new"), (node.GetAttributeValue("s", ""), node.GetAttributeValue("added", "")));
            Assert.Null(((XmlNode)null).SetAttributeValue("s", "x"));
        }

        [Fact]
        public void J47_EncodingAndCData()
        {
            // All five predefined entities are encoded and decoded. An unknown entity and an
            // unterminated "&lt" are left untouched by XmlDecode.
            Assert.Equal("a&lt;b &amp; &apos;c&apos; &quot;d&quot;&gt;", "a<b & 'c' \"d\">".XmlEncode());
            Assert.Equal("a<b & 'c' \"d\">", "a&lt;b &amp; &apos;c&apos; &quot;d&quot;&gt;".XmlDecode());
            Assert.Equal("&gt;", ">".XmlEncode());
            Assert.Equal("plain", "plain".XmlEncode());
            Assert.Equal("&unknown; &lt", "&unknown; &lt".XmlDecode());
            Assert.Null(((string)null).XmlEncode());
            Assert.Null(((string)null).XmlDecode());

            // RemoveCData strips the wrapper added by AddCData, returns plain text unchanged and
            // maps null to null.
            Assert.Equal("<![CDATA[x < y]]>", XmlCommon.AddCData("x < y"));
            Assert.True(XmlCommon.IsCData("<![CDATA[x < y]]>"));
            Assert.False(XmlCommon.IsCData("x"));
            Assert.False(XmlCommon.IsCData(null));
            Assert.Equal("x < y", XmlCommon.RemoveCData("<![CDATA[x < y]]>"));
            Assert.Equal("x", XmlCommon.RemoveCData("x"));
            Assert.Null(XmlCommon.RemoveCData(null));

            // Tab is an allowed XML character, but the control character 0x01 and U+FFFE are
            // outside the XML 1.0 character range.
            Assert.True(XmlCommon.IsValidXmlChar('\t'));
            Assert.True(XmlCommon.IsValidXmlChar('A'));
            Assert.False(XmlCommon.IsValidXmlChar('\x01'));
            Assert.False(XmlCommon.IsValidXmlChar('\uFFFE'));
        }

        [Fact]
        public void J48_XmlDocumentCommon()
        {
            var doc = load("<root><b/></root>");
            var root = doc.DocumentElement;

            root.AppendAttribute("id", "7");
            Assert.Equal("7", root.GetAttribute("id"));
            // The same call on the XmlDocument itself throws ArgumentException, because the
            // attribute can only be added to an element.
            Assert.Throws<ArgumentException>(() => doc.AppendAttribute("id", "7"));

            // GetNode creates the child with the given text when it is absent, and a second call
            // returns that same instance.
            var created = root.GetNode("c", "new");
            Assert.Equal("new", created.InnerText);
            Assert.Same(created, root.GetNode("c"));

            // The empty second <p> gets a new <c>, while the first <p> returns its existing <c>
            // holding "1".
            var parents = load("<r><p><c>1</c></p><p/></r>").DocumentElement.ChildNodes;
            Assert.Equal("new", parents[1].GetNode("c", "new").InnerText);
            Assert.Equal("1", parents[0].GetNode("c").InnerText);

            // Placement is relative to the reference node b: Before and After insert next to it,
            // and a null reference puts the node first (Before) or last (After). Since c was
            // already appended after b, the trace gives first, a, b, b2, c, then last, plain and x
            // appended in turn.
            var b = root.SelectSingleNode("b");
            root.AppendSimpleNode(b, NodePlacement.Before, "a", "1");
            root.AppendSimpleNode(b, NodePlacement.After, "b2");
            root.AppendSimpleNode(null, NodePlacement.Before, "first");
            root.AppendSimpleNode(null, NodePlacement.After, "last", "z");
            root.AppendSimpleNode("plain");
            // The inner string is parsed into child nodes, so y becomes a real element under x.
            XmlDocumentCommon.AppendComplexNode(root, "x", "<y>1</y>");
            Assert.Equal(new[] { "first", "a", "b", "b2", "c", "last", "plain", "x" }, root.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
            Assert.Equal("1", root.SelectSingleNode("x/y").InnerText);

            Assert.True(XmlDocumentCommon.NodeExists(root, "x/y"));
            Assert.False(XmlDocumentCommon.NodeExists(root, "z"));
            // Clearing removes only the child nodes; the id attribute survives.
            XmlDocumentCommon.ClearChildrenNodes(root);
            Assert.False(root.HasChildNodes);
            Assert.Equal("7", root.GetAttribute("id"));

            // With no declaration the encoding reads as "UTF-8"; otherwise the declared name is
            // returned as written.
            Assert.Equal("UTF-8", XmlDocumentCommon.GetEncoding(doc));
            Assert.Equal("utf-16", XmlDocumentCommon.GetEncoding(load("<?xml version=\"1.0\" encoding=\"utf-16\"?><a/>")));
        }

        [Fact]
        public void J49_XLinqExt()
        {
            var elem = XElement.Parse("<item id='5' when='2024-01-02'><name>n</name></item>");

            // Attr<T> on a missing attribute returns an unattached attribute holding default(T) as
            // text ("0" for int, "" for string) or the given default; the element itself gains
            // nothing.
            Assert.Equal("5", elem.Attr<int>("id").Value);
            Assert.Equal("0", elem.Attr<int>("missing").Value);
            Assert.Equal("", elem.Attr<string>("missing").Value);
            Assert.Equal("x", elem.Attr("missing", "x").Value);
            Assert.Null(elem.Attribute("missing"));
            // AttrWithCreate returns the existing value, or adds the attribute with the given
            // default (or "" when none is given) and returns that.
            Assert.Equal("5", elem.AttrWithCreate("id"));
            Assert.Equal("d", elem.AttrWithCreate("created", "d"));
            Assert.Equal("", elem.AttrWithCreate("blank"));
            Assert.Equal(("d", ""), ((string)elem.Attribute("created"), (string)elem.Attribute("blank")));

            // ElementWithCreate follows the same rule for child elements.
            Assert.Equal("n", elem.ElementWithCreate("name"));
            Assert.Equal("", elem.ElementWithCreate("extra"));
            Assert.NotNull(elem.Element("extra"));
            // A missing list container is created empty. SetElementArrayValues writes one v child
            // per value as text (1 becomes "1"), leaves an empty container for an empty array and
            // removes the container for null.
            Assert.Empty(elem.ElementArrayWithCreate("list", "v"));
            Assert.NotNull(elem.Element("list"));
            elem.SetElementArrayValues("list", "v", new object[] { 1, "two" });
            Assert.Equal(new[] { "1", "two" }, elem.ElementArrayWithCreate("list", "v"));
            elem.SetElementArrayValues("list", "v", new object[0]);
            Assert.Equal("<list />", elem.Element("list").ToString());
            elem.SetElementArrayValues("list", "v", null);
            Assert.Null(elem.Element("list"));

            Assert.Equal("5", elem.GetAttrValue("id"));
            // Without a default a missing attribute throws NullReferenceException; the overloads
            // with a default return it instead.
            Assert.Throws<NullReferenceException>(() => elem.GetAttrValue("missing"));
            Assert.Equal("def", elem.GetAttrValue("missing", "def"));
            Assert.Equal("5", elem.GetAttrValue(XName.Get("id"), "def"));
            Assert.Equal(new DateTime(2024, 1, 2), elem.GetAttrValue("when", DateTime.MinValue));
            Assert.Equal(DateTime.MaxValue, elem.GetAttrValue("missing", DateTime.MaxValue));
            Assert.Equal(5, elem.GetAttrValue("id", 0));
            // "2024-01-02" does not parse as int, so -1 comes back; "5" parses as the double 5.0
            // on the next line.
            Assert.Equal(-1, elem.GetAttrValue("when", -1));
            Assert.Equal(5.0, elem.GetAttrValue("id", 0.0));
            Assert.Equal(1.5, elem.GetAttrValue("missing", 1.5));

            // GetXElement and GetXmlNode convert between the DOM and LINQ to XML, keeping names
            // and attributes.
            var doc = load("<root><child a='1'/></root>");
            var x = doc.DocumentElement.GetXElement();
            Assert.Equal("1", (string)x.Element("child").Attribute("a"));
            Assert.Equal("<item2 k=\"v\" />", new XElement("item2", new XAttribute("k", "v")).GetXmlNode().OuterXml);

            // Importing into a document gives a node owned by it but with no parent; importing
            // into an element appends it there, and a null target throws.
            var imported = new XElement("added").ImportAsNodeTo(doc);
            Assert.Same(doc, imported.OwnerDocument);
            Assert.Null(imported.ParentNode);
            var appended = new XElement("appended").ImportAsNodeTo(doc.DocumentElement);
            Assert.Same(doc.DocumentElement, appended.ParentNode);
            Assert.Throws<ArgumentNullException>(() => new XElement("e").ImportAsNodeTo((XmlNode)null));

            // GetFormattedXml includes a lowercase utf-8 declaration and indents with two spaces,
            // unlike FormatXml's tab.
            Assert.Equal($"<?xml version=\"1.0\" encoding=\"utf-8\"?>{nl}<a>{nl}  <b />{nl}</a>", new XDocument(new XElement("a", new XElement("b"))).GetFormattedXml());
        }
    }
}
