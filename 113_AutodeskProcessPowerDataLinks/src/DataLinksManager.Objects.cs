using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>Drawing objects as links name them (036's line and class helpers).</summary>
  public partial class DataLinksManager
  {
    /// <summary>The link name of a drawing object: its drawing's row id and its handle.</summary>
    public PpObjectId MakeAcPpObjectId(ObjectId id)
    {
      return id.IsNull ? new PpObjectId(-1, 0) : new PpObjectId(GetDrawingId(id.Database), id.Handle.Value);
    }

    /// <summary>The object a link names in its open drawing; ObjectId.Null when the drawing is not open or has no such object.</summary>
    public ObjectId MakeAcDbObjectId(PpObjectId ppId)
    {
      Database db = ppId == null || ppId.IsNull ? null : GetDrawing(ppId);
      ObjectId id;
      if (db == null || !db.TryGetObjectId(new Handle(ppId.DwgHandle), out id))
      {
        return ObjectId.Null;
      }
      return id;
    }

    /// <summary>The objects linked to the rows related to the object's row through a relationship type.</summary>
    public PpObjectIdArray GetRelatedAcPpObjectIds(string relationshipName, string fromRole, PpObjectId ppId, string toRole)
    {
      int rowId = FindAcPpRowId(ppId);
      return rowId <= 0 ? new PpObjectIdArray() : SelectAcPpObjectIds(GetRelatedRowIds(relationshipName, fromRole, rowId, toRole));
    }

    /// <summary>The class (table) of the row linked to the object; null when it has no link.</summary>
    public string GetObjectClassname(PpObjectId ppId)
    {
      int rowId = FindAcPpRowId(ppId);
      return rowId <= 0 ? null : GetObjectClassname(rowId);
    }

    /// <summary>Whether the table is one the data links keep for themselves (drawings, links).</summary>
    public bool IsSystemTable(string tableName)
    {
      return string.Equals(tableName, DrawingsTable, StringComparison.OrdinalIgnoreCase)
        || string.Equals(tableName, LinksTable, StringComparison.OrdinalIgnoreCase);
    }
  }
}
