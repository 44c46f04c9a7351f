/*
 * Holds sections under case-sensitive names and saves them as XML by the same scheme: each value
 * is written in turn, and on reading each Section child is stored under its Name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PnID_AutoPLANT
{
    [Serializable]
    public class SectionMapping : Dictionary<string, Section>, IXmlSerializable
    {
        public SectionMapping() : base() { }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Section));
            foreach (Section section in this.Values)
                xmlSerializer.Serialize(writer, section);
        }

        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read(); // to the next element.
                return;
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Section));
            // Steps from the wrapper's start tag onto its first child; ReadEndElement later
            // consumes the wrapper's end tag.
            reader.Read();
            while (reader.IsStartElement("Section"))
            {
                Section section = xmlSerializer.Deserialize(reader) as Section;
                // Add throws on a repeated name, so two sections sharing one name stop the load.
                this.Add(section.Name, section);
            }
            reader.ReadEndElement();
        }
    }
}
