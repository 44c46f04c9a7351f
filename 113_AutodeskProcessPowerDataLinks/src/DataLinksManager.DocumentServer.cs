using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>A tag a row brought from another database shares with a row here (the conflict's Data).</summary>
  public class TagConflictData
  {
    public TagConflictData(string tableName, string columnName, string tagValue, int rowId)
    {
      TableName = tableName;
      ColumnName = columnName;
      TagValue = tagValue;
      RowId = rowId;
    }

    public string TableName { get; private set; }

    public string ColumnName { get; private set; }

    public string TagValue { get; private set; }

    /// <summary>The row brought in that carries the tag.</summary>
    public int RowId { get; private set; }

    public int Status { get; set; }
  }

  /// <summary>
  /// What a document server asks of the data links manager: the project items kept as rows of the drawings table,
  /// bringing drawings with their rows from another project database (the master's or a local copy), saving a drawing
  /// with a save stamp, and the tag registry's cache.
  /// </summary>
  public partial class DataLinksManager
  {
    /// <summary>The status of a conflict whose row brought a tag the registry already holds (its Data a TagConflictData).</summary>
    public const int DLM_DUPLICATED_TAG = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 100;

    public const string ItemTypeColumn = "PnPItemType";
    public const string ItemFolderColumn = "PnPFolder";
    /// <summary>The drawing row's save stamp (the one the drawing itself carries since that save).</summary>
    public const string SaveTimestampColumn = "PnPTimestampGuid";

    /// <summary>The named objects dictionary entry of a drawing that holds its save stamp.</summary>
    private const string DrawingStampKey = "PnPTimestampGuid";

    private static readonly Dictionary<string, DataLinksManager> s_managers = new Dictionary<string, DataLinksManager>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<Database, bool> m_sideLoaded = new Dictionary<Database, bool>();
    private readonly Dictionary<Database, int> m_enlistedByName = new Dictionary<Database, int>();
    private readonly Dictionary<Database, Guid> m_savingStamps = new Dictionary<Database, Guid>();
    private readonly Dictionary<string, bool> m_useCachedTags = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, bool> m_immediateCommitTags = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, HashSet<string>> m_tagCaches = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Raised before a drawing's rows are merged in: listeners map source rows to rows here (with values to set).</summary>
    public event BlobMergingEventHandler BlobMerging;

    /// <summary>The drawing a save is to complete for, even where a save would be left out (set around such a save).</summary>
    public static Database DatabaseToForceSaveComplete { get; set; }

    /// <summary>The manager of a part's (master) database, opened through its link once and kept by part and link.</summary>
    public static DataLinksManager GetManager(string partName, PnPDatabaseLink link, bool bUseLocalCache, bool bForceDropCache, bool bBuildCache)
    {
      string key = partName + "|" + string.Join(";", link.Select(p => p.Name + "=" + p.Value));
      DataLinksManager manager;
      if (!s_managers.TryGetValue(key, out manager) || !manager.m_database.IsOpen)
      {
        manager = new DataLinksManager(PnPDatabase.Open(link, bUseLocalCache, false, bForceDropCache, bBuildCache));
        s_managers[key] = manager;
      }
      return manager;
    }

    /// <summary>Enlists a drawing under its name; side-loaded (read apart from any document) or read-write.</summary>
    public void EnlistDrawing(Database db, string dwgName, bool bSideLoaded)
    {
      PnPRow named = DrawingRows().FirstOrDefault(r => !r.IsNull(DrawingNameColumn) && string.Equals(Convert.ToString(r[DrawingNameColumn]), dwgName, StringComparison.OrdinalIgnoreCase));
      if (named == null)
        EnlistDrawing(db);
      else
        m_enlistedByName[db] = named.RowId;
      m_sideLoaded[db] = bSideLoaded;
      HookSave(db);
    }

    public bool IsDrawingEnlistedAsReadWrite(Database db)
    {
      bool sideLoaded;
      return m_sideLoaded.TryGetValue(db, out sideLoaded) && !sideLoaded;
    }

    /// <summary>A new project item (row of the drawings table) of the type and name; its row id.</summary>
    public int CreateItem(string itemType, string name)
    {
      PnPTable table = DrawingsTableWithItemColumns();
      PnPRow row = table.NewRow();
      row[ItemTypeColumn] = itemType;
      row[DrawingNameColumn] = name;
      row[DrawingGuidColumn] = Guid.NewGuid().ToString();
      table.Rows.Add(row);
      return row.RowId;
    }

    /// <summary>A new folder item in the folder of that guid (empty: the top); its row id.</summary>
    public int CreateFolder(string parentGuid, string name)
    {
      int rowId = CreateItem("FOLDER", name);
      SetItemParent(rowId, parentGuid);
      return rowId;
    }

    public void SetItemParent(int itemId, string folderGuid)
    {
      DrawingsTableWithItemColumns();
      m_database.GetRow(itemId)[ItemFolderColumn] = string.IsNullOrEmpty(folderGuid) ? null : folderGuid;
    }

    private PnPTable DrawingsTableWithItemColumns()
    {
      PnPTable table = m_database.Tables[DrawingsTable];
      foreach (string column in new[] { ItemTypeColumn, ItemFolderColumn })
      {
        if (!table.AllColumns.Contains(column))
          table.Columns.Add(new PnPColumn(column, typeof(string), PnPDatabase.DefaultStringValueLength));
      }
      return table;
    }

    /// <summary>The link map is read from the links table on each call here, so nothing is kept to refresh.</summary>
    public void RefreshLinkMap(int dwgId)
    {
    }

    /// <summary>Begins saving a drawing: it gets a new save stamp (kept in the drawing), which EndSaveDwg records with its row.</summary>
    public void BeginSaveDwg(Database db)
    {
      Guid stamp = Guid.NewGuid();
      m_savingStamps[db] = stamp;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
        Xrecord record = new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, stamp.ToString())) };
        nod.SetAt(DrawingStampKey, record);
        tr.AddNewlyCreatedDBObject(record, true);
        tr.Commit();
      }
    }

    /// <summary>Ends saving a drawing: its save stamp goes to its row (accepted unless bCancel drops it).</summary>
    public void EndSaveDwg(Database db, bool bCancel)
    {
      Guid stamp;
      if (!m_savingStamps.TryGetValue(db, out stamp))
        return;
      m_savingStamps.Remove(db);
      int dwgId = GetDrawingId(db);
      if (bCancel || dwgId <= 0)
        return;
      PnPTable table = m_database.Tables[DrawingsTable];
      if (!table.AllColumns.Contains(SaveTimestampColumn))
        table.Columns.Add(new PnPColumn(SaveTimestampColumn, typeof(Guid), 0));
      m_database.GetRow(dwgId)[SaveTimestampColumn] = stamp;
      m_database.AcceptChanges(new PnPRowIdArray(new[] { dwgId }));
    }

    /// <summary>The save stamp the drawing's row holds, or null.</summary>
    public Guid? GetDwgSaveTimestampGuidFromCache(int dwgId)
    {
      PnPRow row = m_database.GetRow(dwgId);
      return row != null && row.Table.AllColumns.Contains(SaveTimestampColumn) ? row[SaveTimestampColumn] as Guid? : null;
    }

    /// <summary>The save stamp the drawing carries from its last save through a data links manager, or null.</summary>
    public static Guid? GetDwgSaveTimestampGuidFromDrawing(Database db)
    {
      if (db == null)
        return null;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
        if (!nod.Contains(DrawingStampKey))
          return null;
        Xrecord record = (Xrecord)tr.GetObject(nod.GetAt(DrawingStampKey), OpenMode.ForRead);
        Guid stamp;
        TypedValue value = record.Data.AsArray().FirstOrDefault();
        return Guid.TryParse(Convert.ToString(value.Value), out stamp) ? stamp : (Guid?)null;
      }
    }

    /// <summary>Whether tags of the registry are looked up in its cache (read by LoadTagCache); returns the former setting.</summary>
    public bool SetUseCachedTags(string registryName, bool bUse)
    {
      bool old;
      m_useCachedTags.TryGetValue(registryName, out old);
      m_useCachedTags[registryName] = bUse;
      return old;
    }

    /// <summary>Whether tag changes are accepted at once; returns the former setting.</summary>
    public bool SetImmediateCommitTags(string registryName, bool bImmediate)
    {
      bool old;
      if (!m_immediateCommitTags.TryGetValue(registryName, out old))
        old = true;
      m_immediateCommitTags[registryName] = bImmediate;
      return old;
    }

    /// <summary>Reads the registry's tags into its cache (when cached tags are in use).</summary>
    public void LoadTagCache(string registryName)
    {
      bool use;
      if (!m_useCachedTags.TryGetValue(registryName, out use) || !use)
        return;
      HashSet<string> tags = new HashSet<string>(StringComparer.Ordinal);
      foreach (KeyValuePair<string, string> pair in GetTagEnlistedColumns(registryName))
      {
        foreach (PnPRow row in m_database.Tables[pair.Key].Select().Where(r => !r.IsNull(pair.Value)))
          tags.Add(Convert.ToString(row[pair.Value]));
      }
      m_tagCaches[registryName] = tags;
    }

    /// <summary>Accepts the pending changes of the registry's tables.</summary>
    public void CommitTagCache(string registryName)
    {
      PnPRowIdArray changed = new PnPRowIdArray();
      foreach (KeyValuePair<string, string> pair in GetTagEnlistedColumns(registryName))
      {
        foreach (PnPRow row in m_database.Tables[pair.Key].Select().Where(r => r.RowState != System.Data.DataRowState.Unchanged))
          changed.AddLast(row.RowId);
        foreach (int rowId in m_database.Tables[pair.Key].SelectDeletedRowIds())
          changed.AddLast(rowId);
      }
      if (changed.Count > 0)
        m_database.AcceptChanges(changed);
    }

    public void ReleaseTagCache(string registryName)
    {
      m_tagCaches.Remove(registryName);
    }

    /// <summary>
    /// Brings drawings with their rows from another project database. Each drawing of dwgIds that the source does not
    /// hold among sourceDwgIds (by drawing guid) is removed here with its rows; each source drawing becomes the drawing of
    /// its guid here (added when missing): the rows linked to it there (and those the source's WriteBlobRowsToDatabase
    /// listeners add) are taken over by row guid, added or updated, or to the row a BlobMerging listener maps them to, with
    /// its values; rows linked here to the drawing that the source no longer links are deleted, and the links follow.
    /// A taken-over tag another row here holds is reported as a DLM_DUPLICATED_TAG conflict. Returns the ids of the rows
    /// changed here, for the caller to accept.
    /// </summary>
    public PnPRowIdArray UpdateDrawings(PnPRowIdArray dwgIds, DataLinksManager source, PnPRowIdArray sourceDwgIds, ref PnPSyncConflicts conflicts)
    {
      if (conflicts == null)
        conflicts = new PnPSyncConflicts();
      PnPRowIdArray changed = new PnPRowIdArray();
      HashSet<string> sourceGuids = new HashSet<string>(sourceDwgIds.Select(source.GetDrawingGuid), StringComparer.OrdinalIgnoreCase);
      foreach (int dwgId in dwgIds.ToList())
      {
        if (!sourceGuids.Contains(GetDrawingGuid(dwgId)))
          RemoveDrawingRows(dwgId, changed);
      }
      foreach (int sourceDwgId in sourceDwgIds)
        MergeDrawing(source, sourceDwgId, changed, conflicts);
      return changed;
    }

    private void RemoveDrawingRows(int dwgId, PnPRowIdArray changed)
    {
      foreach (PnPRow link in LinkRows().Where(l => LinkDrawing(l) == dwgId).ToList())
      {
        int rowId = Convert.ToInt32(link[RowIdColumn]);
        changed.AddLast(link.RowId);
        link.Delete();
        PnPRow row = m_database.GetRow(rowId);
        if (row != null && !HasLinks(rowId))
        {
          changed.AddLast(rowId);
          row.Delete();
        }
      }
      PnPRow dwg = m_database.GetRow(dwgId);
      if (dwg != null)
      {
        changed.AddLast(dwgId);
        dwg.Delete();
      }
    }

    private void ForgetEnlisted(Database db)
    {
      m_enlistedByName.Remove(db);
      m_sideLoaded.Remove(db);
    }

    /// <summary>The drawing row a database was enlisted under by name (it keeps it when saved under another file name).</summary>
    private int EnlistedDrawingId(Database db)
    {
      int id;
      return db != null && m_enlistedByName.TryGetValue(db, out id) ? id : -1;
    }

    private void MergeDrawing(DataLinksManager source, int sourceDwgId, PnPRowIdArray changed, PnPSyncConflicts conflicts)
    {
      PnPDatabase sourceDb = source.GetPnPDatabase();
      PnPRow sourceDwg = sourceDb.GetRow(sourceDwgId);
      if (sourceDwg == null)
        return;
      int dwgId = TakeOver(sourceDwg, null, changed, conflicts);

      DrawingEventArgs rowsToCarry = new DrawingEventArgs(DrawingEventType.WriteBlobRowsToDatabase, sourceDwgId);
      source.FireDrawingEvent(rowsToCarry);
      DrawingBlobMergeEventArgs map = new DrawingBlobMergeEventArgs(ConflictResolver == null ? DrawingBlobMergeType.Default : ConflictResolver.MergeType) { BlobDatabase = sourceDb };
      BlobMerging?.Invoke(this, map);
      if (map.Cancel)
        return;

      Dictionary<string, int> links = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
      foreach (PnPRow link in source.LinkRows().Where(l => LinkDrawing(l) == sourceDwgId && !l.IsNull(RowIdColumn)))
      {
        PnPRow sourceRow = sourceDb.GetRow(Convert.ToInt32(link[RowIdColumn]));
        if (sourceRow == null)
          continue;
        MergeTarget target = null;
        int rowId = map.TryGetMapEntry(sourceRow.RowId, ref target) ? TakeOver(sourceRow, target, changed, conflicts) : TakeOver(sourceRow, null, changed, conflicts);
        if (rowId > 0)
          links[Convert.ToString(link[HandleColumn])] = rowId;
      }
      foreach (int sourceRowId in rowsToCarry.RowIdsSet.Keys)
      {
        PnPRow sourceRow = sourceDb.GetRow(sourceRowId);
        if (sourceRow != null)
          TakeOver(sourceRow, null, changed, conflicts);
      }

      List<PnPRow> own = LinkRows().Where(l => LinkDrawing(l) == dwgId).ToList();
      foreach (PnPRow link in own)
      {
        string handle = Convert.ToString(link[HandleColumn]);
        int rowId = Convert.ToInt32(link[RowIdColumn]);
        int kept;
        if (links.TryGetValue(handle, out kept) && kept == rowId)
        {
          links.Remove(handle);
          continue;
        }
        changed.AddLast(link.RowId);
        link.Delete();
        PnPRow row = m_database.GetRow(rowId);
        if (row != null && !links.ContainsValue(rowId) && !HasLinks(rowId))
        {
          changed.AddLast(rowId);
          conflicts.Add(Carried(PnPSyncConflictType.t8, null, row));
          row.Delete();
        }
      }
      PnPTable linkTable = m_database.Tables[LinksTable];
      foreach (KeyValuePair<string, int> link in links)
      {
        PnPRow row = linkTable.NewRow();
        row[DrawingIdColumn] = dwgId;
        row[RowIdColumn] = link.Value;
        row[HandleColumn] = link.Key;
        linkTable.Rows.Add(row);
        changed.AddLast(row.RowId);
      }
      ReportDuplicateTags(changed, conflicts);
    }

    /// <summary>
    /// The row here of the source row's guid (or the mapped target) given the source's values; added when missing. Each
    /// row carried is recorded as a completed conflict (added or changed on the source's side).
    /// </summary>
    private int TakeOver(PnPRow sourceRow, MergeTarget target, PnPRowIdArray changed, PnPSyncConflicts conflicts)
    {
      string tableName = sourceRow.Table.Name;
      if (!m_database.Tables.Contains(tableName))
        return -1;
      PnPTable table = m_database.Tables[tableName];
      PnPRow row = null != target ? m_database.GetRow(target.RowId) : table.Select().FirstOrDefault(r => r.RowGuid == sourceRow.RowGuid);
      bool added = row == null;
      if (added)
        row = table.NewRow();
      bool edited = added;
      foreach (PnPColumn column in sourceRow.Table.AllColumns.Cast<PnPColumn>().Where(c => !c.IsSystem && table.AllColumns.Contains(c.Name)))
      {
        object value = sourceRow[column.Name];
        if (null != target)
          target.TryGetOverrideValue(column.Name, ref value);
        if (!Equals(row[column.Name], value))
        {
          row[column.Name] = value;
          edited = true;
        }
      }
      if (added)
      {
        row.SetPropertyValue("PnPGuid", sourceRow.RowGuid);
        table.Rows.Add(row);
      }
      if (edited)
      {
        changed.AddLast(row.RowId);
        conflicts.Add(Carried(added ? PnPSyncConflictType.t10 : PnPSyncConflictType.t12, sourceRow, row));
      }
      return row.RowId;
    }

    private static PnPSyncConflict Carried(PnPSyncConflictType type, PnPRow source, PnPRow target)
    {
      PnPSyncConflict conflict = new PnPSyncConflict(type, SyncIdOf(source), SyncIdOf(target), null, null);
      conflict.Status = PnPSyncConflict.STATUS_COMPLETED;
      return conflict;
    }

    private static PnPSyncDbId SyncIdOf(PnPRow row)
    {
      return row == null ? null : new PnPSyncDbId(row.Table.Name, PnPSyncObjectType.Item, row.RowGuid, row.RowId);
    }

    private void ReportDuplicateTags(PnPRowIdArray changed, PnPSyncConflicts conflicts)
    {
      foreach (string registry in TagRegistryNames)
      {
        foreach (KeyValuePair<string, string> pair in GetTagEnlistedColumns(registry))
        {
          foreach (PnPRow row in m_database.Tables[pair.Key].Select().Where(r => changed.Contains(r.RowId) && !r.IsNull(pair.Value)))
          {
            string tag = Convert.ToString(row[pair.Value]);
            bool held = GetTagEnlistedColumns(registry).Any(other => m_database.Tables[other.Key].Select().Any(r => r.RowId != row.RowId && !r.IsNull(other.Value)
              && string.Equals(Convert.ToString(r[other.Value]), tag, StringComparison.Ordinal)));
            if (held)
              conflicts.Add(new PnPSyncConflict(DLM_DUPLICATED_TAG, tag) { Data = new TagConflictData(pair.Key, pair.Value, tag, row.RowId) });
          }
        }
      }
    }
  }
}
