using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    /// <summary>A line group of the piping part (row of P3dLineGroup), its line number (Tag) and whether it is locked.</summary>
    public class PipeLineGroupData
    {
        public PipeLineGroupData(int rowId, string number, bool locked)
        {
            RowId = rowId;
            Number = number;
            Locked = locked;
        }

        public int RowId { get; }

        public string Number { get; }

        public bool Locked { get; }
    }

    /// <summary>The line groups GetLineGroups gives; callers take them as a list or as an array.</summary>
    public class PipeLineGroups : List<PipeLineGroupData>
    {
        public PipeLineGroups(IEnumerable<PipeLineGroupData> groups) : base(groups) { }

        public static implicit operator PipeLineGroupData[](PipeLineGroups groups) => groups.ToArray();
    }

    public partial class DataLinksManager3d
    {
        /// <summary>The part's line groups, ordered by line number; with bNumberedOnly, those that have a line number.</summary>
        public PipeLineGroups GetLineGroups(bool bNumberedOnly)
        {
            PnPDatabase db = m_manager.GetPnPDatabase();
            if (!db.Tables.Contains(LineGroupTable))
                return new PipeLineGroups(new PipeLineGroupData[0]);
            PnPTable table = db.Tables[LineGroupTable];
            bool hasTag = table.AllColumns.Contains("Tag");
            return new PipeLineGroups(table.Select()
                .Select(row => new PipeLineGroupData(row.RowId, hasTag && !row.IsNull("Tag") ? System.Convert.ToString(row["Tag"]) : null, IsLineGroupLocked(row.RowId)))
                .Where(group => !bNumberedOnly || !string.IsNullOrEmpty(group.Number))
                .OrderBy(group => group.Number, System.StringComparer.Ordinal));
        }

        /// <summary>Whether the line group with this line number is locked; false when there is none.</summary>
        public bool IsLineGroupLocked(string lineNumber)
        {
            PipeLineGroupData group = GetLineGroups(true).Find(g => g.Number == lineNumber);
            return group != null && group.Locked;
        }
    }
}
