namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A column of a table: its name, value type and size (characters for strings; 0 or -1 when the
    /// type has no size). Its attributes are kept by the table (PnPTable.SetColumnAttribute).
    /// </summary>
    public partial class PnPColumn
    {
        private string m_name;
        private Type m_columnType;
        private int m_size;
        private PnPTable m_table;

        public PnPColumn(string name, Type columnType, int size)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            m_name = name;
            m_columnType = columnType ?? typeof(string);
            m_size = size;
        }

        public string Name
        {
            get { return m_name; }
        }

        public Type ColumnType
        {
            get { return m_columnType; }
        }

        public int Size
        {
            get { return m_size; }
        }

        /// <summary>
        /// The table that declares the column; null until it is added to one.
        /// </summary>
        public PnPTable Table
        {
            get { return m_table; }
            internal set { m_table = value; }
        }

        /// <summary>
        /// The columns every root table starts with (id, class name, GUID, timestamp).
        /// </summary>
        public bool IsSystem
        {
            get { return PnPTable.IsSystemColumnName(m_name); }
        }

        public bool IsReadOnly
        {
            get
            {
                return IsSystem || (m_table != null && string.Compare(m_table.GetColumnAttribute(m_name, "isReadOnly"), "true", StringComparison.OrdinalIgnoreCase) == 0);
            }
        }

        public PnPColumn Clone()
        {
            return new PnPColumn(m_name, m_columnType, m_size);
        }
    }
}
