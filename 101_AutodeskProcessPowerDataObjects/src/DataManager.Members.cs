using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPRows
    {
        /// <summary>Deletes every row of the table (pending until the database accepts or rejects its changes).</summary>
        public void Clear()
        {
            foreach (PnPRow row in this.ToList())
                row.Delete();
        }
    }

    public partial class PnPRowView
    {
        /// <summary>The value of the view's result column at the index (the order DescribeResults gives); an empty one as DBNull, as the result table holds it.</summary>
        public object this[int index]
        {
            get
            {
                string name = m_rowView.DataView.Table.Columns.Cast<System.Data.DataColumn>()
                    .Where(c => c.ColumnName != PnPQueryResultTable.TupleColumn).ElementAt(index).ColumnName;
                return this[name] ?? DBNull.Value;
            }
        }

        /// <summary>Drops the edits begun on the rows of the view row.</summary>
        public void CancelEdit()
        {
            foreach (PnPRow row in m_tuple.Where(r => r != null))
                row.CancelEdit();
        }
    }

    public partial class PnPRelationshipType
    {
        /// <summary>Whether any relationship of the type exists.</summary>
        public bool HasRelationships
        {
            get { return m_relationships.Any(); }
        }
    }

    public partial class PnPColumn
    {
        /// <summary>The XDb extension reference, attached to the column's table in this session, that maps the column; null when none does.</summary>
        public string ExtensionName
        {
            get
            {
                PnPXDbReferenceManager manager = Table == null || Table.Database == null ? null : Table.Database.XDbReferenceManager;
                if (manager == null)
                    return null;
                return Table.RuntimeExtensions.Cast<string>().FirstOrDefault(name => manager.References.Contains(name)
                    && manager.References[name].ColumnMap.Any(entry => string.Equals(entry.LocalColumn, Name, StringComparison.OrdinalIgnoreCase)));
            }
        }

        /// <summary>Whether the column comes from an XDb extension reference (see ExtensionName).</summary>
        public bool IsExtensionColumn
        {
            get { return ExtensionName != null; }
        }

        /// <summary>Compares two values of the column (nulls first; numbers and dates by value, other values as text, ordinal ignoring case).</summary>
        public int Compare(object left, object right)
        {
            bool leftNull = left == null || left is DBNull;
            bool rightNull = right == null || right is DBNull;
            if (leftNull || rightNull)
                return leftNull == rightNull ? 0 : (leftNull ? -1 : 1);
            if (left is IComparable comparable && left.GetType() == right.GetType() && !(left is string))
                return comparable.CompareTo(right);
            return string.Compare(Convert.ToString(left), Convert.ToString(right), StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class PnPQuery
    {
        /// <summary>The query's result columns, each with the table it comes from (the query is run to find them).</summary>
        public List<KeyValuePair<PnPTable, PnPColumn>> DescribeResults()
        {
            PnPQueryRelation relation;
            using (DataView view = Run(out relation))
                return DescribeResults(relation).ToList();
        }
    }

    public partial class PnPQueryDefinition
    {
        /// <summary>The query's primary table: the leftmost table specification of its joins; null when it has none.</summary>
        public PnPTableQuerySpecification PrimaryTableName
        {
            get
            {
                PnPQuerySpecification spec = QuerySpecification;
                while (true)
                {
                    if (spec is PnPEqualJoinQuerySpecification join)
                        spec = join.LeftQuerySpecification;
                    else if (spec is PnPRelationshipQuerySpecification relationship)
                        spec = relationship.FirstQuerySpecification;
                    else
                        return spec as PnPTableQuerySpecification;
                }
            }
        }
    }

    public partial class PnPTableQuerySpecification
    {
        /// <summary>The table's name (as TableName).</summary>
        public string Name
        {
            get { return TableName; }
        }
    }

    public partial class PnPDatabase
    {
        private readonly Dictionary<string, PnPDatabase> m_attachedDatabases = new Dictionary<string, PnPDatabase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Attaches another database under a name (a part's name), replacing one attached under it before.</summary>
        public void AttachDatabase(string name, PnPDatabase database)
        {
            m_attachedDatabases[name] = database;
        }

        /// <summary>The databases attached to this one, by name.</summary>
        public IDictionary<string, PnPDatabase> AttachedDatabases
        {
            get { return m_attachedDatabases; }
        }
    }

    public partial class PnPXDbReference
    {
        // the outside table's rows that Fill read last
        private DataTable m_readRows;

        /// <summary>
        /// Reads the referenced table through its data source and copies each mapped column into the rows of the
        /// referencing table whose foreign key matches a row's primary key (values compared as text, ignoring case);
        /// the rows changed are saved.
        /// </summary>
        public void Fill()
        {
            PnPDatabase database = Manager.Database;
            m_readRows = Manager.Datasources[Referenced.DatasourceName].ReadTable(Referenced.TableName);
            PnPRowIdArray changed = new PnPRowIdArray();
            foreach (PnPRow row in database.Tables[Referencing.TableName].Select())
            {
                DataRow outside = m_readRows.Rows.Cast<DataRow>().FirstOrDefault(candidate =>
                    Enumerable.Range(0, Referencing.ForeignKey.Count).All(i => !row.IsNull(Referencing.ForeignKey[i])
                        && string.Equals(Text(row[Referencing.ForeignKey[i]]), Text(candidate[Referenced.PrimaryKey[i]]), StringComparison.OrdinalIgnoreCase)));
                if (outside == null)
                    continue;
                foreach (PnPXDbColumnMapEntry entry in ColumnMap)
                {
                    object value = outside[entry.ExternalColumn];
                    if (Text(row[entry.LocalColumn]) != Text(value))
                    {
                        row[entry.LocalColumn] = value == DBNull.Value ? null : value;
                        if (!changed.Contains(row.RowId))
                            changed.Add(row.RowId);
                    }
                }
            }
            if (changed.Count > 0)
                database.AcceptChanges(changed);
        }

        private static string Text(object value)
        {
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Drops the rows read from the outside data source (see Fill).</summary>
        public void ResetCache()
        {
            m_readRows = null;
        }
    }
}
