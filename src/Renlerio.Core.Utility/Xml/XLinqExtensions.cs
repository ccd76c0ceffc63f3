/*
 * Helpers over LINQ to XML elements. They cover attribute reads with defaults or typed parsing,
 * get-or-create reads that add missing attributes and children, and copying between XElement and
 * XmlNode through a writer or reader. Further helpers handle array-style child lists and saving to
 * a UTF-8 string. The WithCreate methods, ImportAsNodeTo with a parent node, and
 * SetElementArrayValues change the tree they are given; the others only read or return copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Renlerio.Core.Utility.Xml
{
    public static class XLinqExt
    {
        //
        // We use these vs. Attribute since it is null-safe and if value does not exist it returns "empty" - not null.
        // We can do something such as: var firstName = element.Attr("first").Value
        //
        // or with default value
        // var firstName = element.Attr("first", "newbie").Value
        //
        public static XAttribute Attr<T>(this XElement elem, string attributeName)
        {
            // A missing attribute yields a new attribute that is not added to elem. It holds
            // default(T) as text, or "" when that is null, so for int it holds "0".
            var attr = elem.Attribute(XName.Get(attributeName));

            if (attr == null)
            {
                attr = new XAttribute(attributeName, (object)default(T) ?? string.Empty);
            }

            return attr;
        }

        public static XAttribute Attr<T>(this XElement elem, string attributeName, T defaultValue)
        {
            // Same as above but with the caller's default, and elem itself is never changed.
            return elem.Attribute(XName.Get(attributeName)) ?? new XAttribute(attributeName, defaultValue);
        }

        public static string AttrWithCreate(this XElement elem, string attributeName, string defaultValue = null)
        {
            string value = defaultValue ?? string.Empty;
            // A missing attribute is added with the default, so later reads return it. An existing
            // attribute's value is returned untouched, even when empty.
            var attr = elem.Attribute(XName.Get(attributeName));

            // create attribute if needed
            if (attr == null)
                elem.Add(new XAttribute(XName.Get(attributeName), value));
            else
                value = attr.Value;

            return value;
        }

        public static string ElementWithCreate(this XElement elem, string elementName)
        {
            var child = elem.Element(elementName);
            
            if (child == null)
            {
                child = new XElement(elementName);
                elem.Add(child);
            }

            // Value joins all descendant text, so a newly created child gives "".
            return child.Value;
        }

        public static string[] ElementArrayWithCreate(this XElement elem, string arrayElementName, string arrayItemElementName)
        {
            // The container is created even when it will have no items. The result lists the text
            // of each item child and is empty for a new container.
            var child = elem.Element(arrayElementName);

            if (child == null)
            {
                child = new XElement(arrayElementName);
                elem.Add(child);
            }

            // Return items list
            return child.Elements(XName.Get(arrayItemElementName)).Select(e => e.Value).ToArray();
        }

        public static XElement GetXElement(this XmlNode node)
        {
            // Copies the node by writing it into a new XDocument, so the result is detached from
            // the node's XmlDocument.
            XDocument xDoc = new XDocument();
            using (XmlWriter xmlWriter = xDoc.CreateWriter())
            {
                node.WriteTo(xmlWriter);
            }

            return xDoc.Root;
        }

        public static XmlNode GetXmlNode(this XElement elem)
        {
            using (XmlReader xmlReader = elem.CreateReader())
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Loading through a reader builds a new XmlDocument, so the returned node is a
                // copy owned by that document.
                xmlDoc.Load(xmlReader);

                return xmlDoc.DocumentElement;
            }
        }

        public static XmlNode ImportAsNodeTo(this XElement elem, XmlDocument doc)
        {
            var originalNode = elem.GetXmlNode();
            // ImportNode deep-copies the node into doc's ownership but attaches it nowhere, so the
            // caller must append it.
            var importedNode = doc.ImportNode(originalNode, true);

            return importedNode;
        }

        public static XmlNode ImportAsNodeTo(this XElement elem, XmlNode parentNode)
        {
            // An XmlDocument passed as parentNode has a null OwnerDocument, so it throws here as
            // well.
            if (parentNode?.OwnerDocument == null)
                throw new ArgumentNullException(nameof(parentNode), "Parent Node or Document is NULL.");

            var originalNode = elem.GetXmlNode();
            var importedNode = parentNode.OwnerDocument.ImportNode(originalNode, true);

            // Returns the node that AppendChild placed as parentNode's last child.
            importedNode = parentNode.AppendChild(importedNode);

            return importedNode;

        }

        /// <summary>
        /// A missing attribute throws a NullReferenceException when Value is read.
        /// </summary>
        public static string GetAttrValue(this XElement elem, string attributeName)
        {
            // We don't have a default value, throw if it does not exist!
            return elem.Attribute(XName.Get(attributeName)).Value;
        }

        public static string GetAttrValue(this XElement elem, string attributeName, string defaultValue)
        {
            var value = elem.Attribute(XName.Get(attributeName));

            return value?.Value ?? defaultValue;
        }

        public static string GetAttrValue(this XElement elem, XName attributeName, string defaultValue)
        {
            var value = elem.Attribute(attributeName);

            return value?.Value ?? defaultValue;
        }

        public static DateTime GetAttrValue(this XElement elem, string attributeName, DateTime defaultValue)
        {
            var value = elem.Attribute(XName.Get(attributeName));
            if (value == null)
                return defaultValue;

            DateTime result;

            // Parsed with DateTime.TryParse under the current culture. Unparseable text returns
            // defaultValue, just like a missing attribute.
            return DateTime.TryParse(value.Value, out result) ? result : defaultValue;
        }

        public static int GetAttrValue(this XElement elem, string attributeName, int defaultValue)
        {
            var value = elem.Attribute(XName.Get(attributeName));
            if (value == null)
                return defaultValue;

            int result;

            return int.TryParse(value.Value, out result) ? result : defaultValue;
        }

        //
        // Get XAttribute Value - when attribute does not exists, return default value
        //
        public static T GetAttrValue<T>(this XElement elem, string attributeName, T defaultValue)
        {
            var value = elem.Attribute(XName.Get(attributeName));

            // C# picks the int, DateTime and string overloads over this generic one for those
            // types. Here, text that Convert.ChangeType cannot convert throws instead of giving
            // defaultValue.
            return value != null ? (T)Convert.ChangeType(value.Value, typeof(T)) : defaultValue;
        }

        public static string GetFormattedXml(this XDocument doc)
        {
            // UTF8Encoding(false) writes no byte-order mark, and the writer's encoding makes the
            // XML declaration say utf-8 instead of utf-16.
            var xmlWriter = new StringWriterWithEncoding(new System.Text.UTF8Encoding(false));
            doc.Save(xmlWriter);
            return xmlWriter.GetStringBuilder().ToString();
        }

        public static void SetElementArrayValues(this XElement parentElem, string arrayNodeName, string arrayItemNodeName,
            IEnumerable<object> values)
        {
            SetElementArrayValues(parentElem, XName.Get(arrayNodeName), XName.Get(arrayItemNodeName), values);
        }

        public static void SetElementArrayValues(this XElement parentElem, XName arrayNodeName, XName arrayItemNodeName,
            IEnumerable<object> values)
        {
            // Only the first child with this name is replaced. The new container is added at the
            // end, so its position among its siblings can change.
            var prevElem = parentElem.Element(arrayNodeName);
            prevElem?.Remove();

            // Null values remove the container without adding a new one, while an empty sequence
            // leaves an empty container. Example: values {1, 2} with names arr and item give
            // <arr><item>1</item><item>2</item></arr>.
            if (values != null)
            {
                var itemElems = values.Select(v => new XElement(arrayItemNodeName, v)).ToArray();
                var newElem = itemElems.Any() ? new XElement(arrayNodeName, itemElems) : new XElement(arrayNodeName);
                parentElem.Add(newElem);
            }
        }
    }
}
