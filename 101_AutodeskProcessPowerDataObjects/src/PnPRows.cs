/*
 * A view of one table's rows. Add checks that the row belongs to this table and is still detached,
 * hands it to the database's AddRow and then announces an Insert. Enumeration and Count read the
 * table's DataRows that are not deleted, and enumeration maps each PnPID back to its PnPRow
 * through the database's GetRow.
 */
using System.Collections;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The rows of one table. Add gives a new row its id, GUID and class; Remove marks it deleted
    /// until the database accepts or rejects its changes.
    /// </summary>
    public partial class PnPRows : IEnumerable<PnPRow>
    {
        private PnPTable m_table;

        internal PnPRows(PnPTable table)
        {
            m_table = table;
        }

        public int Count
        {
            get { return CurrentDataRows().Count(); }
        }

        public void Add(PnPRow row)
        {
            if (row.Table != m_table)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "The row was made by table " + row.Table.Name + ", not " + m_table.Name);
            if (row.DataRow.RowState != DataRowState.Detached)
                throw new PnPException(PnPCompletionStatus.ePnPDuplicateEntryKey, "The row is already in table " + m_table.Name);
            m_table.Database.AddRow(row);
            m_table.Database.FireOperationOccurred(PnPOperationCode.Insert, row);
        }

        public void Remove(PnPRow row)
        {
            // Remove is the same as Delete on the row, so its relationships are deleted with it
            // and its values stay readable.
            row.Delete();
        }

        public PnPRow Find(int rowId)
        {
            PnPRow row = m_table.Database == null ? null : m_table.Database.GetRow(rowId);
            // GetRow searches the whole database, so only a row whose table is exactly this one is
            // returned; a row of any other table gives null.
            return row != null && row.Table == m_table ? row : null;
        }

        private IEnumerable<DataRow> CurrentDataRows()
        {
            if (m_table.DataTable == null)
                return Enumerable.Empty<DataRow>();
            return m_table.DataTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
        }

        public IEnumerator<PnPRow> GetEnumerator()
        {
            // ToList takes a snapshot, so rows can be removed while the caller iterates.
            return CurrentDataRows().Select(r => m_table.Database.GetRow((int)r[PnPDatabase.PnPID])).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
