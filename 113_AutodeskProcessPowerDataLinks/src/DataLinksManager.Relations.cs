using System.Collections.Specialized;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>An object of a project drawing as a link names it: the drawing's row id and the object's handle.</summary>
  public class PpObjectId
  {
    /// <summary>A null id.</summary>
    public PpObjectId()
    {
    }

    public PpObjectId(int dwgId, long handle)
    {
      DwgId = dwgId;
      DwgHandle = handle;
    }

    /// <summary>An id with the index of a sub-object of the linked object.</summary>
    public PpObjectId(int dwgId, long handle, int subIndex) : this(dwgId, handle)
    {
      SubIndex = subIndex;
    }

    public static PpObjectId Null
    {
      get { return new PpObjectId(); }
    }

    public int SubIndex { get; private set; }

    /// <summary>The object's handle in its drawing, under the name serialized ids use.</summary>
    public long dbHandle
    {
      get { return DwgHandle; }
    }

    public int DwgId { get; private set; }

    public long DwgHandle { get; private set; }

    /// <summary>True when it names no drawing or no object.</summary>
    public bool IsNull
    {
      get { return DwgId <= 0 || DwgHandle == 0; }
    }
  }

  public class PpObjectIdArray : LinkedList<PpObjectId>
  {
  }

  /// <summary>Relationships between rows, the objects linked to rows, and the drawings they lie in.</summary>
  public partial class DataLinksManager
  {
    /// <summary>Resolves the conflicts of merging a drawing's data into this database.</summary>
    public PnPSyncConflictResolver ConflictResolver { get; set; } = new PnPSyncDefaultConflictResolver(PnPSyncDirection.ClientToServer, PnPSyncConflictResolution.ClientWins);

    /// <summary>The drawing rows' ids of a drawing database's objects' rows (of a table and the tables derived from it).</summary>
    public PnPRowIdArray SelectAcPpRowIds(Database db)
    {
      return SelectAcPpRowIds(GetDrawingId(db), null);
    }

    public PnPRowIdArray SelectAcPpRowIds(Database db, string tableName)
    {
      return SelectAcPpRowIds(GetDrawingId(db), tableName);
    }

    /// <summary>The rows related to a row through a relationship type, from one role to the other.</summary>
    public PnPRowIdArray GetRelatedRowIds(string relationshipName, string fromRole, int rowId, string toRole)
    {
      PnPRowIdArray result = new PnPRowIdArray();
      if (!m_database.RelationshipTypes.Contains(relationshipName))
      {
        return result;
      }
      foreach (int id in m_database.RelationshipTypes[relationshipName].FindRelatedRows(new KeyValuePair<string, int>(fromRole, rowId), toRole))
      {
        result.AddLast(id);
      }
      return result;
    }

    /// <summary>Deletes the relationships of that type between the two rows in those roles, and accepts the change.</summary>
    public void Unrelate(string relationshipName, string role1, int rowId1, string role2, int rowId2)
    {
      if (!m_database.RelationshipTypes.Contains(relationshipName))
      {
        return;
      }
      foreach (PnPRelationship relationship in m_database.RelationshipTypes[relationshipName].GetRelationships(new KeyValuePair<string, int>(role1, rowId1)))
      {
        if (relationship[role2] == rowId2)
        {
          relationship.Delete();
        }
      }
      m_database.AcceptChanges();
    }

    /// <summary>Whether an object of a drawing is linked to the row.</summary>
    public bool HasLinks(int rowId)
    {
      return LinkRows().Any(l => !l.IsNull(RowIdColumn) && Convert.ToInt32(l[RowIdColumn]) == rowId);
    }

    /// <summary>Whether the drawing object is linked to a row.</summary>
    public bool HasLinks(ObjectId id)
    {
      return FindAcPpRowId(id) > 0;
    }

    /// <summary>The objects linked to the rows.</summary>
    public PpObjectIdArray SelectAcPpObjectIds(PnPRowIdArray rowIds)
    {
      PpObjectIdArray result = new PpObjectIdArray();
      foreach (int rowId in rowIds)
      {
        foreach (PpObjectId id in FindAcPpObjectIds(rowId))
        {
          result.AddLast(id);
        }
      }
      return result;
    }

    /// <summary>The objects linked to the row.</summary>
    public PpObjectIdArray FindAcPpObjectIds(int rowId)
    {
      PpObjectIdArray result = new PpObjectIdArray();
      foreach (PnPRow link in LinkRows().Where(l => !l.IsNull(RowIdColumn) && Convert.ToInt32(l[RowIdColumn]) == rowId))
      {
        long handle;
        if (long.TryParse(Convert.ToString(link[HandleColumn]), System.Globalization.NumberStyles.HexNumber, null, out handle))
        {
          result.AddLast(new PpObjectId(LinkDrawing(link), handle));
        }
      }
      return result;
    }

    /// <summary>The open drawing database of a project drawing (matched by file name), or null when it is not open.</summary>
    public Database GetDrawing(int drawingId)
    {
      PnPRow row = m_database.GetRow(drawingId);
      if (row == null || row.IsNull(DrawingNameColumn))
      {
        return null;
      }
      string name = Convert.ToString(row[DrawingNameColumn]);
      foreach (Document doc in Application.DocumentManager)
      {
        if (!string.IsNullOrEmpty(doc.Database.Filename) && string.Equals(System.IO.Path.GetFileName(doc.Database.Filename), name, StringComparison.OrdinalIgnoreCase))
        {
          return doc.Database;
        }
      }
      return null;
    }

    public Database GetDrawing(PpObjectId id)
    {
      return GetDrawing(id.DwgId);
    }

    /// <summary>The class (table) of a row.</summary>
    public string GetObjectClassname(int rowId)
    {
      PnPRow row = m_database.GetRow(rowId);
      return row == null ? null : row.Table.Name;
    }

    /// <summary>The class (table) of the row linked to a drawing object; null when it has no link.</summary>
    public string GetObjectClassname(ObjectId id)
    {
      int rowId = FindAcPpRowId(id);
      return rowId <= 0 ? null : GetObjectClassname(rowId);
    }

    /// <summary>The values (as text) of the named properties of the row linked to a drawing object, in order.</summary>
    public StringCollection GetProperties(ObjectId id, StringCollection properties, bool bDisplay)
    {
      StringCollection values = new StringCollection();
      int rowId = FindAcPpRowId(id);
      PnPRow row = rowId <= 0 ? null : m_database.GetRow(rowId);
      if (row == null)
      {
        return values;
      }
      foreach (string property in properties)
      {
        values.Add(row.IsNull(property) ? string.Empty : Convert.ToString(row[property]));
      }
      return values;
    }

    /// <summary>The row linked to a drawing object, or -1.</summary>
    public int FindAcPpRowId(ObjectId id)
    {
      int drawingId = id.IsNull ? -1 : GetDrawingId(id.Database);
      string handle = id.IsNull ? null : id.Handle.Value.ToString("X");
      PnPRow link = LinkRows().FirstOrDefault(l => LinkDrawing(l) == drawingId
        && string.Equals(Convert.ToString(l[HandleColumn]), handle, StringComparison.OrdinalIgnoreCase));
      return link == null || link.IsNull(RowIdColumn) ? -1 : Convert.ToInt32(link[RowIdColumn]);
    }
  }
}
