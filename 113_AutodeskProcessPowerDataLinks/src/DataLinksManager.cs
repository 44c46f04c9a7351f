using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>
  /// Keeps the links between the objects of the project's drawings and the rows of the project
  /// database. Drawings are the rows of PnPDrawings (matched to a drawing database by file name);
  /// a link is a row of PnPDataLinks naming the drawing (DwgId), the data row (RowId) and the
  /// object's handle in the drawing (DwgHandle). Tag registries are named by the table attribute
  /// TAGREGISTRY; the tag column of such a table by its attribute TAGCOLUMN.
  /// </summary>
  public partial class DataLinksManager
  {
    public const string DrawingsTable = "PnPDrawings";
    public const string LinksTable = "PnPDataLinks";
    public const string DrawingNameColumn = "Dwg Name";
    public const string DrawingGuidColumn = "PnPDrawingGuid";
    public const string DrawingIdColumn = "DwgId";
    public const string RowIdColumn = "RowId";
    public const string HandleColumn = "DwgHandle";
    public const string TagRegistryAttribute = "TAGREGISTRY";
    public const string TagColumnAttribute = "TAGCOLUMN";

    private readonly PnPDatabase m_database;
    private int m_suspendOperationEvents;

    public DataLinksManager(PnPDatabase database)
    {
      m_database = database;
      HookDrawingSaves();
    }

    public event AuditionEventHandler AuditionEventOccurred;

    public PnPDatabase GetPnPDatabase()
    {
      return m_database;
    }

    /// <summary>True while operation events are suspended (calls nest).</summary>
    public bool OperationOccuredEventHandlingSuspended
    {
      get { return m_suspendOperationEvents > 0; }
    }

    public void SuspendOperationOccuredEventHandling()
    {
      m_suspendOperationEvents++;
    }

    public void ResumeOperationOccuredEventHandling()
    {
      if (m_suspendOperationEvents > 0)
      {
        m_suspendOperationEvents--;
      }
    }

    #region Drawings
    /// <summary>The row id of the drawing whose file the database was read from, or -1.</summary>
    public int GetDrawingId(Database db)
    {
      if (EnlistedDrawingId(db) > 0)
      {
        return EnlistedDrawingId(db);
      }
      if (db == null || string.IsNullOrEmpty(db.Filename))
      {
        return -1;
      }
      string name = System.IO.Path.GetFileName(db.Filename);
      PnPRow row = DrawingRows().FirstOrDefault(r => !r.IsNull(DrawingNameColumn)
        && string.Equals(Convert.ToString(r[DrawingNameColumn]), name, StringComparison.OrdinalIgnoreCase));
      return row == null ? -1 : row.RowId;
    }

    /// <summary>The row id of the drawing with that guid, or -1.</summary>
    public int GetDrawingId(string drawingGuid)
    {
      PnPRow row = DrawingRows().FirstOrDefault(r => !r.IsNull(DrawingGuidColumn)
        && string.Equals(Convert.ToString(r[DrawingGuidColumn]), drawingGuid, StringComparison.OrdinalIgnoreCase));
      return row == null ? -1 : row.RowId;
    }

    public string GetDrawingGuid(int drawingId)
    {
      PnPRow row = m_database.GetRow(drawingId);
      return row == null || row.IsNull(DrawingGuidColumn) ? string.Empty : Convert.ToString(row[DrawingGuidColumn]);
    }

    /// <summary>Adds the drawing the database was read from to the drawings table (once).</summary>
    public void EnlistDrawing(Database db)
    {
      if (db == null || string.IsNullOrEmpty(db.Filename))
      {
        throw new ArgumentException("The drawing has no file.", "db");
      }
      if (GetDrawingId(db) > 0)
      {
        return;
      }
      PnPRow row = m_database.Tables[DrawingsTable].NewRow();
      row[DrawingNameColumn] = System.IO.Path.GetFileName(db.Filename);
      row[DrawingGuidColumn] = Guid.NewGuid().ToString();
      // its entry type (PnPType), which the data managers' drawing queries select drawings by
      if (row.Table.AllColumns.Contains("PnPType"))
      {
        row["PnPType"] = "DWG";
      }
      // its full path, where the report creator finds the drawing
      if (row.Table.AllColumns.Contains("Path"))
      {
        row["Path"] = System.IO.Path.GetFullPath(db.Filename);
      }
      m_database.Tables[DrawingsTable].Rows.Add(row);
      m_database.AcceptChanges(new PnPRowIdArray(new[] { row.RowId }));
    }

    /// <summary>Lets go of a drawing database enlisted (the drawing and its data stay in the project).</summary>
    public void UnenlistDrawing(Database db)
    {
      int drawingId = GetDrawingId(db);
      if (drawingId <= 0)
      {
        throw new ArgumentException("The drawing is not in the project.", "db");
      }
      ForgetEnlisted(db);
    }

    /// <summary>Deletes the drawing row and every link of that drawing.</summary>
    public void RemoveDrawing(int drawingId)
    {
      PnPRowIdArray changed = new PnPRowIdArray();
      foreach (PnPRow link in LinkRows().Where(l => LinkDrawing(l) == drawingId).ToList())
      {
        changed.AddLast(link.RowId);
        link.Delete();
      }
      PnPRow row = m_database.GetRow(drawingId);
      if (row != null)
      {
        changed.AddLast(drawingId);
        row.Delete();
      }
      if (changed.Count > 0)
      {
        m_database.AcceptChanges(changed);
      }
    }
    #endregion

    #region Links
    /// <summary>The data rows linked to objects of the drawing.</summary>
    public PnPRowIdArray SelectAcPpRowIds(int drawingId)
    {
      return SelectAcPpRowIds(drawingId, null);
    }

    /// <summary>The data rows of the table (or a table derived from it) linked to objects of the drawing.</summary>
    public PnPRowIdArray SelectAcPpRowIds(int drawingId, string tableName)
    {
      PnPRowIdArray result = new PnPRowIdArray();
      foreach (PnPRow link in LinkRows().Where(l => LinkDrawing(l) == drawingId))
      {
        int rowId = Convert.ToInt32(link[RowIdColumn]);
        PnPRow row = m_database.GetRow(rowId);
        if (row != null && (tableName == null || row.Table.IsKindOf(tableName)) && !result.Contains(rowId))
        {
          result.AddLast(rowId);
        }
      }
      return result;
    }

    /// <summary>
    /// Drops the links of the drawing whose object is no longer in the drawing database. Returns
    /// how many links were dropped; each is reported as an audition event.
    /// </summary>
    public int AuditDrawing(Database db)
    {
      int drawingId = GetDrawingId(db);
      if (drawingId <= 0)
      {
        return 0;
      }
      PnPRowIdArray dropped = new PnPRowIdArray();
      foreach (PnPRow link in LinkRows().Where(l => LinkDrawing(l) == drawingId).ToList())
      {
        ObjectId id;
        string handle = link.IsNull(HandleColumn) ? string.Empty : Convert.ToString(link[HandleColumn]);
        long value;
        bool found = long.TryParse(handle, System.Globalization.NumberStyles.HexNumber, null, out value)
          && db.TryGetObjectId(new Handle(value), out id) && !id.IsErased;
        if (!found)
        {
          dropped.AddLast(link.RowId);
          int rowId = Convert.ToInt32(link[RowIdColumn]);
          link.Delete();
          FireAudition(LinksTable, rowId, "Link to missing object " + handle + " removed.");
        }
      }
      if (dropped.Count > 0)
      {
        m_database.AcceptChanges(dropped);
      }
      return dropped.Count;
    }

    /// <summary>Drops the links whose drawing or data row no longer exists.</summary>
    public void AuditLinks()
    {
      PnPRowIdArray dropped = new PnPRowIdArray();
      foreach (PnPRow link in LinkRows().ToList())
      {
        int rowId = link.IsNull(RowIdColumn) ? -1 : Convert.ToInt32(link[RowIdColumn]);
        if (m_database.GetRow(LinkDrawing(link)) == null || m_database.GetRow(rowId) == null)
        {
          dropped.AddLast(link.RowId);
          link.Delete();
          FireAudition(LinksTable, rowId, "Dangling link removed.");
        }
      }
      if (dropped.Count > 0)
      {
        m_database.AcceptChanges(dropped);
      }
    }
    #endregion

    #region Tags
    /// <summary>The names of the tag registries the tables enlist in.</summary>
    public StringCollection TagRegistryNames
    {
      get
      {
        StringCollection names = new StringCollection();
        foreach (PnPTable table in m_database.Tables)
        {
          string registry = table.GetTableAttributeValueLocal(TagRegistryAttribute);
          if (!string.IsNullOrEmpty(registry) && !names.Contains(registry))
          {
            names.Add(registry);
          }
        }
        return names;
      }
    }

    /// <summary>The tables of the registry with their tag column (table name, column name).</summary>
    public List<KeyValuePair<string, string>> GetTagEnlistedColumns(string registryName)
    {
      List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
      foreach (PnPTable table in m_database.Tables)
      {
        if (string.Equals(table.GetTableAttributeValueLocal(TagRegistryAttribute), registryName, StringComparison.OrdinalIgnoreCase))
        {
          string column = table.GetTableAttributeValueLocal(TagColumnAttribute);
          columns.Add(new KeyValuePair<string, string>(table.Name, string.IsNullOrEmpty(column) ? "Tag" : column));
        }
      }
      return columns;
    }

    /// <summary>The first row of the registry's tables whose tag is the given one, or -1.</summary>
    public int FindRowByTag(string registryName, string tag)
    {
      foreach (KeyValuePair<string, string> pair in GetTagEnlistedColumns(registryName))
      {
        PnPTable table = m_database.Tables[pair.Key];
        PnPRow row = table.Select().FirstOrDefault(r => !r.IsNull(pair.Value)
          && string.Equals(Convert.ToString(r[pair.Value]), tag, StringComparison.Ordinal));
        if (row != null)
        {
          return row.RowId;
        }
      }
      return -1;
    }

    /// <summary>
    /// The tag the row would carry in the registry: its value as it stands (a tag is not
    /// recomputed here), so renamed stays false.
    /// </summary>
    public string GetCandidateTag(string registryName, string tableName, string columnName, int rowId, string tagValue, ref bool renamed)
    {
      renamed = false;
      return tagValue;
    }

    /// <summary>Reports every tag the registry holds more than once.</summary>
    public void AuditTagRegistry(string registryName)
    {
      Dictionary<string, int> seen = new Dictionary<string, int>(StringComparer.Ordinal);
      foreach (KeyValuePair<string, string> pair in GetTagEnlistedColumns(registryName))
      {
        foreach (PnPRow row in m_database.Tables[pair.Key].Select(string.Format("[{0}] is not null", pair.Value)))
        {
          string tag = Convert.ToString(row[pair.Value]);
          if (seen.ContainsKey(tag))
          {
            FireAudition(pair.Key, row.RowId, "Duplicate tag " + tag + ".");
          }
          else
          {
            seen[tag] = row.RowId;
          }
        }
      }
    }
    #endregion

    private IEnumerable<PnPRow> DrawingRows()
    {
      return m_database.Tables.Contains(DrawingsTable) ? m_database.Tables[DrawingsTable].Select() : new PnPRow[0];
    }

    private IEnumerable<PnPRow> LinkRows()
    {
      return m_database.Tables.Contains(LinksTable) ? m_database.Tables[LinksTable].Select() : new PnPRow[0];
    }

    private static int LinkDrawing(PnPRow link)
    {
      return link.IsNull(DrawingIdColumn) ? -1 : Convert.ToInt32(link[DrawingIdColumn]);
    }

    private void FireAudition(string tableName, int rowId, string message)
    {
      AuditionEventHandler handler = AuditionEventOccurred;
      if (handler != null)
      {
        handler(this, new AuditionEventArgs(tableName, rowId, message));
      }
    }
  }
}
