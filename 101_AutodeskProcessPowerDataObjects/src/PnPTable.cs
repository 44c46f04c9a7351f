using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A class of rows. A table with a base table inherits the base's columns and attributes, and
    /// its rows are rows of the base too (Select on a base table includes its derived tables).
    /// Rows are kept in a System.Data DataTable holding every column, inherited or own, so that
    /// filters are read by DataTable.Select. A table gets its DataTable when added to a database.
    /// </summary>
    public partial class PnPTable
    {
        internal const string ClassNameColumn = "PnPClassName";
        internal const string GuidColumn = "PnPGuid";
        internal const string TimestampColumn = "PnPTimestamp";

        private string m_name;
        private PnPTable m_baseTable;
        private bool m_isAbstract;
        private PnPDatabase m_database;
        private DataTable m_dataTable;
        private PnPColumns m_columns;
        private PnPRows m_rows;
        private List<PnPTable> m_derivedTables = new List<PnPTable>();
        // attribute name -> (value, type)
        private Dictionary<string, KeyValuePair<string, string>> m_tableAttributes = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.OrdinalIgnoreCase);
        // column name -> attribute name -> value
        private Dictionary<string, Dictionary<string, string>> m_columnAttributes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private StringCollection m_runtimeExtensions = new StringCollection();

        /// <summary>
        /// A root table: it has no base table and starts with the system columns.
        /// </summary>
        public PnPTable(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            m_name = name;
            m_columns = new PnPColumns(this);
            m_rows = new PnPRows(this);
            m_columns.AddSnapshot(new PnPColumn(PnPDatabase.PnPID, typeof(int), 0) { Table = this });
            m_columns.AddSnapshot(new PnPColumn(ClassNameColumn, typeof(string), PnPDatabase.DefaultStringValueLength) { Table = this });
            m_columns.AddSnapshot(new PnPColumn(GuidColumn, typeof(Guid), 0) { Table = this });
            m_columns.AddSnapshot(new PnPColumn(TimestampColumn, typeof(long), 0) { Table = this });
        }

        public PnPTable(string name, PnPTable baseTable, bool isAbstract)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (baseTable == null)
                throw new ArgumentNullException("baseTable");
            m_name = name;
            m_baseTable = baseTable;
            m_isAbstract = isAbstract;
            m_columns = new PnPColumns(this);
            m_rows = new PnPRows(this);
        }

        /// <summary>The names of the XDb extension references attached to the table in this session.</summary>
        public StringCollection RuntimeExtensions
        {
            get { return m_runtimeExtensions; }
        }

        public void AddRuntimeExtension(string referenceName)
        {
            if (!m_runtimeExtensions.Contains(referenceName))
                m_runtimeExtensions.Add(referenceName);
        }

        public void RemoveRuntimeExtension(string referenceName)
        {
            m_runtimeExtensions.Remove(referenceName);
        }

        public string Name
        {
            get { return m_name; }
        }

        /// <summary>The name of the table's SQL table when it differs from Name; else null.</summary>
        public string PhysicalName { get; set; }

        /// <summary>Set by callers that made sure the table's SQL table is there.</summary>
        public bool PhysicalTableExists { get; set; }

        public PnPTable BaseTable
        {
            get { return m_baseTable; }
        }

        public string BaseTableName
        {
            get { return m_baseTable == null ? string.Empty : m_baseTable.Name; }
        }

        public bool IsAbstract
        {
            get { return m_isAbstract; }
        }

        public PnPDatabase Database
        {
            get { return m_database; }
        }

        /// <summary>
        /// The columns this table declares itself.
        /// </summary>
        public PnPColumns Columns
        {
            get { return m_columns; }
        }

        /// <summary>
        /// The inherited columns, base first, then this table's own.
        /// </summary>
        public PnPColumns AllColumns
        {
            get
            {
                PnPColumns all = m_baseTable == null ? new PnPColumns(null) : m_baseTable.AllColumns;
                foreach (PnPColumn column in m_columns)
                    all.AddSnapshot(column);
                return all;
            }
        }

        /// <summary>
        /// The rows whose class is this table (rows of derived tables are in theirs).
        /// </summary>
        public PnPRows Rows
        {
            get { return m_rows; }
        }

        /// <summary>
        /// The names of the tables derived directly from this one.
        /// </summary>
        public StringCollection DerivedTables
        {
            get
            {
                StringCollection names = new StringCollection();
                foreach (PnPTable table in m_derivedTables)
                    names.Add(table.Name);
                return names;
            }
        }

        public bool HasDerivedTables
        {
            get { return m_derivedTables.Count > 0; }
        }

        public bool IsKindOf(string tableName)
        {
            for (PnPTable table = this; table != null; table = table.m_baseTable)
            {
                if (PnPDatabase.CompareIdentifiers(table.m_name, tableName) == 0)
                    return true;
            }
            return false;
        }

        public PnPRow NewRow()
        {
            if (m_dataTable == null)
                throw new PnPException(PnPCompletionStatus.ErrorNoTable, "Table " + m_name + " is not in a database.");
            if (m_isAbstract)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Table " + m_name + " is abstract and holds no rows.");
            return new PnPTableRow(this, m_dataTable.NewRow());
        }

        /// <summary>Makes sure the table's rows are held in memory (a table here always holds them all).</summary>
        public void EnsureCached()
        {
        }

        public PnPRow[] Select()
        {
            return Select(null, null, true);
        }

        public PnPRow[] Select(string filter)
        {
            return Select(filter, null, true);
        }

        public PnPRow[] Select(string filter, PnPRowIdArray rowIds)
        {
            return Select(filter, rowIds, true);
        }

        /// <summary>
        /// Rows of this table (and of its derived tables when includeDerived) that match the filter,
        /// a DataTable.Select expression; an empty filter matches every row. With rowIds, only those
        /// rows are kept.
        /// </summary>
        public PnPRow[] Select(string filter, PnPRowIdArray rowIds, bool includeDerived)
        {
            List<PnPRow> rows = new List<PnPRow>();
            HashSet<int> keep = rowIds == null ? null : new HashSet<int>(rowIds);
            SelectInto(rows, string.IsNullOrEmpty(filter) ? null : filter, keep, includeDerived);
            return rows.ToArray();
        }

        private void SelectInto(List<PnPRow> rows, string filter, HashSet<int> keep, bool includeDerived)
        {
            if (m_dataTable == null)
                return;
            DataRow[] found;
            try
            {
                found = m_dataTable.Select(DataTableFilter(filter));
            }
            catch (Exception ex) when (ex is EvaluateException || ex is SyntaxErrorException)
            {
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, ex.Message, ex);
            }
            foreach (DataRow dataRow in found)
            {
                int rowId = (int)dataRow[PnPDatabase.PnPID];
                if (keep == null || keep.Contains(rowId))
                    rows.Add(m_database.GetRow(rowId));
            }
            if (includeDerived)
            {
                foreach (PnPTable derived in m_derivedTables)
                    derived.SelectInto(rows, filter, keep, true);
            }
        }

        /// <summary>
        /// The where form callers write, "quoted" column names and all, as DataTable.Select reads it: the names in
        /// brackets (a ] or \ in one escaped); 'string literals' kept as they are.
        /// </summary>
        internal static string DataTableFilter(string filter)
        {
            if (filter == null || filter.IndexOf('"') < 0)
                return filter;
            System.Text.StringBuilder text = new System.Text.StringBuilder(filter.Length);
            bool inLiteral = false, inName = false;
            foreach (char c in filter)
            {
                if (c == '"' && !inLiteral)
                {
                    inName = !inName;
                    text.Append(inName ? '[' : ']');
                    continue;
                }
                if (c == '\'' && !inName)
                    inLiteral = !inLiteral;
                else if (inName && (c == ']' || c == '\\'))
                    text.Append('\\');
                text.Append(c);
            }
            return text.ToString();
        }

        /// <summary>
        /// The distinct values of the given columns over the rows matching the filter, sorted by
        /// sort (a DataView sort expression) when given.
        /// </summary>
        internal DataTable SelectDistinct(StringCollection columns, string filter, string sort)
        {
            DataTable result = new DataTable(m_name);
            foreach (string name in columns)
            {
                PnPColumn column = AllColumns[name];
                if (column == null)
                    throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + name + " not found in " + m_name);
                result.Columns.Add(column.Name, column.ColumnType);
            }
            HashSet<string> seen = new HashSet<string>();
            foreach (PnPRow row in Select(filter))
            {
                object[] values = new object[columns.Count];
                for (int i = 0; i < values.Length; i++)
                    values[i] = row[columns[i]] ?? DBNull.Value;
                if (seen.Add(string.Join("\u0001", values.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))))
                    result.Rows.Add(values);
            }
            if (!string.IsNullOrEmpty(sort))
            {
                result.DefaultView.Sort = sort;
                result = result.DefaultView.ToTable();
            }
            return result;
        }

        public void SetTableAttribute(string name, string value, string type)
        {
            m_tableAttributes[name] = new KeyValuePair<string, string>(value, type);
        }

        /// <summary>
        /// The attribute's value on this table, else on the nearest base table that has it, else null.
        /// </summary>
        public string GetTableAttributeValue(string name)
        {
            for (PnPTable table = this; table != null; table = table.m_baseTable)
            {
                KeyValuePair<string, string> attribute;
                if (table.m_tableAttributes.TryGetValue(name, out attribute))
                    return attribute.Key;
            }
            return null;
        }

        public string GetTableAttributeValueLocal(string name)
        {
            KeyValuePair<string, string> attribute;
            return m_tableAttributes.TryGetValue(name, out attribute) ? attribute.Key : null;
        }

        public string GetTableAttributeType(string name)
        {
            for (PnPTable table = this; table != null; table = table.m_baseTable)
            {
                KeyValuePair<string, string> attribute;
                if (table.m_tableAttributes.TryGetValue(name, out attribute))
                    return attribute.Value;
            }
            return null;
        }

        /// <summary>
        /// The names of the table attributes, inherited ones included, each once.
        /// </summary>
        public PnPAttributeNames GetTableAttributeNames()
        {
            List<string> names = m_baseTable == null ? new List<string>() : m_baseTable.GetTableAttributeNames().Cast<string>().ToList();
            foreach (string name in m_tableAttributes.Keys)
            {
                if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    names.Add(name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Sets a column attribute on this table; an inherited column may carry its own values here.
        /// </summary>
        public void SetColumnAttribute(string columnName, string name, string value)
        {
            if (!AllColumns.Contains(columnName))
                throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + columnName + " not found in " + m_name);
            Dictionary<string, string> attributes;
            if (!m_columnAttributes.TryGetValue(columnName, out attributes))
            {
                attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                m_columnAttributes.Add(columnName, attributes);
            }
            attributes[name] = value;
        }

        /// <summary>
        /// The column attribute set on this table, else on the nearest base table, else null.
        /// </summary>
        public string GetColumnAttribute(string columnName, string name)
        {
            for (PnPTable table = this; table != null; table = table.m_baseTable)
            {
                Dictionary<string, string> attributes;
                string value;
                if (table.m_columnAttributes.TryGetValue(columnName, out attributes) && attributes.TryGetValue(name, out value))
                    return value;
            }
            return null;
        }

        public PnPAttributeNames GetColumnAttributeNames(string columnName)
        {
            List<string> names = m_baseTable == null ? new List<string>() : m_baseTable.GetColumnAttributeNames(columnName).Cast<string>().ToList();
            Dictionary<string, string> attributes;
            if (m_columnAttributes.TryGetValue(columnName, out attributes))
            {
                foreach (string name in attributes.Keys)
                {
                    if (!names.Contains(name, StringComparer.OrdinalIgnoreCase))
                        names.Add(name);
                }
            }
            return names.ToArray();
        }

        internal static bool IsSystemColumnName(string name)
        {
            return PnPDatabase.CompareIdentifiers(name, PnPDatabase.PnPID) == 0
                || PnPDatabase.CompareIdentifiers(name, ClassNameColumn) == 0
                || PnPDatabase.CompareIdentifiers(name, GuidColumn) == 0
                || PnPDatabase.CompareIdentifiers(name, TimestampColumn) == 0;
        }

        internal DataTable DataTable
        {
            get { return m_dataTable; }
        }

        internal IEnumerable<KeyValuePair<string, KeyValuePair<string, string>>> LocalTableAttributes
        {
            get { return m_tableAttributes; }
        }

        internal IEnumerable<KeyValuePair<string, Dictionary<string, string>>> LocalColumnAttributes
        {
            get { return m_columnAttributes; }
        }

        /// <summary>
        /// Joins the table to its database: it gets a DataTable with every column and is listed
        /// among its base table's derived tables.
        /// </summary>
        internal void Attach(PnPDatabase database)
        {
            if (m_baseTable != null && m_baseTable.m_database != database)
                throw new PnPException(PnPCompletionStatus.TableNotFound, "Base table " + m_baseTable.Name + " of " + m_name + " is not in this database.");
            m_database = database;
            m_dataTable = new DataTable(m_name);
            foreach (PnPColumn column in AllColumns)
                m_dataTable.Columns.Add(column.Name, column.ColumnType);
            m_dataTable.PrimaryKey = new[] { m_dataTable.Columns[PnPDatabase.PnPID] };
            if (m_baseTable != null)
                m_baseTable.m_derivedTables.Add(this);
        }

        internal void Detach()
        {
            if (m_baseTable != null)
                m_baseTable.m_derivedTables.Remove(this);
        }

        internal void OnColumnAdded(PnPColumn column)
        {
            if (m_dataTable != null)
                AddDataColumn(column);
        }

        private void AddDataColumn(PnPColumn column)
        {
            m_dataTable.Columns.Add(column.Name, column.ColumnType);
            foreach (PnPTable derived in m_derivedTables)
                derived.AddDataColumn(column);
        }
    }
}
