/*
 * Tags tree nodes with a node kind, a class name and a row id. Values are set only by the
 * constructors and exposed read-only. The area subclass fixes the kind to Area and the class name
 * to "PnPDrawings", and adds an area string.
 */
using Autodesk.ProcessPower.DataLinks;

namespace PnP3dDataManager
{
    class PnP3dTreeNodeData
    {
        private PnP3dTreeNodeType m_type;
        private string m_name; // Class name
        private int m_rowid;

        internal PnP3dTreeNodeData(PnP3dTreeNodeType type)
        {
            m_type = type;
            m_name = string.Empty;
            // -1 marks that no row was supplied. The two shorter constructors both use it.
            m_rowid = -1;
        }

        internal PnP3dTreeNodeData(PnP3dTreeNodeType type, string classname)
        {
            m_type = type;
            m_name = classname;
            m_rowid = -1;
        }

        internal PnP3dTreeNodeData(PnP3dTreeNodeType type, string classname, int rowid)
        {
            m_type = type;
            m_name = classname;
            m_rowid = rowid;
        }

        internal PnP3dTreeNodeType NodeType
        {
            get
            {
                return m_type;
            }
        }

        internal string ClassName
        {
            get
            {
                return m_name;
            }
        }

        internal int RowId
        {
            get
            {
                return m_rowid;
            }
        }
    }

    /// <summary>
    /// TreeNodeData class for an area node
    /// </summary>
    class PnP3dAreaTreeNodeData : PnP3dTreeNodeData
    {
        private string m_area;

        /// <summary>
        /// Callers give only the row id and the area. The node type and class name are always
        /// filled in by this constructor.
        /// </summary>
        internal PnP3dAreaTreeNodeData(int rowid, string area) :
            base(PnP3dTreeNodeType.Area, "PnPDrawings", rowid)
        {            
            m_area = area;
        }

        internal string Area
        {
            get
            {
                return m_area;
            }
        }        
    }    
}
