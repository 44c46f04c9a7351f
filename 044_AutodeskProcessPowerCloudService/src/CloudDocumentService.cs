/*
 * Connects the local project databases to the cloud workspace and keeps cloud bookkeeping in their
 * drawings rows. AlterWorkspaceDatabases runs over all project parts in parallel. For each part it
 * writes a data revision, then AlterWorkspaceDb adds the cloud columns and fills them from
 * ItemsCache through UpdateProjectItemRow. Other helpers find a project item's row by id or guid,
 * read properties with fallbacks, commit or roll back single rows, build check-in entries, and set
 * read-only flags on local files. Edits to row cells restore the row's timestamp afterwards.
 * Downloads fetch an object from cloud storage to a local path, and DownloadDocFile reads that
 * file into memory and then deletes it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Projects.Client;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;
using DownloadFileRequest = Autodesk.Plant.Common.Entities.DownloadFileRequest;

namespace Autodesk.ProcessPower.CloudService
{
  public partial class CloudDocumentService
  {
    /// <summary>
    /// Adds tombstone tracking to each of the given tables that exists in the database.
    /// </summary>
    private void EnlistTablesToTombstoneManagement(PnPDatabase db, string[] tableNames)
    {
      // Names whose table is not in the database are skipped, so the list may include tables that
      // only some databases have.
      foreach (string tableName in tableNames)
      {
        if (db.Tables.Contains(tableName))
        {
          db.AddTableTombstoneTracking(tableName);
        }
      }
    }

    /// <summary>
    /// Opens the project database if it is not open yet.
    /// </summary>
    private void EnsureDatabaseConnection(Project prj)
    {
      PnPDatabase database = prj.DataLinksManager.GetPnPDatabase();
      // Connecting only when the database is closed lets callers invoke this on every pass without
      // reconnecting an open database.
      if (!database.IsOpen)
      {
        database.Connect();
      }
    }

    /// <summary>
    /// Prepares the databases of all project parts for the cloud workspace.
    /// </summary>
    private void AlterWorkspaceDatabases(PlantProject project, IEnumerable<DataSetInfo> dsinfos, CancellationToken ct = default)
    {
      // ForAll runs the lambda on several threads at once, so failures are gathered in a
      // thread-safe queue instead of a plain list.
      ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();
      ((IEnumerable<Project>)project.ProjectParts).AsParallel().ForAll(prj =>
      {
        // The connection is opened before the suspender is created and before the database object
        // is fetched for altering.
        EnsureDatabaseConnection(prj);
        using (new DatabaseEventsSuspender(prj.DataLinksManager))
        {
          PnPDatabase database = prj.DataLinksManager.GetPnPDatabase();
          DataSetInfo dataSetInfo = null;
          if (dsinfos != null)
          {
            // Data set ids are matched to the part name without regard to case, and the first
            // match wins. A null dsinfos or no match leaves dataSetInfo null.
            dataSetInfo = dsinfos.FirstOrDefault(p => string.Compare(p.Id, prj.PartName, StringComparison.OrdinalIgnoreCase) == 0);
          }

          // Any failure in one part is collected so the other parts, which run in parallel, still
          // get altered; the failed part is left partly prepared and the failures are thrown
          // together once all parts have run.
          try
          {
            // The revision is the tick count of the data set's ModifiedAt, or 0 when there is no
            // data set or it has no ModifiedAt. For example, a part with no matching DataSetInfo
            // gets revision 0.
            long revision = (dataSetInfo == null || !dataSetInfo.ModifiedAt.HasValue) ? 0L : dataSetInfo.ModifiedAt.Value.Ticks;
            WriteDatabaseDataRevision(database, revision);
            AlterWorkspaceDb(database, default(CancellationToken));
            EnlistTablesToTombstoneManagement(prj);
          }
          catch (Exception ex)
          {
            errors.Enqueue(ex);
          }
        }
      });
      // This runs only after ForAll has finished every part, so the AggregateException holds one
      // exception for each part that failed.
      if (!errors.IsEmpty)
      {
        throw new AggregateException(errors);
      }
    }

    /// <summary>
    /// Adds the cloud columns to the drawings table and fills them from the items cache.
    /// </summary>
    private void AlterWorkspaceDb(PnPDatabase db, CancellationToken ct = default)
    {
      // The drawings table is indexed directly, so the caller must pass a database that has it.
      PnPTable drawings = db.Tables[PnPDrawings];
      // Each cloud column is added only when it is missing, so running this method again on an
      // altered database adds nothing. The id and sequence columns get length -1, and the checkout
      // column is a string of up to 255 characters.
      if (!drawings.Columns.Contains(CloudMasterId))
      {
        PnPColumn masterIdColumn = new PnPColumn(CloudMasterId, typeof(Guid), -1);
        drawings.Columns.Add(masterIdColumn);
      }
      if (!drawings.Columns.Contains(CloudSequenceId))
      {
        PnPColumn sequenceIdColumn = new PnPColumn(CloudSequenceId, typeof(long), -1);
        drawings.Columns.Add(sequenceIdColumn);
      }
      if (!drawings.Columns.Contains(CloudCheckedOut))
      {
        PnPColumn checkedOutColumn = new PnPColumn(CloudCheckedOut, typeof(string), 255);
        drawings.Columns.Add(checkedOutColumn);
      }

      // Every drawings row is looked up in the items cache by its relative path. Rows the cache
      // does not know keep their current cloud values.
      foreach (PnPRow row in drawings.Select())
      {
        string relativePath = row[PnPRelativePath] as string;
        ProjectItemInfo itemInfo = ItemsCache.GetItemByPath(relativePath, default(CancellationToken));
        if (itemInfo != null)
        {
          // Rows are not committed one at a time here; the single AcceptChanges below commits all
          // of them together.
          UpdateProjectItemRow(row, itemInfo, false);
        }
      }
      db.AcceptChanges();
    }

    internal void WriteDatabaseDataRevision(PnPDatabase db, long datarevision)
    {
      // The data revision is kept in the first row of the information-schema DATABASE table.
      DataRow row = db.GetDataTable(PnPInformationSchema.DATABASE).Rows[0];
      row[PnPInformationSchema.DATABASE_TABLE.DATAREVISION] = datarevision;
      // DataRow.AcceptChanges marks the in-memory row unchanged, so the new revision does not show
      // as a pending edit.
      row.AcceptChanges();
    }

    internal void WriteDatabaseDataRevisionDirect(PnPDatabase db, long datarevision)
    {
      // The revision is written to the store inside an engine transaction, with no filter argument
      // to UpdateRows. It is then mirrored into the in-memory row so both copies agree.
      PnPDbEngine engine = db.DBEngine;
      engine.StartTransaction();
      List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();
      values.Add(new KeyValuePair<string, object>(PnPInformationSchema.DATABASE_TABLE.DATAREVISION, datarevision));
      db.DBEngine.UpdateRows(PnPInformationSchema.DATABASE, values, null);
      engine.CommitTransaction();
      WriteDatabaseDataRevision(db, datarevision);
    }

    internal long GetDatabaseDataRevision(PnPDatabase db)
    {
      // The cell is unboxed directly, so it must hold a boxed long.
      return (long)db.GetDataTable(PnPInformationSchema.DATABASE).Rows[0][PnPInformationSchema.DATABASE_TABLE.DATAREVISION];
    }

    private void CommitRow(PnPDatabase db, int rowid)
    {
      // The row id is wrapped in a one-element array because AcceptChanges and RejectChanges take
      // id arrays.
      PnPRowIdArray rowIds = new PnPRowIdArray();
      rowIds.AddLast(rowid);
      db.AcceptChanges(rowIds);
    }

    private void RollbackRow(PnPDatabase db, int rowid)
    {
      PnPRowIdArray rowIds = new PnPRowIdArray();
      rowIds.AddLast(rowid);
      db.RejectChanges(rowIds);
    }

    private void CommitProjectItem(PnPProjectItem pitem)
    {
      // The project item's Id is used as its row id in the part's database.
      PnPDatabase database = pitem.OwnerProject.DataLinksManager.GetPnPDatabase();
      CommitRow(database, pitem.Id);
    }

    private void CommitProjectRow(PnPRow row)
    {
      PnPDatabase database = row.Table.Database;
      CommitRow(database, row.RowId);
    }

    private void RollbackProjectItem(PnPProjectItem pitem)
    {
      PnPDatabase database = pitem.OwnerProject.DataLinksManager.GetPnPDatabase();
      RollbackRow(database, pitem.Id);
    }

    internal long GetLongProjectItemProperty(PnPProjectItem item, string propname, long defval)
    {
      // The result is unboxed to long, so both the stored value and defval must be boxed longs.
      return (long)GetProjectItemProperty(item, propname, defval);
    }

    internal string GetStringProjectItemProperty(PnPProjectItem item, string propname, string defval)
    {
      object value = GetProjectItemProperty(item, propname, defval);
      // A null defval passes through GetProjectItemProperty unchanged, so a missing value gives an
      // empty string here rather than null.
      if (value == null || DBNull.Value == value)
      {
        return string.Empty;
      }
      return value.ToString();
    }

    /// <summary>
    /// Returns defval when there is no owner project, no database, no drawings row for item.Id, a
    /// null or DBNull cell, or a column lookup that throws.
    /// </summary>
    internal object GetProjectItemProperty(PnPProjectItem item, string propname, object defval = null)
    {
      Project project = item.OwnerProject;
      if (project == null)
      {
        return defval;
      }

      PnPDatabase database = null;
      if (project.DataLinksManager != null)
      {
        database = project.DataLinksManager.GetPnPDatabase();
      }
      if (database == null)
      {
        return defval;
      }

      PnPRow row = database.Tables[PnPDrawings].Rows.Find(item.Id);
      if (row == null)
      {
        return defval;
      }

      try
      {
        // Indexing a column the row lacks can throw. That case is traced and handled like a
        // missing value.
        object value = row[propname];
        if (value != null && value != DBNull.Value)
        {
          return value;
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex.Message);
      }
      return defval;
    }

    internal PnPRow GetProjectItemRow(PnPProjectItem item)
    {
      Project project = item.OwnerProject;
      PnPDatabase database = null;
      if (project != null && project.DataLinksManager != null)
      {
        database = project.DataLinksManager.GetPnPDatabase();
      }
      if (database == null)
      {
        return null;
      }

      // The numeric id is tried first, but only for positive ids. If the id is not positive or its
      // row is gone, the row is searched by the item's RowGuid.
      if (item.Id > 0)
      {
        PnPTable drawings = database.Tables[PnPDrawings];
        if (drawings == null)
        {
          return null;
        }
        PnPRow row = drawings.Rows.Find(item.Id);
        if (row != null)
        {
          return row;
        }
      }
      return GetDatabaseRowByGuid(database, PnPDrawings, item.RowGuid);
    }

    /// <summary>
    /// Unlike GetProjectItemProperty, only null is replaced by def here, so a DBNull cell is
    /// returned as DBNull.
    /// </summary>
    internal object GetPropertyFromRow(PnPRow row, string pname, object def)
    {
      if (row != null)
      {
        try
        {
          object value = row[pname];
          if (value == null)
          {
            value = def;
          }
          return value;
        }
        catch (Exception ex)
        {
          Trace.WriteLine(ex.Message);
        }
      }
      return def;
    }

    internal string GetProjectItemPartName(PnPProjectItem item)
    {
      // An empty string, not null, comes back when the item has no owner project or that project
      // has no owner plant project.
      Project project = item.OwnerProject;
      if (project == null)
      {
        return string.Empty;
      }
      PlantProject plantProject = project.OwnerPlantProject;
      if (plantProject == null)
      {
        return string.Empty;
      }
      return plantProject.ProjectPartName(project);
    }

    internal void UpdateProjectItem(PnPProjectItem item, ProjectItemInfo pinfo, bool bCommit)
    {
      // The row is always updated without committing. The commit, when asked for, goes through the
      // item id so only that row is accepted.
      PnPRow row = GetProjectItemRow(item);
      if (row != null)
      {
        UpdateProjectItemRow(row, pinfo, false);
        if (bCommit)
        {
          CommitProjectItem(item);
        }
      }
    }

    /// <summary>
    /// Writes the cloud id, sequence and checkout owner to the row, keeping its timestamp.
    /// </summary>
    internal void UpdateProjectItemRow(PnPRow prow, ProjectItemInfo pinfo, bool bCommit)
    {
      PnPTableRow tableRow = prow as PnPTableRow;
      if (tableRow != null)
      {
        // The timestamp is read before the edit and written back after EndEdit, so these cloud
        // columns leave the row's timestamp unchanged.
        long timestamp = tableRow.Timestamp;
        tableRow.BeginEdit();
        tableRow[CloudMasterId] = pinfo.Id;
        tableRow[CloudSequenceId] = pinfo.Sequence;
        try
        {
          // The checkout owner is copied only when no client is recorded, or when the recorded
          // client parses as a guid equal to WorkspaceId. A client string from another workspace
          // or one that is not a guid leaves the column as it was.
          Guid clientId = Guid.NewGuid();
          if (string.IsNullOrEmpty(pinfo.CheckedOutClient) ||
              (Guid.TryParse(pinfo.CheckedOutClient, out clientId) && WorkspaceId == clientId))
          {
            tableRow[CloudCheckedOut] = pinfo.CheckedOutBy;
          }
        }
        catch
        {
        }
        // Any exception from the checkout step is swallowed by the empty catch, so EndEdit and the
        // timestamp restore still run.
        tableRow.EndEdit();
        tableRow.SetTimestamp(timestamp);
      }
      if (bCommit)
      {
        CommitProjectRow(tableRow);
      }
    }

    /// <summary>
    /// Returns the edited row's RowId, or -1 for a null row. A guid lookup that fails, or finds a
    /// row that is not a PnPTableRow, gives -1 through the overload below.
    /// </summary>
    internal int UpdateTableRowPreserveTimestamp(PnPTableRow row, string colname, string colvalue)
    {
      if (row != null)
      {
        long timestamp = row.Timestamp;
        row.BeginEdit();
        row[colname] = colvalue;
        row.EndEdit();
        row.SetTimestamp(timestamp);
        return row.RowId;
      }
      return -1;
    }

    internal int UpdateTableRowPreserveTimestamp(PnPDatabase db, string tabname, string colname, Guid rowguid, string colval)
    {
      return UpdateTableRowPreserveTimestamp(GetDatabaseRowByGuid(db, tabname, rowguid) as PnPTableRow, colname, colval);
    }

    internal PnPRow GetDatabaseRowByGuid(PnPDatabase db, string tabname, Guid guid)
    {
      if (!db.Tables.Contains(tabname))
      {
        return null;
      }
      // The guid is turned into an SQL literal for the Select filter. When more than one row
      // matches, only the first is returned.
      PnPRow[] rows = db.Tables[tabname].Select(string.Format("PnPGuid={0}", PnPDatabase.ToSQLLiteral(guid)));
      if (rows != null && rows.Length != 0)
      {
        return rows[0];
      }
      return null;
    }

    internal PnPRow GetProjectItemRowByDrawingGuid(PnPDatabase db, string guid)
    {
      if (!db.Tables.Contains(PnPDrawings))
      {
        return null;
      }
      // Works like GetDatabaseRowByGuid but matches the drawing guid string in the drawings table.
      PnPRow[] rows = db.Tables[PnPDrawings].Select(string.Format("PnPDrawingGuid={0}", PnPDatabase.ToSQLLiteral(guid)));
      if (rows != null && rows.Length != 0)
      {
        return rows[0];
      }
      return null;
    }

    private void CollectFolderItems(Project prj, PnPProjectFolder folder, Dictionary<string, bool> guidsset)
    {
      if (folder != null)
      {
        // Folder and item guids become keys with value false. A key that is already there is
        // overwritten instead of raising a duplicate error.
        guidsset[folder.Guid] = false;
      }

      // A null folder starts the walk at the project's top-level items. The recursion goes into
      // every subfolder, and the starting folder's own guid is added only when it is not null.
      IEnumerable items = folder != null ? (IEnumerable)folder.Children : prj.ProjectItems;
      foreach (PnPProjectItem item in items)
      {
        if (item is PnPProjectFolder)
        {
          CollectFolderItems(prj, item as PnPProjectFolder, guidsset);
        }
        else
        {
          guidsset[item.Guid] = false;
        }
      }
    }

    /// <summary>
    /// Builds the database entries for the items that are being checked in.
    /// </summary>
    internal List<ProjectItemDbEntry> MakeDbEntries(Project prj, List<Tuple<string, CheckInOp>> modifying)
    {
      PnPDatabase database = prj.DataLinksManager.GetPnPDatabase();
      List<ProjectItemDbEntry> entries = new List<ProjectItemDbEntry>();
      foreach (Tuple<string, CheckInOp> operation in modifying)
      {
        // Operations whose drawing guid has no row in this part's database are skipped, so the
        // result can have fewer entries than the operations passed in.
        PnPRow row = GetProjectItemRowByDrawingGuid(database, operation.Item1);
        if (row != null)
        {
          ProjectItemDbEntry entry = new ProjectItemDbEntry()
          {
            PartName = prj.PartName,
            PnPGuid = row.RowGuid,
            PnPDrawingGuid = operation.Item1,
            PnPId = row.RowId,
            PnPType = (string)row[PnPType],
            Name = (string)row[DwgName],
            PnPRelativePath = row[PnPRelativePath] as string,
            PnPParentGuid = row[PnPParentGuid] as string
          };

          object masterId = row[CloudMasterId];
          // A DBNull master id leaves CloudMasterId at its default, which marks an item not yet on
          // the cloud.
          if (masterId != null && masterId != DBNull.Value)
          {
            entry.CloudMasterId = (Guid)masterId;
          }

          string newName = null;
          // On a rename, Name becomes the file part of the new name. DWG, MISC and SPEC items
          // always take newName as their relative path. Other types take it only when it differs
          // from its file part, so "Sub\A" updates the path while a plain "A" does not.
          if (operation.Item2.Parameters.TryGetValue(OP_PAR_NEWNAME, out newName))
          {
            entry.Name = Path.GetFileName(newName);
            if (entry.PnPType == "DWG" || entry.PnPType == "MISC" || entry.PnPType == "SPEC")
            {
              entry.PnPRelativePath = newName;
            }
            else if (string.Compare(entry.Name, newName, StringComparison.OrdinalIgnoreCase) != 0)
            {
              entry.PnPRelativePath = newName;
            }
          }

          string newParent = null;
          if (operation.Item2.Parameters.TryGetValue(OP_PAR_NEWNPARENT, out newParent))
          {
            entry.PnPParentGuid = newParent;
          }
          entries.Add(entry);
        }
      }
      return entries;
    }

    internal void AcceptTableChanges(PnPDatabase db, string[] tabnames, bool bForce)
    {
      PnPRowIdArray affectedIds = new PnPRowIdArray();
      foreach (string tableName in tabnames)
      {
        if (db.Tables.Contains(tableName))
        {
          // Both cached row ids and deleted row ids from each listed table that exists go into one
          // array, so a single AcceptChanges covers all of them.
          PnPRowIdArray cachedIds = db.Tables[tableName].SelectCachedIds();
          if (cachedIds != null)
          {
            ((IEnumerable<int>)cachedIds).ToList().ForEach(x => affectedIds.AddLast(x));
          }
          PnPRowIdArray deletedIds = db.Tables[tableName].SelectDeletedRowIds();
          if (deletedIds != null)
          {
            ((IEnumerable<int>)deletedIds).ToList().ForEach(x => affectedIds.AddLast(x));
          }
        }
      }
      // With no affected rows, AcceptChanges is skipped unless bForce asks for it anyway.
      if (affectedIds.Count > 0 || bForce)
      {
        db.AcceptChanges(affectedIds);
      }
    }

    private void SetProjectFilesReadOnly(Project proj, bool bReadOnly)
    {
      // Only DWG and MISC files are affected; other item types keep their current flag.
      SetProjectFilesReadOnly(proj, "DWG", bReadOnly);
      SetProjectFilesReadOnly(proj, "MISC", bReadOnly);
    }

    private void SetProjectFilesReadOnly(Project proj, string filetype, bool bReadOnly)
    {
      foreach (PnPProjectItem item in proj.GetProjectItemsByType(filetype))
      {
        if (item is PnPProjectFile)
        {
          PnPProjectFile projectFile = item as PnPProjectFile;
          SetProjectFileReadOnlyState(projectFile, bReadOnly);
        }
      }
    }

    internal void SetProjectItemReadOnlyState(PnPProjectItem item)
    {
      if (item is PnPProjectFile)
      {
        bool readOnly = true;
        // A file is writable when it has not been added to the server or the current user has it
        // checked out, and read-only otherwise.
        if (!WasAddedToServer(item) || CheckedOutByMe(item as PnPProjectFile))
        {
          readOnly = false;
        }
        SetProjectFileReadOnlyState(item as PnPProjectFile, readOnly);
      }
    }

    internal void SetProjectFileReadOnlyState(PnPProjectFile pfile, bool bReadOnly)
    {
      string localPath = LocalResolvedFilePath(pfile);
      SetFileReadOnly(localPath, bReadOnly);
      // Spec items also have a .pspc file beside them with the same base name, which gets the same
      // flag.
      if (pfile is PnPProjectSpecItem)
      {
        SetFileReadOnly(Path.ChangeExtension(localPath, ".pspc"), bReadOnly);
      }
    }

    /// <summary>
    /// Downloads the document to a temporary file and returns its content.
    /// </summary>
    public async Task<byte[]> DownloadDocFile(DocFile docfile, CancellationToken ct = default)
    {
      CloudDocFile cloudFile = docfile as CloudDocFile;
      // The temporary path uses only the document's file name, so two documents with the same name
      // use the same temporary file.
      string path = Path.GetTempPath() + Path.GetFileName(cloudFile.Name);
      await DownloadDocVersion(docfile, (DocVersion)null, path, ct).ConfigureAwait(false);

      byte[] content = null;
      try
      {
        // The memory stream starts with a capacity equal to the downloaded file's length, cast to
        // int.
        using (MemoryStream memory = new MemoryStream((int)new FileInfo(path).Length))
        using (Stream stream = File.Open(path, FileMode.Open))
        {
          stream.CopyTo(memory);
          memory.Position = 0L;
          content = memory.ToArray();
        }
      }
      finally
      {
        // The temporary file is deleted even when reading it throws.
        File.Delete(path);
      }
      return content;
    }

    /// <summary>
    /// Downloads the document from cloud storage to the given local path.
    /// </summary>
    public async Task DownloadDocVersion(DocFile docfile, DocVersion ver, string localpath, CancellationToken ct = default)
    {
      CheckLogin();
      CloudDocFile cloudFile = docfile as CloudDocFile;
      try
      {
        // The storage location comes from the cached project info: the bucket name with spaces
        // trimmed, and the item's A360Id as the object key.
        var projectInfo = ItemsCache.GetProjectInfo(false, default(CancellationToken));
        DownloadFileRequest request = new DownloadFileRequest()
        {
          FileName = localpath,
          BucketKey = projectInfo.Bucket.Trim(' '),
          ObjectKey = cloudFile.ItemInfo.A360Id
        };
        IPlantProjectsClient client = ProjectsService.Instance.GetProjectsClient(Region, SessionId);
        using (new Timer(string.Format("OSSDownloadFile {0}", projectInfo.Name)))
        {
          bool downloaded = await client.DownloadFile(request, ct).ConfigureAwait(false);
          // The client is released as soon as DownloadFile returns, before its result is checked.
          ProjectsService.Instance.ReleaseClient(Region, SessionId);
          if (!downloaded)
          {
            // A false result from DownloadFile is turned into a DownloadFailed exception, which
            // the catch below passes to HandleError.
            throw new DocumentServiceException(ProjectManager.ErrorCode.DownloadFailed, null);
          }
        }
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }
    }

    public Task<PnPSyncConflicts> DownloadDocVersion(PnPProjectFile pfile, DocVersion ver, SyncHandler syncHandler, bool bSync, bool bResetTimeStamp, CancellationToken ct = default)
    {
      CheckLogin();
      ThrowIfNoPermissions();
      // Only this one file's guid is requested, with OP_GET, file creation on, an empty comment,
      // and a one-element checkout array left false.
      StringCollection guids = new StringCollection() { pfile.Guid };
      bool[] checkOut = new bool[1];
      try
      {
        return DownloadHeadRevision(pfile.OwnerProject, null, guids, OP_GET, checkOut, true, string.Empty, syncHandler, ct);
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }
      // Null is returned only when HandleError handles the exception without throwing.
      return null;
    }

    public Task<PnPSyncConflicts> DownloadHeadRevision(Project prj, StringCollection guids, bool bCreateFiles, SyncHandler syncHandler, CancellationToken ct = default)
    {
      try
      {
        // A null checkOut array is passed here, where the single-file overload passes a
        // one-element array.
        return DownloadHeadRevision(prj, null, guids, OP_GET, null, bCreateFiles, string.Empty, syncHandler, ct);
      }
      catch (Exception ex)
      {
        HandleError(ex);
      }
      return null;
    }

    internal Task<PnPSyncConflicts> DownloadHeadRevision(Project prj, string folderid, StringCollection guids, string GetType, bool[] checkOut, bool bCreateFiles, string comments, SyncHandler syncHandler, CancellationToken ct = default)
    {
      // All head-revision downloads go through DownloadHeadRevisionV2 with the arguments passed on
      // unchanged.
      return DownloadHeadRevisionV2(prj, folderid, guids, GetType, checkOut, bCreateFiles, comments, syncHandler, ct);
    }
  }
}
