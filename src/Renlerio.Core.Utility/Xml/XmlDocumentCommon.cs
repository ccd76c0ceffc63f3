using System;
using System.Text;
using System.Xml;

namespace Renlerio.Core.Utility.Xml
{
    /// <summary>
    /// XmlDocumentCommon provides common services that can be used by all 
    /// platforms to process XML. These platforms include ASP.NET (Web server and 
    /// mobile). Smart Device Framework (SDF) and Compact Framework.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()]
    public static class XmlDocumentCommon
    {
        /// <summary>
        /// Appends the attribute.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static XmlAttribute AppendAttribute(this XmlNode node, string name, string value)
        {
            // Only a document node has no OwnerDocument. The attribute must come from the owner
            // document to be appended.
            XmlDocument tmpDoc = node.OwnerDocument ?? throw new ArgumentException("NodeType equals XmlNodeType.Document. Node cannot contain attributes.");
            XmlAttribute attrib = tmpDoc.CreateAttribute(name);
            attrib.Value = value;
            // Attributes is null for anything other than an element.
            XmlAttributeCollection attribs = node.Attributes ?? throw new ArgumentException("NodeType does not equal XmlNodeType.Element. Node cannot contain attributes.");
            // Append replaces any existing attribute with the same name.
            return attribs.Append(attrib);
        }

        public static XmlNode GetNode(this XmlNode parentNode, string nodeName)
        {
            // A missing node is created as an empty element.
            return parentNode.GetNode(nodeName, null);
        }
        public static XmlNode GetNode(this XmlNode parentNode, string nodeName, string valueIfMissing)
        {
            // nodeName is evaluated as XPath. If nothing matches, it is used as an element name,
            // which must be a plain name or CreateElement throws.
            XmlNode output = parentNode.SelectSingleNode(nodeName);
            // Calling GetNode changes the document whenever the node is missing.
            return output ?? AppendSimpleNode(parentNode, nodeName, valueIfMissing);
        }

        /// <summary>
        /// Appends a new node, as a child of the given node, before or after
        /// the given sibling node.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="siblingNode"></param>
        /// <param name="placement"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static XmlNode AppendSimpleNode(this XmlNode parentNode, XmlNode siblingNode, NodePlacement placement, string name)
        {
            return parentNode.AppendSimpleNode(siblingNode, placement, name, null);
        }

        /// <summary>
        /// Appends a new node, as a child of the given node, before or after
        /// the given sibling node.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="siblingNode"></param>
        /// <param name="placement"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlNode AppendSimpleNode(this XmlNode parentNode, XmlNode siblingNode, NodePlacement placement, string name, string value)
        {
            // parentNode must belong to a document; passing an XmlDocument itself gives a null
            // OwnerDocument here.
            XmlNode child = createElement(parentNode.OwnerDocument, name, value);
            if (siblingNode == null)
                return (NodePlacement.After == placement) ? parentNode.AppendChild(child) : parentNode.PrependChild(child);
            else
                return (NodePlacement.After == placement) ? parentNode.InsertAfter(child, siblingNode) : parentNode.InsertBefore(child, siblingNode);
        }

        /// <summary>
        /// Appends a new node to the end of the child node collection.
        /// </summary>
        /// <param name="parentNode">The node to receive the new element.</param>
        /// <param name="name">The name of the element to append.</param>
        /// <returns>The newly appended element</returns>
        public static XmlNode AppendSimpleNode(this XmlNode parentNode, string name)
        {
            return parentNode.AppendSimpleNode(name, null);
        }

        /// <summary>
        /// Appends a new node to the end of the child node collection.
        /// </summary>
        /// <param name="parentNode">The node to receive the new element.</param>
        /// <param name="name">The name of the element to append.</param>
        /// <param name="value">The text value of the element.</param>
        /// <returns>The newly appended element</returns>
        public static XmlNode AppendSimpleNode(this XmlNode parentNode, string name, string value)
        {
            XmlNode child = createElement(parentNode.OwnerDocument, name, value);
            return parentNode.AppendChild(child);
        }

        /// <summary>
        /// Appends a complex element (an element) with contents from a CData or Inner Xml value.
        /// </summary>
        /// <param name="parentNode">
        /// The XmlNode to receive the new element.
        /// </param>
        /// <param name="name">
        /// The name of the element to use.
        /// </param>
        /// <param name="innerXmlValue">
        /// The value to place into the new element's InnerXml attribute.
        /// </param>
        /// <returns>
        /// The newly appended element
        /// </returns>
        public static XmlNode AppendComplexNode(XmlNode parentNode, string name, string innerXmlValue)
        {
            // set the nodes innerXml value.
            XmlNode child = createElementWithInnerXml(parentNode.OwnerDocument, name, innerXmlValue);
            // innerXmlValue is parsed as markup; malformed content throws XmlException before
            // anything is appended.
            return parentNode.AppendChild(child);
        }

        /// <summary>
        /// Determines if a node exists without throwing an exception
        /// when the node is missing (works around XPath's stupid insistence on
        /// a non-null returned node).
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool NodeExists(XmlNode parentNode, string name)
        {
            // name is evaluated as XPath; an invalid expression throws XPathException.
            return parentNode.SelectSingleNode(name) != null;
        }

        /// <summary>
        /// Removes all child nodes from the node to which it was applied.
        /// </summary>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public static void ClearChildrenNodes(XmlNode parentNode)
        {
            // ChildNodes is a live list that shrinks as children are removed.
            XmlNodeList children = parentNode.ChildNodes;

            while (children.Count > 0)
            {
                // Index 0 always refers to the next remaining child. A foreach would be
                // invalidated by the removal.
                parentNode.RemoveChild(children[0]);
            }
        }

        /// <summary>
        /// Gets the encoding of the XmlDocument, or UTF-8 if it contains an XmlDeclaration with
        /// a missing or invalid Encoding attribute.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string GetEncoding(XmlDocument doc)
        {
            // Only a declaration that is the first child counts. No declaration also gives
            // "UTF-8".
            return ((doc.FirstChild?.NodeType == XmlNodeType.XmlDeclaration && !string.IsNullOrEmpty(((XmlDeclaration)doc.FirstChild).Encoding))) ?
                ((XmlDeclaration)doc.FirstChild).Encoding : "UTF-8";
        }

        /// <summary>
        /// Entry point for simple node creation
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        static XmlNode createElement(XmlDocument doc, string name, string value)
        {
            XmlElement child = doc.CreateElement(name);
            // A null value leaves the element without text.
            if (value != null)
                child.InnerText = value;
            return child;
        }

        /// <summary>
        /// Creates a node with CData content.
        /// </summary>
        /// <param name="doc">Parent document</param>
        /// <param name="name">Name of the node</param>
        /// <param name="innerXmlValue">Inner Value of the node</param>
        /// <returns></returns>
        static XmlNode createElementWithInnerXml(XmlDocument doc, string name, string innerXmlValue)
        {
            XmlElement child = doc.CreateElement(name);
            if (innerXmlValue != null)
                child.InnerXml = innerXmlValue;
            return child;
        }
    }
}
