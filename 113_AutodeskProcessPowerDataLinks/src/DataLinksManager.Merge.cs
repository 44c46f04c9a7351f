using System;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  // Members 006 (PnIDGUIUtil) calls when a tag is found taken: merging two rows, and the tag check against the server.
  public partial class DataLinksManager
  {
    /// <summary>
    /// Merges the second row into the first: the drawing objects linked to the second are linked to the first, its
    /// relationships move to the first, and the second row is deleted.
    /// </summary>
    public void MergeRows(int keepRowId, int mergedRowId)
    {
      foreach (PnPRow link in LinkRows().Where(l => !l.IsNull(RowIdColumn) && Convert.ToInt32(l[RowIdColumn]) == mergedRowId).ToList())
        link[RowIdColumn] = keepRowId;
      foreach (PnPRelationshipType type in m_database.RelationshipTypes)
        foreach (PnPRelationship relationship in type.SelectHasRowId(mergedRowId))
          foreach (PnPRoleType role in type.RoleTypes)
            if (relationship[role.Name] == mergedRowId)
              relationship[role.Name] = keepRowId;
      PnPRow merged = m_database.GetRow(mergedRowId);
      if (merged != null)
        merged.Delete();
      m_database.AcceptChanges();
    }

    /// <summary>
    /// Whether the tag is free on the project's server, as the part's project asks its document server. A local
    /// project has no server, so nothing there holds it (the local rows are checked by FindRowByTag).
    /// </summary>
    public bool IsServerTagUnique(string tag) => ServerTagCheck == null || ServerTagCheck(tag);

    /// <summary>Asks the project's document server whether a tag is free there (set by the part that owns this manager).</summary>
    public Func<string, bool> ServerTagCheck { get; set; }

    /// <summary>
    /// Makes a row of the class with the properties (those the class has) and links the drawing object to it; returns
    /// the new row's id. An object already linked is linked once: its row takes the properties and is returned. The
    /// row and its link are written; other pending edits stay pending.
    /// </summary>
    public int CreateLinkSetProperties(Autodesk.AutoCAD.DatabaseServices.ObjectId id, string className, System.Collections.Specialized.StringCollection names, System.Collections.Specialized.StringCollection values)
    {
      PnPRow linked = m_database.GetRow(FindAcPpRowId(id));
      PnPRow row = linked ?? m_database.Tables[className].NewRow();
      PnPRowIdArray written = new PnPRowIdArray();
      for (int i = 0; i < names.Count; i++)
        if (row.Table.AllColumns.Contains(names[i]))
          row[names[i]] = string.IsNullOrEmpty(values[i]) ? (object)DBNull.Value : values[i];
      if (linked == null)
      {
        row.Table.Rows.Add(row);
        PnPRow link = m_database.Tables[LinksTable].NewRow();
        link[DrawingIdColumn] = GetDrawingId(id.Database);
        link[HandleColumn] = id.Handle.ToString();
        link[RowIdColumn] = row.RowId;
        m_database.Tables[LinksTable].Rows.Add(link);
        written.AddLast(link.RowId);
      }
      written.AddLast(row.RowId);
      m_database.AcceptChanges(written);
      DataLinkOperationOccurred?.Invoke(this, new DataLinkEventArgs(linked != null ? DataLinkAction.Modify : DataLinkAction.Add, row.RowId));
      return row.RowId;
    }

    /// <summary>Writes properties of the row linked to the drawing object.</summary>
    public void SetProperties(Autodesk.AutoCAD.DatabaseServices.ObjectId id, System.Collections.Specialized.StringCollection names, System.Collections.Specialized.StringCollection values)
    {
      SetProperties(FindAcPpRowId(id), names, values);
    }
  }
}
