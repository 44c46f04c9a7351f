namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// What a table row (PnPRow) and a row of a data view (PnPRowView) share: values by column name,
    /// the row's id and its table.
    /// </summary>
    public abstract class PnPAbstractRow
    {
        public object this[string columnName]
        {
            get { return GetValue(columnName); }
            set { SetValue(columnName, value); }
        }

        public PnPTable Table
        {
            get { return GetTable(); }
        }

        public int RowId
        {
            get { return GetRowId(); }
        }

        public string ClassName
        {
            get { return GetTable().Name; }
        }

        public bool IsNull(string columnName)
        {
            return GetValue(columnName) == null;
        }

        protected abstract object GetValue(string columnName);

        protected abstract void SetValue(string columnName, object value);

        protected abstract PnPTable GetTable();

        protected abstract int GetRowId();
    }
}
