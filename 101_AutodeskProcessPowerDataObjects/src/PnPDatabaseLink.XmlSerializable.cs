/*
 * Lets an XmlSerializer carry a link as one element, for instance inside a replication
 * configuration. The element's name attribute holds the link name. Each Parameter child holds a
 * name, a type and the value as invariant-culture text. This is the same layout ToXmlFile and
 * FromXmlFile use.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A link inside a serialized document (a replication configuration holds one per instance):
    /// its name and its parameters, in the form the link file uses.
    /// </summary>
    public partial class PnPDatabaseLink : IXmlSerializable
    {
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            m_name = reader.GetAttribute("name");
            // Cleared first so reading into a used link replaces its parameters; Add below throws
            // on a duplicate name.
            m_parameters.Clear();
            if (reader.IsEmptyElement)
            {
                // An empty element has no end tag, so one Read moves past it and leaves the caller
                // on the next node.
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            // MoveToContent skips whitespace and comments, and the loop stops at the link's
            // closing tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string name = reader.GetAttribute("name");
                string type = reader.GetAttribute("type");
                // Reading the content consumes the whole Parameter element, end tag included, so
                // the next pass starts after it.
                string text = reader.ReadElementContentAsString();
                // The "null" marker restores a null value; other text goes back through the named
                // type, e.g. type System.Int32 with text "5" gives 5.
                object value = type == "null" ? null : Convert.ChangeType(text, Type.GetType(type), CultureInfo.InvariantCulture);
                Add(name, value);
            }
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // The caller writes the enclosing element, so only its attribute and children are
            // written here.
            if (m_name != null)
                writer.WriteAttributeString("name", m_name);
            foreach (PnPDatabaseLinkParameter parameter in m_parameters)
            {
                writer.WriteStartElement("Parameter");
                writer.WriteAttributeString("name", parameter.Key);
                writer.WriteAttributeString("type", parameter.Value == null ? "null" : parameter.Value.GetType().FullName);
                writer.WriteString(Convert.ToString(parameter.Value, CultureInfo.InvariantCulture));
                writer.WriteEndElement();
            }
        }
    }
}
