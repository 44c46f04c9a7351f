/*
 * XML shapes for a list of pipeline reference entries, each holding a line number, pipeline
 * reference and drawing path written as attributes. The list is written as repeated
 * PipelineReferenceMap elements with no wrapping element, and it stays null until assigned.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class PipelineReferenceMap
    {
        public PipelineReferenceMap()
        {
            this.LineNumber = null;
            this.PipelineReference = null;
            this.DwgPath = null;
        }

        [XmlAttribute]
        public string LineNumber { get; set; }
        [XmlAttribute]
        public string PipelineReference { get; set; }
        [XmlAttribute]
        public string DwgPath { get; set; }
    }

    public class IsoPipelineReferenceMap
    {
        public IsoPipelineReferenceMap()
        {
            this.items = null;
        }

        [XmlElement("PipelineReferenceMap")]
        public List<PipelineReferenceMap> items { get; set; }
    }
}
