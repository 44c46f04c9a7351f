using System;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  // Member 047 (AutoPLANT import) calls after merging line groups: removing an item (a row) from the project's data.
  public partial class DataLinksManager
  {
    /// <summary>Deletes the row and the links of drawing objects to it; a row no longer there is left as it is.</summary>
    public void RemoveItem(int rowId)
    {
      PnPRowIdArray changed = new PnPRowIdArray();
      foreach (PnPRow link in LinkRows().Where(l => !l.IsNull(RowIdColumn) && Convert.ToInt32(l[RowIdColumn]) == rowId).ToList())
      {
        changed.AddLast(link.RowId);
        link.Delete();
      }
      PnPRow row = m_database.GetRow(rowId);
      if (row != null)
      {
        changed.AddLast(rowId);
        row.Delete();
      }
      if (changed.Count > 0)
      {
        m_database.AcceptChanges(changed);
      }
    }
  }
}
