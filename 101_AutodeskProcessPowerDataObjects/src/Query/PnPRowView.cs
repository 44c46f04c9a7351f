using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A row of a data view: the result columns' values, and through them the rows of the tables the
    /// query read (a value set here is set on the table row that holds the column). Its id, class and
    /// table are those of the leftmost table's row.
    /// </summary>
    public partial class PnPRowView : PnPAbstractRow
    {
        private readonly DataRowView m_rowView;
        private readonly PnPQueryRelation m_relation;
        private readonly PnPRow[] m_tuple;

        internal PnPRowView(DataRowView rowView, PnPQueryRelation relation)
        {
            m_rowView = rowView;
            m_relation = relation;
            m_tuple = relation.Tuples[(int)rowView[PnPQueryResultTable.TupleColumn]];
        }

        protected override object GetValue(string columnName)
        {
            if (m_rowView.DataView.Table.Columns.Contains(columnName))
            {
                object value = m_rowView[columnName];
                return value == DBNull.Value ? null : value;
            }
            return m_relation.GetValue(m_tuple, columnName);
        }

        protected override void SetValue(string columnName, object value)
        {
            string tableColumn;
            int index = m_relation.FindColumn(columnName, out tableColumn);
            if (index < 0 || m_tuple[index] == null)
                throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + columnName + " not found in the row.");
            m_tuple[index][tableColumn] = value;
            if (m_rowView.DataView.Table.Columns.Contains(columnName))
                m_rowView.Row[columnName] = value ?? DBNull.Value;
        }

        protected override PnPTable GetTable()
        {
            return m_tuple[0].Table;
        }

        protected override int GetRowId()
        {
            return m_tuple[0].RowId;
        }

        public void BeginEdit()
        {
            foreach (PnPRow row in m_tuple.Where(r => r != null))
                row.BeginEdit();
        }

        public void EndEdit()
        {
            foreach (PnPRow row in m_tuple.Where(r => r != null))
                row.EndEdit();
        }
    }
}
