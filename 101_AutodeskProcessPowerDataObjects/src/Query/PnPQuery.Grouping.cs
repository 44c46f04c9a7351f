/*
 * Builds a query's result table. With no group columns and no derived properties it is the plain
 * result. Otherwise the select list is narrowed to the table columns the groups and aggregates
 * need, and the table is built. Group then adds the derived columns, buckets rows by the group
 * values, and writes each aggregate into the group's first row. The other rows are deleted, and
 * AcceptChanges removes them.
 */
using System.Collections.Specialized;
using System.Data;
using System.Globalization;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPQuery
    {
        /// <summary>
        /// The result table of the relation; with group columns or derived properties, one row per group (the
        /// group's first result, so its row view stands for the group's first row) holding the derived values.
        /// </summary>
        private PnPQueryResultTable BuildResult(PnPQueryRelation relation)
        {
            // Missing lists are treated as empty.
            List<PnPDerivedProperty> derived = QueryDefinition.DerivedProperties ?? new List<PnPDerivedProperty>();
            StringCollection groupBy = QueryDefinition.GroupBy ?? new StringCollection();
            StringCollection selectList = QueryDefinition.SelectList;
            if (derived.Count == 0 && groupBy.Count == 0)
                return PnPQueryResultTable.Build(relation, selectList);

            // The select list's derived names are no table columns: select the columns the groups and aggregates read.
            StringCollection baseList = null;
            if (selectList != null && selectList.Count > 0)
            {
                HashSet<string> derivedNames = new HashSet<string>(derived.Select(d => d.Name));
                baseList = new StringCollection();
                // Select {Tag, Total}, group by {Area}, with Total = Max(Size), gives {Tag, Area,
                // Size}; names already added are skipped below.
                IEnumerable<string> needed = selectList.Cast<string>().Where(name => !derivedNames.Contains(name))
                    .Concat(groupBy.Cast<string>())
                    .Concat(derived.Select(d => d.Function.ColumnName).Where(name => !string.IsNullOrEmpty(name)));
                foreach (string name in needed)
                {
                    if (!baseList.Contains(name))
                        baseList.Add(name);
                }
            }
            PnPQueryResultTable result = PnPQueryResultTable.Build(relation, baseList);
            Group(result.Table, groupBy, derived);
            return result;
        }

        private static void Group(DataTable table, StringCollection groupBy, List<PnPDerivedProperty> derived)
        {
            foreach (PnPDerivedProperty property in derived)
            {
                // If a column of that name already exists, the aggregate is written into it.
                if (table.Columns.Contains(property.Name))
                    continue;
                string source = property.Function.ColumnName;
                // A count is always int; Max and Min take the source column's type (Size double
                // gives double); anything else is object.
                Type type = property.Function.Type == AggregateType.TypeColumnCount ? typeof(int)
                    : !string.IsNullOrEmpty(source) && table.Columns.Contains(source) ? table.Columns[source].DataType : typeof(object);
                table.Columns.Add(property.Name, type);
            }

            // Group names that are not table columns are ignored.
            List<string> keys = groupBy.Cast<string>().Where(table.Columns.Contains).ToList();
            List<DataRow> rows = table.Rows.Cast<DataRow>().ToList();
            // With no usable group columns, each row is its own group, keyed by its position; a
            // count is then 1 for every row.
            IEnumerable<IGrouping<string, DataRow>> groups = keys.Count == 0
                ? rows.Select((row, i) => new { row, i }).GroupBy(x => x.i.ToString(CultureInfo.InvariantCulture), x => x.row)
                : rows.GroupBy(row => string.Join("\u0001", keys.Select(k => Convert.ToString(row[k], CultureInfo.InvariantCulture))));
            foreach (IGrouping<string, DataRow> group in groups)
            {
                List<DataRow> members = group.ToList();
                foreach (PnPDerivedProperty property in derived)
                {
                    string source = property.Function.ColumnName;
                    List<object> values = !string.IsNullOrEmpty(source) && table.Columns.Contains(source)
                        ? members.Select(r => r[source]).ToList() : new List<object>();
                    // The row list was copied first, so members[0] is the group's first row in
                    // table order; an aggregate with no value is stored as DBNull.Value.
                    members[0][property.Name] = property.Function.Compute(values, members.Count) ?? DBNull.Value;
                }
                // Delete only marks the rows; AcceptChanges below removes them from the table.
                foreach (DataRow other in members.Skip(1))
                    other.Delete();
            }
            table.AcceptChanges();
        }
    }
}
