/*
 * Describes one exported column: the name shown to the user, the bound property name it matches,
 * whether it is read-only, and optionally the PnPColumn behind it. PnPDataViewExportSource keys
 * these by public name and uses BoundName to match saved column orders.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataGrid
{
    public class ExportViewColumnDsc
    {
        public ExportViewColumnDsc(string publicname, PnPColumn col, bool bReadOnly)
        {
            m_publicname = publicname;
            m_col = col;
            m_bReadOnly = bReadOnly;
            // The bound name is copied from the column's own Name, so it can differ from the
            // public name when that has been mapped or qualified.
            m_boundname = col.Name;
        }

        public ExportViewColumnDsc(string publicname, string boundname, bool bReadOnly)
        {
            m_publicname = publicname;
            // With no column object, Column returns null and BoundName is whatever the caller
            // passed.
            m_col = null;
            m_bReadOnly = bReadOnly;
            m_boundname = boundname;
        }

        public string Name
        {
            get
            {
                return m_publicname;
            }
        }

        public string BoundName
        {
            get
            {
                return m_boundname;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return m_bReadOnly;
            }
        }

        public PnPColumn Column
        {
            get
            {
                return m_col;
            }
        }

        private string m_publicname;
        private PnPColumn m_col;
        private bool m_bReadOnly;
        private string m_boundname;
    }
}
