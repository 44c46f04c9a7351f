using System.Collections.Generic;
using System.Xml.Linq;

namespace IsoConfigEditor
{
    /// <summary>
    /// Payload kept in a tree item's Tag: the XML node, its comments as text and as nodes, and
    /// tooltip links.
    /// </summary>
    public class TagData
    {
        public TagData()
        {
        }

        public XNode xEle { get; set; }

        public string comments { get; set; } //keeps comments in a string format

        public List<XNode> commentList = new List<XNode>(); //keeps comments in nodes

        public Dictionary<string, string> tooltipInfo = new Dictionary<string, string>();

        public bool isGroupedNode { get; set; }

    }
}
