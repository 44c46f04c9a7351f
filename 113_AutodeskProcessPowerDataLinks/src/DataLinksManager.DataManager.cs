using System.Collections.Specialized;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>What a data link operation did to a row.</summary>
  public enum DataLinkAction
  {
    Add,
    Delete,
    Modify,
    // 006's names for the same actions.
    Deleted = Delete,
    Updated = Modify
  }

  public class DataLinkEventArgs : EventArgs
  {
    public DataLinkEventArgs(DataLinkAction action, int rowId)
    {
      Action = action;
      RowId = rowId;
    }

    public DataLinkAction Action { get; private set; }

    public int RowId { get; private set; }
  }

  public delegate void DataLinkEventHandler(object sender, DataLinkEventArgs e);

  /// <summary>Row edits and queries of the Data Manager (053).</summary>
  public partial class DataLinksManager
  {
    /// <summary>Raised after a row's properties were set through the manager.</summary>
    public event DataLinkEventHandler DataLinkOperationOccurred;

    /// <summary>The drawings whose saves write the edits of their rows.</summary>
    private readonly HashSet<Database> m_savedWithDrawings = new HashSet<Database>();

    /// <summary>
    /// Sets the named properties of the row to the values (in order); an empty value clears it. A tag of a registry
    /// that commits tags at once (SetImmediateCommitTags, on by default) is written at once with its row; other edits
    /// are written when a drawing with an object linked to the row is saved (DrawingSaved).
    /// </summary>
    public void SetProperties(int rowId, StringCollection names, StringCollection values)
    {
      PnPRow row = m_database.GetRow(rowId);
      if (row == null)
      {
        throw new ArgumentException("No row " + rowId, "rowId");
      }
      for (int i = 0; i < names.Count; i++)
      {
        row[names[i]] = string.IsNullOrEmpty(values[i]) ? (object)DBNull.Value : values[i];
      }
      if (TagRegistryNames.Cast<string>().Any(r => (!m_immediateCommitTags.TryGetValue(r, out bool immediate) || immediate)
        && GetTagEnlistedColumns(r).Any(c => row.Table.IsKindOf(c.Key) && names.Contains(c.Value))))
      {
        m_database.AcceptChanges(new PnPRowIdArray(new[] { rowId }));
      }
      DataLinkOperationOccurred?.Invoke(this, new DataLinkEventArgs(DataLinkAction.Modify, rowId));
    }

    /// <summary>
    /// Hooks the saves of the open drawings and of those opened later, whatever edits their rows (the Data Manager's
    /// grid writes its cells into the rows itself).
    /// </summary>
    private void HookDrawingSaves()
    {
      DocumentCollection documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
      foreach (Document doc in documents)
      {
        HookSave(doc.Database);
      }
      documents.DocumentCreated += (sender, e) => HookSave(e.Document.Database);
    }

    private void HookSave(Database drawing)
    {
      if (drawing != null && m_savedWithDrawings.Add(drawing))
      {
        drawing.SaveComplete += DrawingSaved;
      }
    }

    /// <summary>
    /// A drawing was saved: when it is a project drawing, the pending edits of the rows linked to its objects are
    /// written. A drawing enlisted side-loaded is saved by its caller, who writes its rows, unless the caller asks for
    /// the save to complete here (DatabaseToForceSaveComplete).
    /// </summary>
    private void DrawingSaved(object sender, DatabaseIOEventArgs e)
    {
      Database drawing = (Database)sender;
      bool sideLoaded;
      if (!m_database.IsOpen || !m_database.HasChanges() || (m_sideLoaded.TryGetValue(drawing, out sideLoaded) && sideLoaded && drawing != DatabaseToForceSaveComplete))
      {
        return;
      }
      int drawingId = GetDrawingId(drawing);
      if (drawingId > 0)
      {
        m_database.AcceptChanges(SelectAcPpRowIds(drawingId));
      }
    }

    /// <summary>Drops every pending change of the cache database.</summary>
    public void RejectChanges()
    {
      m_database.RejectChanges();
    }

    /// <summary>Whether objects are linked to the row (the Data Manager always passes false: the row's own links).</summary>
    public bool HasLinks(int rowId, bool bFindAcPpObjectIds)
    {
      return HasLinks(rowId);
    }

    /// <summary>The objects linked to the row (the Data Manager always passes false: the row's own links).</summary>
    public PpObjectIdArray FindAcPpObjectIds(int rowId, bool bFindAcPpObjectIds)
    {
      return FindAcPpObjectIds(rowId);
    }

    /// <summary>
    /// The classes (tables) that hold rows linked to objects of the drawings (null: of any drawing), each with
    /// true; with bIncludeBaseClasses their base classes too.
    /// </summary>
    public Dictionary<string, bool> GetClassesWithContent(PnPRowIdArray drawingIds, bool bIncludeBaseClasses)
    {
      Dictionary<string, bool> classes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
      foreach (PnPRow link in LinkRows())
      {
        if (link.IsNull(RowIdColumn) || (drawingIds != null && !drawingIds.Contains(LinkDrawing(link))))
        {
          continue;
        }
        PnPRow row = m_database.GetRow(Convert.ToInt32(link[RowIdColumn]));
        for (PnPTable table = row == null ? null : row.Table; table != null; table = bIncludeBaseClasses ? table.BaseTable : null)
        {
          classes[table.Name] = true;
        }
      }
      return classes;
    }

    /// <summary>Makes sure the rows are at hand; the cache database keeps every row in memory, so looking each up is all it takes.</summary>
    public void EnsureRowsLoaded(PnPRowIdArray rowIds)
    {
      foreach (int rowId in rowIds)
      {
        m_database.GetRow(rowId);
      }
    }
  
    /// <summary>
    /// The rows of the specification joined (left outer) with the links of their objects and the drawings that hold
    /// them (PnPDataLinks.RowId = PnPID, PnPDrawings.PnPID = PnPDataLinks.DwgId), so each row carries its drawing's name.
    /// </summary>
    public static PnPQuerySpecification JoinWithDrawingInfo(PnPQuerySpecification rows)
    {
      PnPEqualJoinQuerySpecification links = new PnPEqualJoinQuerySpecification
      {
        LeftQuerySpecification = new PnPTableQuerySpecification(LinksTable),
        RightQuerySpecification = new PnPTableQuerySpecification(DrawingsTable),
        LeftJoinColumns = new StringCollection { DrawingIdColumn },
        RightJoinColumns = new StringCollection { PnPDatabase.PnPID },
        JoinOperation = JoinType.InnerJoin
      };
      return new PnPEqualJoinQuerySpecification
      {
        LeftQuerySpecification = rows,
        RightQuerySpecification = links,
        LeftJoinColumns = new StringCollection { PnPDatabase.PnPID },
        RightJoinColumns = new StringCollection { RowIdColumn },
        JoinOperation = JoinType.LeftOuterJoin
      };
    }

    /// <summary>Whether the host is undoing in the active drawing (its UNDO or U command is running).</summary>
    public bool IsUndoing
    {
      get
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        string command = doc == null ? null : doc.CommandInProgress;
        return string.Equals(command, "UNDO", StringComparison.OrdinalIgnoreCase) || string.Equals(command, "U", StringComparison.OrdinalIgnoreCase);
      }
    }

    /// <summary>The object of a picked subentity (a segment): subentities have no links of their own here, so it is the entity's.</summary>
    public PpObjectId MakeAcPpObjectId(Autodesk.AutoCAD.DatabaseServices.ObjectId id, int subentityIndex)
    {
      return MakeAcPpObjectId(id);
    }
  }
}
