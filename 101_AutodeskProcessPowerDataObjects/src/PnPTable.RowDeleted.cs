namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>A row of a table (or of a table derived from it) that changed: its id and its own table's name.</summary>
    public class PnPRowChangeEventArgs : EventArgs
    {
        public PnPRowChangeEventArgs(int rowId, string tableName)
        {
            RowId = rowId;
            TableName = tableName;
        }

        public int RowId { get; private set; }

        public string TableName { get; private set; }
    }

    public delegate void PnPRowChangeEventHandler(object sender, PnPRowChangeEventArgs e);

    public partial class PnPTable
    {
        private PnPRowChangeEventHandler m_rowDeleted;

        /// <summary>Raised after a row of this table or of a table derived from it is deleted.</summary>
        public event PnPRowChangeEventHandler RowDeleted
        {
            add
            {
                if (m_rowDeleted == null)
                    Database.OperationOccurred += OnDatabaseOperation;
                m_rowDeleted += value;
            }
            remove
            {
                m_rowDeleted -= value;
                if (m_rowDeleted == null)
                    Database.OperationOccurred -= OnDatabaseOperation;
            }
        }

        private void OnDatabaseOperation(object sender, PnPOperationOccurredEventArgs e)
        {
            PnPRow row = e.OperationData as PnPRow;
            if (e.OperationCode == PnPOperationCode.Delete && row != null && row.Table.IsKindOf(Name))
                m_rowDeleted?.Invoke(this, new PnPRowChangeEventArgs(row.RowId, row.Table.Name));
        }
    }
}
