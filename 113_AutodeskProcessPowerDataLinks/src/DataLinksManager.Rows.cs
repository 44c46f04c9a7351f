using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>Rows by id and by linked object (090's interop validation).</summary>
  public partial class DataLinksManager
  {
    /// <summary>The row linked to the object (drawing row id and handle), or -1.</summary>
    public int FindAcPpRowId(PpObjectId id)
    {
      if (id == null)
      {
        return -1;
      }
      string handle = id.DwgHandle.ToString("X");
      PnPRow link = LinkRows().FirstOrDefault(l => LinkDrawing(l) == id.DwgId
        && string.Equals(Convert.ToString(l[HandleColumn]), handle, StringComparison.OrdinalIgnoreCase));
      return link == null || link.IsNull(RowIdColumn) ? -1 : Convert.ToInt32(link[RowIdColumn]);
    }

    /// <summary>The values (as text) of the named properties of the row, in order; empty when there is no such row.</summary>
    public StringCollection GetProperties(int rowId, StringCollection properties, bool bDisplay)
    {
      StringCollection values = new StringCollection();
      PnPRow row = m_database.GetRow(rowId);
      if (row == null)
      {
        return values;
      }
      foreach (string property in properties)
      {
        values.Add(!row.Table.AllColumns.Contains(property) || row.IsNull(property) ? string.Empty : Convert.ToString(row[property]));
      }
      return values;
    }

    /// <summary>Whether the row's class has the property.</summary>
    public bool HasProperty(int rowId, string property)
    {
      PnPRow row = m_database.GetRow(rowId);
      return row != null && row.Table.AllColumns.Contains(property);
    }
  }
}
