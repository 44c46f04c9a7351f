/*
 * Holds filter settings read or written as XML, each filter naming an assembly and class as
 * attributes.
 */
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    public class IsoFilterConfig
    {
        public Filter[] Filters;
    }

    public class Filter
    {
        [XmlAttribute]
        public string AssemblyName;

        [XmlAttribute]
        public string ClassName;
    }
}
