/*
 * XML-serializable shape of a property translation map: a PropertyTranslationMap root holding
 * repeated Property elements, each with Key and Value attributes.
 */
namespace Autodesk.ProcessPower.Iso
{
    [System.Xml.Serialization.XmlRoot("PropertyTranslationMap")]
    public class IsoPropertyMap
    {
        [System.Xml.Serialization.XmlElement("Property")]
        public IsoProperty[] PropertyMap;
    }

    [System.Xml.Serialization.XmlType()]
    public class IsoProperty
    {
        [System.Xml.Serialization.XmlAttribute()]
        public string Key;

        [System.Xml.Serialization.XmlAttribute()]
        public string Value;
    }
}
