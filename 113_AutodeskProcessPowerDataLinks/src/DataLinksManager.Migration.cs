using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>Links, relationships and row values as the project migrations (015's Migrate20xx) use them.</summary>
  public partial class DataLinksManager
  {
    /// <summary>A manager over the cache database the link names (made when it does not exist yet); fileName is the part's cache file.</summary>
    public static DataLinksManager Create(string fileName, PnPDatabaseLink link)
    {
      PnPDatabase db = PnPDatabase.OpenOrCreate(link);
      return db == null ? null : new DataLinksManager(db);
    }

    /// <summary>Whether the row is linked to an object of the drawing.</summary>
    public bool HasLinksInDwg(int rowId, int drawingId)
    {
      return LinkRows().Any(l => LinkDrawing(l) == drawingId && !l.IsNull(RowIdColumn) && Convert.ToInt32(l[RowIdColumn]) == rowId);
    }

    /// <summary>Links the drawing object to the row.</summary>
    public void Link(PpObjectId ppId, int rowId)
    {
      PnPRow link = m_database.Tables[LinksTable].NewRow();
      link[DrawingIdColumn] = ppId.DwgId;
      link[HandleColumn] = ppId.DwgHandle.ToString("X");
      link[RowIdColumn] = rowId;
      m_database.Tables[LinksTable].Rows.Add(link);
      m_database.AcceptChanges();
      DataLinkOperationOccurred?.Invoke(this, new DataLinkEventArgs(DataLinkAction.Add, rowId));
    }

    /// <summary>Removes the object's links (the row stays); bNotify tells the listeners of the unlinked row.</summary>
    public void Unlink(PpObjectId ppId, bool bNotify)
    {
      string handle = ppId.DwgHandle.ToString("X");
      List<PnPRow> links = LinkRows().Where(l => LinkDrawing(l) == ppId.DwgId
        && string.Equals(Convert.ToString(l[HandleColumn]), handle, StringComparison.OrdinalIgnoreCase)).ToList();
      if (links.Count == 0)
        return;
      int rowId = links[0].IsNull(RowIdColumn) ? -1 : Convert.ToInt32(links[0][RowIdColumn]);
      foreach (PnPRow link in links)
        link.Delete();
      m_database.AcceptChanges();
      if (bNotify && rowId > 0)
        DataLinkOperationOccurred?.Invoke(this, new DataLinkEventArgs(DataLinkAction.Modify, rowId));
    }

    public void Unlink(ObjectId id, bool bNotify)
    {
      Unlink(MakeAcPpObjectId(id), bNotify);
    }

    /// <summary>Relates two rows through the relationship type, in those roles, and accepts the change.</summary>
    public void Relate(string relationshipName, string role1, int rowId1, string role2, int rowId2)
    {
      PnPRelationshipType type = m_database.RelationshipTypes[relationshipName];
      PnPRelationship relationship = new PnPRelationship(type);
      relationship[role1] = rowId1;
      relationship[role2] = rowId2;
      type.Relationships.Add(relationship);
      m_database.AcceptChanges();
    }

    /// <summary>Every property of the row (column name -> value as text).</summary>
    public IDictionary<string, string> GetAllProperties(int rowId, bool bDisplay)
    {
      Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      PnPRow row = m_database.GetRow(rowId);
      if (row == null)
        return values;
      foreach (PnPColumn column in row.Table.AllColumns)
        values[column.Name] = row.IsNull(column.Name) ? string.Empty : Convert.ToString(row[column.Name]);
      return values;
    }
  }
}
