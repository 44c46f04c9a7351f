/*
 * Thin wrappers that expose Windows Forms grid columns and rows, and collections of them, through
 * the PnP data grid API. The collections keep only the data view and reach its control's inner
 * DataGridView on every call, so counts and lookups are always current. Each indexer access
 * returns a new wrapper around the grid's current row or column, so two reads of the same index
 * give distinct objects. The row and column wrappers forward their properties to the wrapped
 * Windows Forms object.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataObjects;


namespace Autodesk.ProcessPower.PnPDataManager
{    
    internal class InternalPnPDataGridViewColumn : PnPDataGridViewColumn
    {
        System.Windows.Forms.DataGridViewColumn m_column;

        internal InternalPnPDataGridViewColumn(System.Windows.Forms.DataGridViewColumn column)
        {
            m_column = column;
        }

        public override string  Name
        {
            get { return m_column.Name; }
            set { m_column.Name  = value; }
        }

        public override bool Visible
        {
            get { return m_column.Visible; }
            set { m_column.Visible = value; }
        }

        /// <summary>
        /// True when the column's cell template is a PnPDataGridViewComboBoxCell or a type derived
        /// from it.
        /// </summary>
        public override bool IsComboColumn() 
        {
            return (m_column.CellTemplate is PnPDataGridViewComboBoxCell);
        }

        /// <summary>
        /// Read-only here: the name of the bound data field can be read through this wrapper but
        /// not changed.
        /// </summary>
        public override string DataPropertyName
        {
            get { return m_column.DataPropertyName; }
        }
    }

    public class InternalPnPDataGridViewRow : PnPDataGridViewRow
    {
        System.Windows.Forms.DataGridViewRow m_row;

        internal InternalPnPDataGridViewRow(System.Windows.Forms.DataGridViewRow row)
        {
            m_row = row;
        }

        public override bool Selected
        {
            get { return m_row.Selected; }
            set { m_row.Selected = value; }
        }

        public override bool Visible
        {
            get { return m_row.Visible; }
            set { m_row.Visible = value; }
        }

        /// <summary>
        /// An index outside the row's cells makes the Cells collection throw.
        /// </summary>
        public override object this[int colIndex]
        {
            get
            {
                return m_row.Cells[colIndex].Value;
            }

            set
            {
                m_row.Cells[colIndex].Value = value;
            }
        }

        /// <summary>
        /// The name must match a grid column; otherwise the Cells indexer throws ArgumentException.
        /// </summary>
        public override object this[string colName]
        {
            get
            {
                return m_row.Cells[colName].Value;
            }

            set
            {
                 m_row.Cells[colName].Value = value;
            }
        }
    }

    internal class InternalPnPDataGridViewRowCollection : PnPDataGridViewRowCollection
    {
        InternalPnPDataManagerDataView m_dataview;

        internal InternalPnPDataGridViewRowCollection(PnPDataManager dm, InternalPnPDataManagerDataView dv)
                            :base(dm)
        {
            m_dataview = dv;
        }

        /// <summary>
        /// Counts every row in the grid, including hidden rows and the new-row placeholder when
        /// users may add rows.
        /// </summary>
        public override int Count
        {
            get { return m_dataview.GridView.GridView.Rows.Count;}
        }

        public override PnPDataGridViewRow this[int index]
        {
            get
            {
                return new InternalPnPDataGridViewRow(m_dataview.GridView.GridView.Rows[index]);
            }
        }
    }

    public class InternalPnPDataGridViewColumnCollection : PnPDataGridViewColumnCollection
    {
        InternalPnPDataManagerDataView m_dataview;

        internal InternalPnPDataGridViewColumnCollection(PnPDataManager dm, InternalPnPDataManagerDataView dv)
                          : base(dm)
        {
            m_dataview = dv;
        }

        public override int Count
        {
            get { return m_dataview.GridView.GridView.Columns.Count; }
        }

        public override bool  Contains(string name)
        {
            return m_dataview.GridView.GridView.Columns.Contains(name);
        }

        public override PnPDataGridViewColumn this[int index]
        {
            get
            {
                return new InternalPnPDataGridViewColumn(m_dataview.GridView.GridView.Columns[index]);
            }
        }

        /// <summary>
        /// For an unknown name DataGridViewColumnCollection returns null, so the wrapper is built
        /// around null and fails only when one of its members is used.
        /// </summary>
        public override PnPDataGridViewColumn this[string colname]
        {
            get
            {
                return new InternalPnPDataGridViewColumn(m_dataview.GridView.GridView.Columns[colname]);
            }
        }
    }
}
