using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    /// <summary>A line group of the piping part (row of P3dLineGroup) and its line number (Tag).</summary>
    public class LineGroup
    {
        public LineGroup(int rowId, string number)
        {
            RowId = rowId;
            Number = number;
        }

        public int RowId { get; }

        public string Number { get; }
    }

    public partial class DataLinksManager3d
    {
        /// <summary>The part's line groups, ordered by line number; with bNumberedOnly, those that have a line number.</summary>
        public List<LineGroup> GetLineGroups(bool bNumberedOnly)
        {
            PnPDatabase db = m_manager.GetPnPDatabase();
            if (!db.Tables.Contains(LineGroupTable))
                return new List<LineGroup>();
            PnPTable table = db.Tables[LineGroupTable];
            bool hasTag = table.AllColumns.Contains("Tag");
            return table.Select()
                .Select(row => new LineGroup(row.RowId, hasTag && !row.IsNull("Tag") ? System.Convert.ToString(row["Tag"]) : null))
                .Where(group => !bNumberedOnly || !string.IsNullOrEmpty(group.Number))
                .OrderBy(group => group.Number, System.StringComparer.Ordinal)
                .ToList();
        }
    }
}
