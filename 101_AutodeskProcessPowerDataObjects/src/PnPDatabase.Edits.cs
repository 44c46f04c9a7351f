using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// An edit session over the pending edits (the spec and catalog editor writes a property to every part of a
    /// family in one): EndEdits keeps what was written, CancelEdits rolls back the writes made since BeginEdits (each
    /// row written back to what it held then; a row added since is removed), leaving the edits pending before it.
    /// </summary>
    public partial class PnPDatabase
    {
        // The rows written since BeginEdits, with their state and values before the first write (no values: added since).
        private Dictionary<DataRow, KeyValuePair<DataRowState, object[]>> m_editedRows;

        public bool IsInEdits { get; private set; }

        public void BeginEdits()
        {
            if (IsInEdits)
                return;
            IsInEdits = true;
            m_editedRows = new Dictionary<DataRow, KeyValuePair<DataRowState, object[]>>();
            foreach (DataTable table in AllDataTables())
            {
                table.ColumnChanging += OnEditColumnChanging;
                table.RowChanging += OnEditRowChanging;
                table.RowDeleting += OnEditRowChanging;
            }
        }

        public void EndEdits()
        {
            IsInEdits = false;
            m_editedRows = null;
            foreach (DataTable table in AllDataTables())
            {
                table.ColumnChanging -= OnEditColumnChanging;
                table.RowChanging -= OnEditRowChanging;
                table.RowDeleting -= OnEditRowChanging;
            }
        }

        public void CancelEdits()
        {
            Dictionary<DataRow, KeyValuePair<DataRowState, object[]>> edited = m_editedRows;
            EndEdits();
            if (edited == null)
                return;
            foreach (KeyValuePair<DataRow, KeyValuePair<DataRowState, object[]>> pair in edited)
            {
                DataRow row = pair.Key;
                DataRowState before = pair.Value.Key;
                if (before == DataRowState.Unchanged || pair.Value.Value == null)
                {
                    if (row.RowState != DataRowState.Detached)
                        row.RejectChanges();
                    continue;
                }
                if (row.RowState == DataRowState.Deleted)
                    row.RejectChanges();
                row.ItemArray = pair.Value.Value;
                if (row.RowState == DataRowState.Detached)
                    row.Table.Rows.Add(row);
            }
            ForgetRemovedRows();
        }

        private void OnEditColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            KeepBeforeEdit(e.Row);
        }

        private void OnEditRowChanging(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add || e.Action == DataRowAction.Change || e.Action == DataRowAction.Delete)
                KeepBeforeEdit(e.Row);
        }

        private void KeepBeforeEdit(DataRow row)
        {
            if (m_editedRows == null || m_editedRows.ContainsKey(row))
                return;
            object[] values = row.RowState == DataRowState.Detached ? null
                : row.Table.Columns.Cast<DataColumn>().Select(c => row[c, DataRowVersion.Current]).ToArray();
            m_editedRows.Add(row, new KeyValuePair<DataRowState, object[]>(row.RowState, values));
        }
    }

    public partial class PnPTable
    {
        /// <summary>Reads the database's rows anew from its engine (after others wrote to the file).</summary>
        public void RefreshCachedRows()
        {
            m_database.Reload();
        }
    }
}
