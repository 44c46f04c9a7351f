/*
 * Defines the XML shape of the class and property mapping. A Section names a link table and
 * carries two skip switches, a property mapping, and lists of annotation styles, tag formats and
 * class descriptions; each ClassDsc has its own settings and two property dictionaries.
 * XmlSerializer handles the plain types through their attributes and parameterless constructors.
 * PropertiesMapping and ClassProperties serialize themselves as a flat run of elements, each with
 * one key attribute and one value attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Xml;
using System.Xml.Serialization;

namespace PnID_AutoPLANT
{  
    /// <summary>
    /// Properties marked XmlAttribute are written as attributes of the element; the mapping and
    /// list properties become child elements. IncludeInSchema = false keeps the type out of
    /// generated schemas.
    /// </summary>
    [Serializable]
    [XmlType("Section", IncludeInSchema = false)]
    public class Section
    {

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string LinkTab { get; set; }
        [XmlAttribute]
        public bool SkipPartWithBrokenLink { get; set; }
        [XmlAttribute]
        public bool SkipPartWithoutAttributes { get; set; }

        public PropertiesMapping Properties { get; set; }
        public List<AnnoDsc> AnnotationStyles { get; set; }
        public List<TagDsc> TagFormats { get; set; }
        public List<ClassDsc> Classes { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. The lists and the mapping start
        /// empty, so a section whose XML lacks those children still has non-null collections.
        /// </summary>
        public Section()
        {
            Name = null;
            LinkTab = null;
            SkipPartWithBrokenLink = false;
            SkipPartWithoutAttributes = false;
            Classes = new List<ClassDsc>();
            Properties = new PropertiesMapping();
            AnnotationStyles = new List<AnnoDsc>();
            TagFormats = new List<TagDsc>();
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor, plus the given name and link
        /// table.
        /// </summary>
        public Section(string sectionName, string linkTab)
        {
            Name = sectionName;
            LinkTab = linkTab;
            SkipPartWithBrokenLink = false;
            SkipPartWithoutAttributes = false;
            Classes = new List<ClassDsc>();
            Properties = new PropertiesMapping();
            AnnotationStyles = new List<AnnoDsc>();
            TagFormats = new List<TagDsc>();
        }

        /// <summary>
        /// One class entry inside a section. Its string settings are XML attributes;
        /// ClassProperties and ExtraProperties become child elements with different attribute
        /// names.
        /// </summary>
        [Serializable]
        [XmlType("Class", IncludeInSchema = false)]
        public class ClassDsc
        {
            [XmlAttribute]
            public string Name { get; set; }
            [XmlAttribute]
            public string BaseClass { get; set; }
            [XmlAttribute]
            public string GraphicalStyle { get; set; }
            [XmlAttribute]
            public bool UseStyleBlock { get; set; }
            [XmlAttribute]
            public string AnnotationStyle { get; set; }
            [XmlAttribute]
            public string TagFormat { get; set; }
            [XmlAttribute]
            public bool IsBubble { get; set; }
            public ClassProperties ClassProperties { get; set; }
            public PropertiesMapping ExtraProperties { get; set; }

            /// <summary>
            /// Leaves both dictionaries empty, not null, when the XML has no such children.
            /// </summary>
            public ClassDsc()
            {
                Name = null;
                BaseClass = null;
                GraphicalStyle = null;
                UseStyleBlock = false;
                AnnotationStyle = null;
                TagFormat = null;
                ClassProperties = new ClassProperties();
                ExtraProperties = new PropertiesMapping();
                IsBubble = false;
            }

            public ClassDsc(string className, string baseClassName, string graphicalStyleName,
                bool bUseStyleBlock, string annotationStyleName, string tagStyleName)
            {
                Name = className;
                BaseClass = baseClassName;
                GraphicalStyle = graphicalStyleName;
                UseStyleBlock = bUseStyleBlock;
                AnnotationStyle = annotationStyleName;
                TagFormat = tagStyleName;
                ClassProperties = new ClassProperties();
                ExtraProperties = new PropertiesMapping();
                IsBubble = false;
            }
        }

        /// <summary>
        /// A string dictionary that writes itself as repeated child elements. The element name and
        /// the key and value attribute names sit in protected fields set by the constructor. A
        /// subclass changes them by assigning in its own constructor, which runs after this one.
        /// </summary>
        [Serializable]
        public class PropertiesMapping : Dictionary<string, string>, IXmlSerializable
        {
            protected string m_ElementName = null;
            protected string m_KeyName = null;
            protected string m_ValueName = null;

            public PropertiesMapping()
            {
                m_ElementName = "Property";
                m_KeyName = "AutoPlant";
                m_ValueName = "PnID";
            }

            /// <summary>
            /// IXmlSerializable allows null here when no schema is supplied.
            /// </summary>
            public virtual System.Xml.Schema.XmlSchema GetSchema()
            {
                return (null);
            }

            /// <summary>
            /// Each pair becomes one self-closing element; for example the pair ("TAG", "Tag") is
            /// written as &lt;Property AutoPlant="TAG" PnID="Tag" /&gt;.
            /// </summary>
            public virtual void WriteXml(XmlWriter writer)
            {
                foreach (KeyValuePair<string, string> kvp in this)
                {
                    writer.WriteStartElement(m_ElementName);
                    // add named attributes
                    writer.WriteAttributeString(m_KeyName, kvp.Key);
                    writer.WriteAttributeString(m_ValueName, kvp.Value);
                    writer.WriteEndElement();
                }
            }

            /// <summary>
            /// An empty wrapper such as &lt;Properties /&gt; is consumed and leaves the dictionary
            /// empty.
            /// </summary>
            public virtual void ReadXml(XmlReader reader)
            {
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }

                // Moves from the wrapper's start tag to its first child.
                reader.Read();
                // The loop stops at the first node that is not a start element with the expected
                // name. ReadEndElement then requires the wrapper's end tag, so other child
                // elements make reading fail.
                while (reader.IsStartElement(m_ElementName))
                {
                    string key = reader.GetAttribute(m_KeyName);
                    string val = reader.GetAttribute(m_ValueName);
                    // Add throws on a duplicate key, and a missing key attribute gives a null key,
                    // which Add also rejects.
                    this.Add(key, val);
                    // A single Read steps past the child, which works for self-closing children
                    // like those WriteXml produces.
                    reader.Read();
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Same format with Name and Value attributes, for example &lt;Property Name="x" Value="y"
        /// /&gt;.
        /// </summary>
        [Serializable]
        public class ClassProperties : PropertiesMapping
        {
            public ClassProperties()
            {
                m_ElementName = "Property";
                m_KeyName = "Name";
                m_ValueName = "Value";
            }
        }

        /// <summary>
        /// An annotation style entry; every setting is an XML attribute.
        /// </summary>
        [Serializable]
        [XmlType("AnnotationStyle", IncludeInSchema = false)]
        public class AnnoDsc
        {
            [XmlAttribute]
            public string Name { get; set; }
            [XmlAttribute]
            public string Block { get; set; }
            [XmlAttribute]
            public string Class { get; set; }
            [XmlAttribute]
            public bool IsBubble { get; set; }
            public AnnoDsc()
            {
                Name = null;
                Block = null;
                Class = null;
                IsBubble = false;
            }
            public AnnoDsc(string name, string blockName, string className, bool bIsBubble)
            {
                Name = name;
                Block = blockName;
                Class = className;
                IsBubble = bIsBubble;
            }
        }

        /// <summary>
        /// A tag format entry; every setting is an XML attribute.
        /// </summary>
        [Serializable]
        [XmlType("TagFormat", IncludeInSchema = false)]
        public class TagDsc
        {
            [XmlAttribute]
            public string Name { get; set; }
            [XmlAttribute]
            public string Class { get; set; }
            [XmlAttribute]
            public string FormatString { get; set; }
            public TagDsc()
            {
                Name = null;
                Class = null;
                FormatString = null;
            }
            public TagDsc(string name, string className, string format)
            {
                Name = name;
                Class = className;
                FormatString = format;
            }
        }
    }
}
