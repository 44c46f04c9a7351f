using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The evaluated form of a query specification: the tables read (each under the name the
    /// specification gave it) and the result tuples, one row of each table per tuple.
    /// </summary>
    internal sealed partial class PnPQueryRelation
    {
        internal PnPQueryRelation()
        {
            TableNames = new List<string>();
            Tables = new List<PnPTable>();
            Tuples = new List<PnPRow[]>();
        }

        internal List<string> TableNames { get; private set; }

        internal List<PnPTable> Tables { get; private set; }

        internal List<PnPRow[]> Tuples { get; private set; }

        /// <summary>
        /// The position of the table that holds the column: "Table.Column" names the table, a plain
        /// name takes the first table (left first) that has the column; -1 when none has it.
        /// </summary>
        internal int FindColumn(string name, out string columnName)
        {
            columnName = name;
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                string tableName = name.Substring(0, dot);
                string column = name.Substring(dot + 1);
                for (int i = 0; i < Tables.Count; i++)
                {
                    if (PnPDatabase.CompareIdentifiers(TableNames[i], tableName) == 0 && Tables[i].AllColumns.Contains(column))
                    {
                        columnName = column;
                        return i;
                    }
                }
            }
            for (int i = 0; i < Tables.Count; i++)
            {
                if (Tables[i].AllColumns.Contains(name))
                    return i;
            }
            return -1;
        }

        internal object GetValue(PnPRow[] tuple, string name)
        {
            string columnName;
            int index = FindColumn(name, out columnName);
            if (index < 0)
                throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + name + " not found in the query results.");
            PnPRow row = tuple[index];
            return row == null ? null : row[columnName];
        }

        /// <summary>The relation's rows filtered (a DataTable.Select expression over the rows' own columns).</summary>
        internal static PnPQueryRelation FromTable(PnPTable table, string tableName, string filter)
        {
            PnPQueryRelation relation = new PnPQueryRelation();
            relation.TableNames.Add(tableName);
            relation.Tables.Add(table);
            foreach (PnPRow row in table.Select(filter))
                relation.Tuples.Add(new[] { row });
            return relation;
        }

        /// <summary>The relation's tuples whose values pass the filter (over every column of the relation).</summary>
        internal void ApplyFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
                return;
            DataTable table = PnPQueryResultTable.Build(this, null).Table;
            HashSet<int> keep = new HashSet<int>();
            foreach (DataRow row in table.Select(filter))
                keep.Add((int)row[PnPQueryResultTable.TupleColumn]);
            List<PnPRow[]> kept = new List<PnPRow[]>();
            for (int i = 0; i < Tuples.Count; i++)
            {
                if (keep.Contains(i))
                    kept.Add(Tuples[i]);
            }
            Tuples.Clear();
            Tuples.AddRange(kept);
        }
    }
}
