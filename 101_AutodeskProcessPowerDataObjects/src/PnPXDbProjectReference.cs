using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The XDb references a project-wide definition file (XDB.edf) holds for one project part.</summary>
    [XmlType("XDbProjectReference")]
    public class PnPXDbProjectReference
    {
        [XmlAttribute]
        public string ProjectPart { get; set; }

        [XmlElement("XDbReference")]
        public PnPXDbReferenceCollection References { get; set; } = new PnPXDbReferenceCollection();
    }
}
