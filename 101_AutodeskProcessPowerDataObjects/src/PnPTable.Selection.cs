using System.Collections.Specialized;
using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTable
    {
        /// <summary>The ids of the rows (of this table and the tables derived from it) that pass the filter, among rowIds when given.</summary>
        public PnPRowIdArray SelectIds(string filter, PnPRowIdArray rowIds)
        {
            PnPRowIdArray ids = new PnPRowIdArray();
            foreach (PnPRow row in Select(filter, rowIds, true))
                ids.AddLast(row.RowId);
            return ids;
        }

        /// <summary>Select with the last two flags of the engine's own select (cached rows only, for update) not needed in memory.</summary>
        public PnPRow[] Select(string filter, PnPRowIdArray rowIds, bool includeDerived, bool cachedOnly, bool forUpdate)
        {
            return Select(filter, rowIds, includeDerived);
        }

        /// <summary>The distinct values of the columns among the rows of rowIds (all rows when null).</summary>
        public DataTable SelectDistinct(StringCollection columns, string filter, PnPRowIdArray rowIds)
        {
            DataTable result = SelectDistinct(columns, filter, (string)null);
            if (rowIds == null)
                return result;
            DataTable kept = result.Clone();
            HashSet<string> seen = new HashSet<string>();
            foreach (PnPRow row in Select(filter, rowIds, true))
            {
                object[] values = columns.Cast<string>().Select(c => row[c] ?? DBNull.Value).ToArray();
                if (seen.Add(string.Join("\u0001", values.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))))
                    kept.Rows.Add(values);
            }
            return kept;
        }
    }

    public partial class PnPDatabase
    {
        /// <summary>Deletes the rows and accepts the deletion.</summary>
        public void DeleteRows(PnPRowIdArray rowIds)
        {
            PnPRowIdArray deleted = new PnPRowIdArray();
            foreach (int rowId in rowIds)
            {
                PnPRow row = GetRow(rowId);
                if (row == null)
                    continue;
                row.Delete();
                deleted.AddLast(rowId);
            }
            if (deleted.Count > 0)
                AcceptChanges(deleted);
        }
    }
}
