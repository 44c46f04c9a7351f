/*
 * Holds a node type and a report file name for a tree node, both empty by default. ToString
 * returns only the node type, so that is the text shown wherever the tag is turned into a string.
 */
namespace Autodesk.ProcessPower.DataGrid
{
    public class TreeNodeTag
    {
        string m_strNodeType;
        string m_strReportFileName;
        public TreeNodeTag()
        {
            m_strNodeType = string.Empty;
            m_strReportFileName = string.Empty;
        }

        public TreeNodeTag(string strNodeType, string strReportFileName)
        {
            m_strNodeType = strNodeType;
            m_strReportFileName = strReportFileName;
        }

        public string NodeType
        {
            get { return m_strNodeType; }
            set { m_strNodeType = value; }
        }

        public string ReportFileName
        {
            get { return m_strReportFileName; }
            set { m_strReportFileName = value; }
        }

        public override string ToString()
        {
            return NodeType;
        }

    }
}
