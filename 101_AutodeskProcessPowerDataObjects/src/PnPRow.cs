using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A row of a table, with its id (PnPID), GUID, timestamp and values by column name. A value
    /// that is not set reads as null. Edits stay pending until the database accepts or rejects them.
    /// </summary>
    public abstract partial class PnPRow
    {
        /// <summary>The id no row has (lookups that find no row answer it).</summary>
        public const int NULL_ROWID = -1;

        private PnPTable m_table;
        private DataRow m_dataRow;
        private int m_rowId;

        protected PnPRow(PnPTable table, DataRow dataRow)
        {
            m_table = table;
            m_dataRow = dataRow;
        }

        public PnPTable Table
        {
            get { return m_table; }
        }

        public string ClassName
        {
            get { return m_table.Name; }
        }

        /// <summary>
        /// The row's id, given when the row is added to its table (0 before).
        /// </summary>
        public int RowId
        {
            get { return m_rowId; }
            internal set { m_rowId = value; }
        }

        public Guid RowGuid
        {
            get { return (Guid)m_dataRow[PnPTable.GuidColumn]; }
            set { m_dataRow[PnPTable.GuidColumn] = value; }
        }

        public long Timestamp
        {
            get { return (long)m_dataRow[PnPTable.TimestampColumn]; }
        }

        public DataRowState RowState
        {
            get { return m_dataRow.RowState; }
        }

        public object this[string columnName]
        {
            get
            {
                object value = IsGone ? m_deletedValues[ColumnIndex(columnName)] : m_dataRow[ColumnIndex(columnName)];
                return value == DBNull.Value ? null : value;
            }
            set
            {
                int index = ColumnIndex(columnName);
                if (PnPTable.IsSystemColumnName(columnName) && m_dataRow.RowState != DataRowState.Detached)
                    throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Column " + columnName + " is read-only.");
                m_dataRow[index] = value ?? DBNull.Value;
                if (m_dataRow.RowState != DataRowState.Detached && !m_editing)
                    m_dataRow[PnPTable.TimestampColumn] = DateTime.UtcNow.Ticks;
            }
        }

        public bool IsNull(string columnName)
        {
            return IsGone ? m_deletedValues[ColumnIndex(columnName)] == DBNull.Value : m_dataRow.IsNull(ColumnIndex(columnName));
        }

        // A deleted row still tells what it held when it was deleted.
        private object[] m_deletedValues;

        private bool IsGone
        {
            get { return m_deletedValues != null && (m_dataRow.RowState == DataRowState.Deleted || m_dataRow.RowState == DataRowState.Detached); }
        }

        private bool m_editing;

        public void BeginEdit()
        {
            m_dataRow.BeginEdit();
            m_editing = true;
        }

        public void EndEdit()
        {
            m_editing = false;
            if (m_dataRow.HasVersion(DataRowVersion.Proposed))
                m_dataRow[PnPTable.TimestampColumn] = DateTime.UtcNow.Ticks;
            m_dataRow.EndEdit();
        }

        public void CancelEdit()
        {
            m_editing = false;
            m_dataRow.CancelEdit();
        }

        /// <summary>
        /// Marks the row deleted; the relationships it takes part in are deleted with it.
        /// </summary>
        public void Delete()
        {
            if (m_dataRow.RowState == DataRowState.Deleted || m_dataRow.RowState == DataRowState.Detached)
                return;
            m_table.Database.OnRowDeleting(this);
            m_deletedValues = m_dataRow.ItemArray;
            m_dataRow.Delete();
            m_table.Database.FireOperationOccurred(PnPOperationCode.Delete, this);
        }

        internal DataRow DataRow
        {
            get { return m_dataRow; }
        }

        private int ColumnIndex(string columnName)
        {
            int index = m_dataRow.Table.Columns.IndexOf(columnName);
            if (index < 0)
                throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + columnName + " not found in " + m_table.Name);
            return index;
        }
    }
}
