using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace FlightPlan
{
    /// <summary>
    /// Small helpers that build nodes in the same document as the node they are attached to.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Add an element to the xml tree just below the specified node.
        /// </summary>
        /// <param name="parent">Element that has to be the father of the new element</param>
        /// <param name="tagName">Name of the tag for the new element</param>
        /// <param name="textContent">Text that will be included in the element</param>
        /// <returns>New element</returns> 
        public static XmlElement AddElement(XmlElement parent, string tagName, string textContent)
        {
            // The element is created in the parent's owner document with no namespace, so the
            // parent must already belong to a document.
            XmlElement ele = parent.OwnerDocument.CreateElement(tagName);
            if (textContent != null)
            {
                // The text is assigned as plain text, not markup, so characters such as '<' or
                // '&' are escaped rather than parsed.
                ele.InnerText = textContent;
            }
            parent.AppendChild(ele);
            return ele;
        }

        /// <summary>
        /// add a comment to the xml below the specified node
        /// </summary>
        /// <param name="parent">parent node</param>
        /// <param name="textComment">the comment</param>
        /// <returns>new comment</returns>
        public static XmlComment AddComment(XmlElement parent, string textComment)
        {
            XmlComment cmnt = parent.OwnerDocument.CreateComment(textComment);
            parent.AppendChild(cmnt);
            return cmnt;
        }

        /// <summary>
        /// Append an attribute to the specified node
        /// </summary>
        /// <param name="node">node that will own the new attribute</param>
        /// <param name="attributeName">attribute name</param>
        /// <param name="textContent">text that will be included in the attribute</param>
        /// <returns>new attribute</returns>
        public static XmlNode AddAttribute(XmlNode node, string attributeName,
                string textContent)
        {
            XmlAttribute attr = node.OwnerDocument.CreateAttribute(attributeName);
            attr.Value = textContent;
            // Fails if the node has no attribute collection, as with text or comment nodes.
            node.Attributes.Append(attr);
            return attr;
        }
    }

    /// <summary>
    /// Legs keyed by their id, so two legs with the same id cannot be added and a leg can be found
    /// by id.
    /// </summary>
    public class LegsCollection : KeyedCollection<string, Leg>
    {
        public LegsCollection()
            : base()
        {
        }

        /// <summary>
        /// The key is read when the leg is added; changing a leg's id afterwards leaves the
        /// collection keyed by the old value.
        /// </summary>
        protected override string GetKeyForItem(Leg item)
        {
            return item.id;
        }

        public void AppendXml(XmlElement stageElement)
        {
            if (stageElement == null)
                throw new ArgumentNullException("stageElement");

            // Always adds one "legs" element, even when the collection is empty, then each leg in
            // insertion order.
            XmlElement legs = XmlHelper.AddElement(stageElement, "legs", null);

            foreach (Leg l in this)
                l.AppendXml(legs);
        }
    }
}
