using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A relation laid out as a DataTable: one column per result column (a table's column under its
    /// own name, or "Table.Column" when an earlier table already gave that name; with a select list,
    /// the listed names), plus a hidden column holding the tuple's position.
    /// </summary>
    internal sealed class PnPQueryResultTable
    {
        internal const string TupleColumn = "\u0001Tuple";

        private PnPQueryResultTable()
        {
            Columns = new List<KeyValuePair<int, PnPColumn>>();
        }

        internal DataTable Table { get; private set; }

        /// <summary>Per result column: the position of the table it comes from and the column (named as in the result).</summary>
        internal List<KeyValuePair<int, PnPColumn>> Columns { get; private set; }

        internal static PnPQueryResultTable Build(PnPQueryRelation relation, StringCollection selectList)
        {
            PnPQueryResultTable result = new PnPQueryResultTable();
            result.Table = new DataTable(relation.TableNames.Count > 0 ? relation.TableNames[0] : "Query");
            List<string> sourceNames = new List<string>();
            if (selectList != null && selectList.Count > 0)
            {
                foreach (string name in selectList)
                {
                    // A name listed twice (a part and a port property of the same name) is one column.
                    if (result.Table.Columns.Contains(name))
                        continue;
                    string columnName;
                    int index = relation.FindColumn(name, out columnName);
                    if (index < 0 && relation.JoinRelated(name))
                        index = relation.FindColumn(name, out columnName);
                    if (index < 0)
                        throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + name + " not found in the query results.");
                    result.Add(relation, index, relation.Tables[index].AllColumns[columnName], name);
                    sourceNames.Add(columnName);
                }
            }
            else
            {
                for (int i = 0; i < relation.Tables.Count; i++)
                {
                    foreach (PnPColumn column in relation.Tables[i].AllColumns)
                    {
                        string name = result.Table.Columns.Contains(column.Name) ? relation.TableNames[i] + "." + column.Name : column.Name;
                        if (result.Table.Columns.Contains(name))
                            continue;
                        result.Add(relation, i, column, name);
                        sourceNames.Add(column.Name);
                    }
                }
            }
            result.Table.Columns.Add(TupleColumn, typeof(int));

            for (int t = 0; t < relation.Tuples.Count; t++)
            {
                object[] values = new object[result.Columns.Count + 1];
                for (int c = 0; c < result.Columns.Count; c++)
                {
                    PnPRow row = relation.Tuples[t][result.Columns[c].Key];
                    values[c] = row == null || !row.Table.AllColumns.Contains(sourceNames[c]) ? null : row[sourceNames[c]];
                    if (values[c] == null)
                        values[c] = DBNull.Value;
                }
                values[result.Columns.Count] = t;
                result.Table.Rows.Add(values);
            }
            result.Table.AcceptChanges();
            return result;
        }

        private void Add(PnPQueryRelation relation, int tableIndex, PnPColumn source, string name)
        {
            PnPColumn column = source;
            if (name != source.Name)
            {
                column = new PnPColumn(name, source.ColumnType, source.Size);
                column.Table = source.Table;
            }
            Columns.Add(new KeyValuePair<int, PnPColumn>(tableIndex, column));
            Table.Columns.Add(name, source.ColumnType);
        }
    }
}
