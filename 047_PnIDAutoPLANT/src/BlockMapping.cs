/*
 * Maps block names to a name and rotation and saves the map as XML. WriteXml writes each value as
 * a Block element, and ReadXml rebuilds the dictionary from those elements. Keys are never
 * written, so on reading each key comes from the block's Name attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PnID_AutoPLANT
{
    [Serializable]
    [XmlType("Block", IncludeInSchema = false)]
    public class BlockProperties
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public double Rotation { get; set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; it leaves Name null and Rotation zero.
        /// </summary>
        public BlockProperties()
        {
            this.Name = null;
            this.Rotation = 0.0;
        }
        public BlockProperties(string name, double rotation)
        {
            this.Name = name;
            this.Rotation = rotation;
        }
    }

    [Serializable]
    public class BlockMapping : Dictionary<string, BlockProperties>, IXmlSerializable
    {
        /// <summary>
        /// Lookups ignore case, so "Valve" and "VALVE" are one key and clash as duplicates when
        /// loading.
        /// </summary>
        public BlockMapping() : base(StringComparer.InvariantCultureIgnoreCase) { }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(BlockProperties));
            foreach (BlockProperties block in this.Values)
                xmlSerializer.Serialize(writer, block);
        }

        public virtual void ReadXml(System.Xml.XmlReader reader)
        {
            // A self-closing wrapper has no children and no end tag, so reading past it keeps the
            // caller's reader in step.
            if (reader.IsEmptyElement)
            {
                reader.Read(); // to the next element.
                return;
            }
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(BlockProperties));
            reader.Read();
            while (reader.IsStartElement("Block"))
            {
                BlockProperties block = xmlSerializer.Deserialize(reader) as BlockProperties;
                this.Add(block.Name, block);
            }
            reader.ReadEndElement();
        }
    }
}
