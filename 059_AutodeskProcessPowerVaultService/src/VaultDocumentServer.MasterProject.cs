/*
 * Keeps Vault file identity, anchor versions and replication flags in step with the Plant project
 * databases, both the per-user part databases and the cached master part databases. Master parts
 * are opened through GetMasterProjectPartData, which caches one project/database pair per part
 * name in m_masterdlms and either opens a full project with tombstone tracking or just the
 * database. Per-row writers such as SetFileIdsForProjectItemRow and SetAnchorProjectVariable edit
 * one row, optionally stamp a timestamp taken from elsewhere, and commit only that row. Anchor
 * variables are written to the master first and then copied with the same timestamp into the local
 * part. Local cache and check-in behaviour is read from and written to AutoCAD system variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Windows;
using System.Xml.Serialization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.EntityRelationship;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.KnowledgeVaultTypes;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.VaultService.Properties;
using ApplicationException=System.ApplicationException;
using Finder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Finder;
using VDF = Autodesk.DataManagement.Client.Framework.Vault.Folders;
using VaultConnection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        /// <summary>
        /// Read-only access set: folder, file, link and label reads plus behavior-definition reads,
        /// with no right to create or change anything.
        /// </summary>
        private static VaultPermissions[] PermissionsToBrowse = new VaultPermissions[] {VaultPermissions.FolderRead, 
                                                                                        VaultPermissions.FileRead, 
                                                                                        VaultPermissions.LinkRead, 
                                                                                        VaultPermissions.LabelRead, 
                                                                                        VaultPermissions.ReadBehaviorDefinitions};
        /// <summary>
        /// Browse rights plus file create, check-out, check-in, undo of the current user's
        /// check-out and user-defined property edits.
        /// </summary>
        private static VaultPermissions[] PermissionsToCheckOutCheckInFile = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty};
        /// <summary>
        /// Check-out/check-in rights extended with file category changes and folder creation.
        /// </summary>
        private static VaultPermissions[] PermissionsToCheckOutCheckInAddFileFolder = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FolderCreate};
        /// <summary>
        /// Same as the add-file/folder set plus the right to change a file's revision scheme.
        /// </summary>
        private static VaultPermissions[] PermissionsToRevise = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FolderCreate,
                                                                                        VaultPermissions.FileChangeRevisionScheme};
        /// <summary>
        /// Add-file/folder rights plus renaming files and folders, deleting folders and moving
        /// files; revision scheme changes are not included.
        /// </summary>
        private static VaultPermissions[] PermissionsToManageProjectStructure = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FolderCreate,
                                                                                        VaultPermissions.FileRename,
                                                                                        VaultPermissions.FolderDelete,
                                                                                        VaultPermissions.FolderRename,
                                                                                        VaultPermissions.FileMove};
        /// <summary>
        /// Project-structure rights plus revision scheme changes and adding, deleting and updating
        /// content categories.
        /// </summary>
        private static VaultPermissions[] PermissionsToEditProjectSettings = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FileChangeRevisionScheme,
                                                                                        VaultPermissions.FileRename,
                                                                                        VaultPermissions.FolderCreate,
                                                                                        VaultPermissions.FolderDelete,
                                                                                        VaultPermissions.FolderRename,
                                                                                        VaultPermissions.FileMove,
                                                                                        VaultPermissions.ContentCategoryAdd,
                                                                                        VaultPermissions.ContentCategoryDelete,
                                                                                        VaultPermissions.ContentCategoryUpdate};
        /// <summary>
        /// Holds exactly the same sixteen permissions as PermissionsToManageProjectStructure,
        /// listed in a different order.
        /// </summary>
        private static VaultPermissions[] PermissionsToCreateProject = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FolderCreate,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FileRename,
                                                                                        VaultPermissions.FolderDelete,
                                                                                        VaultPermissions.FolderRename,
                                                                                        VaultPermissions.FileMove};
        /// <summary>
        /// The widest set: everything in PermissionsToEditProjectSettings plus revision changes,
        /// unconditional file deletion and management of property and behavior definitions.
        /// </summary>
        private static VaultPermissions[] PermissionsToCreateFirstProject = new VaultPermissions[]{VaultPermissions.FolderRead,
                                                                                        VaultPermissions.FileRead,
                                                                                        VaultPermissions.LinkRead,
                                                                                        VaultPermissions.LabelRead,
                                                                                        VaultPermissions.ReadBehaviorDefinitions,
                                                                                        VaultPermissions.FileCreate,
                                                                                        VaultPermissions.FileCheckOut,
                                                                                        VaultPermissions.FileCheckIn,
                                                                                        VaultPermissions.FileUndoCheckOutCurrentUser,
                                                                                        VaultPermissions.FileAddRemoveUserDefinedProperty,
                                                                                        VaultPermissions.FolderCreate,
                                                                                        VaultPermissions.FileChangeCategory,
                                                                                        VaultPermissions.FileChangeRevisionScheme,
                                                                                        VaultPermissions.FileChangeRevision,
                                                                                        VaultPermissions.FileRename,
                                                                                        VaultPermissions.FolderDelete,
                                                                                        VaultPermissions.FolderRename,
                                                                                        VaultPermissions.FileMove,
                                                                                        VaultPermissions.ContentCategoryAdd,
                                                                                        VaultPermissions.ContentCategoryDelete,
                                                                                        VaultPermissions.ContentCategoryUpdate,
                                                                                        VaultPermissions.FileDeleteUnconditional,
                                                                                        VaultPermissions.ManagePropertyDefinitions,
                                                                                        VaultPermissions.ManageBehaviorDefinitions};

        private static bool s_bFrameworkInitialized = false;

        /// <summary>
        /// Serializes a VaultDocumentServer instance to an XML string
        /// </summary>
        private static XmlSerializer s_serializer = new XmlSerializer(typeof(VaultDocumentServer));

        private static string _V_FOLDER = "_V";

        /// <summary>
        /// Names of the AutoCAD system variables behind UseLocalMasterCache,
        /// ForceDropLocalMasterCache, BuildLocalMasterCache and CheckInTimeout.
        /// </summary>
        private static string PLANTVAULTLOCALCACHE = "PLANTVAULTLOCALCACHE";
        private static string PLANTVAULTDROPLOCALCACHE = "PLANTVAULTDROPLOCALCACHE";
        private static string PLANTVAULTBUILDLOCALCACHE = "PLANTVAULTBUILDLOCALCACHE";
        private static string PLANTVAULTCHECKINTIMEOUT = "PLANTVAULTCHECKINTIMEOUT";

        /// <summary>
        /// Writes Vault identifiers and states into one project item row; each argument is applied
        /// only when it carries a value (HasValue, non-null, not Undefined), and the optional
        /// columns are written only if the row's table has them.
        /// </summary>
        internal void SetFileIdsForProjectItemRow(PnPRow row, long? masterfileid, long? fileid, string syncid, CheckOutState checkOutState, bool? bCloaked, long? ts, bool bCommit)
        {
            if (row == null) return;
            // The timestamp is captured before the edit starts so the later comparison sees the
            // row's value as it was when the call began.
            long ts0 = row.Timestamp;
            row.BeginEdit();
            try
            {
                if (masterfileid.HasValue)
                    row[VaultFileMasterId] = masterfileid;
                if (fileid.HasValue)
                    row[VaultFileId] = fileid;
                if ((syncid != null) && row.Table.AllColumns.Contains(VaultSyncId))
                    row[VaultSyncId] = syncid;
                if ((checkOutState != CheckOutState.Undefined) && row.Table.AllColumns.Contains(VaultCheckedOut))
                    row[VaultCheckedOut] = (checkOutState == CheckOutState.CheckedOut) ? Uid : -1;
                if (bCloaked.HasValue && row.Table.AllColumns.Contains(VaultCloaked))
                    row[VaultCloaked] = bCloaked.Value;
                if (ts != null)
                {
                    PnPTableRow trow = row as PnPTableRow;
                    if (trow != null)
                    {
                        // workaround avoiding embedded handling of setting timestamp
                        if (ts0 == ts.GetValueOrDefault())
                        {
                            row.EndEdit();
                            row.BeginEdit();
                        }
                        // Only PnPTableRow supports SetTimestamp; for other row types the ts
                        // argument is ignored.
                        trow.SetTimestamp(ts.Value);
                    }
                }
                row.EndEdit();
                // With bCommit false the change stays pending in the database until a later
                // AcceptChanges or RejectChanges on that row.
                if (bCommit)
                    CommitRow(row.Table.Database, row.RowId);
            }
            catch
            {
                // Any failure, including one raised while committing, cancels the edit and
                // rethrows so the caller still sees the exception.
                row.CancelEdit();
                throw;
            }
        }

        /// <summary>
        /// Stores the drawing's timestamp GUID in its project item row and accepts only that row; a
        /// null GUID does nothing, and any exception is swallowed, leaving the row as it was.
        /// </summary>
        internal void SetDrawingTimestampGuid(PnPProjectDrawing dwg, Guid? timestampguid)
        {
            if (timestampguid.HasValue)
            {
                try
                {
                    Project proj = dwg.OwnerProject;
                    PnPRow row = GetProjectItemRow(dwg, String.Empty, false);
                    if (row != null)
                    {
                        row["PnPTimestampGuid"] = timestampguid.Value;
                        PnPRowIdArray changedRows = new PnPRowIdArray();
                        changedRows.AddLast(row.RowId);
                        proj.DataLinksManager.GetPnPDatabase().AcceptChanges(changedRows);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Looks up a drawing row by row id in the part's drawings table and returns its Vault
        /// master id and file id; returns false with both outs at -1 when the data links manager,
        /// database or row is missing.
        /// </summary>
        internal bool GetVaultFileIds(Project proj, int rid, out long masterid, out long fileid)
        {
            masterid = -1L;
            fileid = -1L;
            if (proj.DataLinksManager != null)
            {
                PnPDatabase dlm = proj.DataLinksManager.GetPnPDatabase();
                if (dlm != null)
                {
                    PnPRow row = dlm.Tables[PnPDrawings].Rows.Find(rid);
                    if (row != null)
                    {
                        masterid = Convert.ToInt64(row[VaultFileMasterId]);
                        fileid = Convert.ToInt64(row[VaultFileId]);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Toggles the read-only flag on the local copies of both DWG and MISC project items.
        /// </summary>
        private void SetProjectFilesReadOnly(Project proj, bool bReadOnly)
        {
            SetProjectFilesReadOnly(proj, "DWG", bReadOnly);
            SetProjectFilesReadOnly(proj, "MISC", bReadOnly);
        }

        /// <summary>
        /// Only items that are project files whose resolved path exists on disk are touched;
        /// folders and missing files are skipped.
        /// </summary>
        private void SetProjectFilesReadOnly(Project proj, string filetype, bool bReadOnly)
        {
            foreach (var item in proj.GetProjectItemsByType(filetype))
            {
                if (item is PnPProjectFile)
                {
                    string filepath = (item as PnPProjectFile).ResolvedFilePath;
                    if (System.IO.File.Exists(filepath))
                    {
                        SetFileReadOnly(filepath, bReadOnly);
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overloads returning the full master Project, or just the master database,
        /// from the shared cache in GetMasterProjectPartData.
        /// </summary>
        internal Project GetMasterProjectPart(string pname, bool bRefresh)
        {
            return GetMasterProjectPart(pname, bRefresh, false);
        }

        internal Project GetMasterProjectPart(string pname, bool bRefresh, bool bRefreshSchema)
        {
            return GetMasterProjectPartData(pname, true, bRefresh, bRefreshSchema).Item1;
        }

        internal PnPDatabase GetMasterProjectPartDatabase(string pname, bool bRefresh, bool bRefreshSchema)
        {
            return GetMasterProjectPartData(pname, false, bRefresh, bRefreshSchema).Item2;
        }

        /// <summary>
        /// Returns the cached master project/database pair for a part, creating it on first use;
        /// bFull asks for a full Project with its data links manager rather than a bare database.
        /// </summary>
        internal Tuple<Project, PnPDatabase> GetMasterProjectPartData(string pname, bool bFull, bool bRefresh, bool bRefreshSchema = false)
        {
            Tuple<Project, PnPDatabase> masterdata = null;

            // A cached entry opened without a Project cannot serve a full request, so its database
            // is closed and the entry dropped to be rebuilt below. Example: a bFull=false call
            // caches (null, db); a later bFull=true call closes db and builds (project, db2).
            if (m_masterdlms.TryGetValue(pname, out masterdata))
                if (bFull && (masterdata.Item1 == null))
                {
                    masterdata.Item2.Close();
                    m_masterdlms.Remove(pname);
                }

            if (!m_masterdlms.TryGetValue(pname, out masterdata))
            {
                NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_GETTING_PROJECT, pname));
                var db = GetMasterDatabaseLink(pname);
                Project prj = null;
                PnPDatabase dlm = null;
                if (bFull)
                {
                    // With no factory registered for the part name the method returns null and
                    // caches nothing.
                    var factory = PnPProjectPartFactoryRegistry.GetFactory(pname);
                    if (factory != null)
                        prj = factory.CreateInstance();
                    else
                        return null;
                    // The three cache flags come from the AutoCAD system-variable properties, so
                    // changing those variables affects only entries opened after the change.
                    DataLinksManager plantdlm = DataLinksManager.GetManager(pname, db, UseLocalMasterCache, ForceDropLocalMasterCache, BuildLocalMasterCache);
                    prj.InitializeWithDataLinksManager(plantdlm);
                    // Tombstone tracking is switched on for every full master project as soon as
                    // it is created.
                    EnlistTablesToTombstoneManagement(prj);
                    dlm = prj.DataLinksManager.GetPnPDatabase();
                }
                else
                    dlm = PnPDatabase.Open(db, UseLocalMasterCache, false, ForceDropLocalMasterCache, BuildLocalMasterCache);

                // A bare database entry stores null as its Project; that null is what the
                // full-request check above looks for.
                masterdata = new Tuple<Project, PnPDatabase>(prj, dlm);
                m_masterdlms[pname] = masterdata;
            }
            else
            {
                if (bRefreshSchema)
                {
                    NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_REFRESHING_METADATA, pname));
                    if (masterdata.Item2 != null)
                        masterdata.Item2.SynchronizeMetadata();
                }
                if (bRefresh)
                {
                    NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_REFRESHING_DATALINKS, pname));
                    if (masterdata.Item1 != null)
                        masterdata.Item1.DataLinksManager.RefreshLinkMap(-1);
                }
            }

            return masterdata;
        }

        /// <summary>
        /// Returns the part name the owning plant project gives this item's project, or an empty
        /// string when the item has no project or the project has no plant project.
        /// </summary>
        internal string GetProjectItemPartName(PnPProjectItem item)
        {
            Project proj = item.OwnerProject;
            if (proj == null)
                return String.Empty;
            PlantProject plantproj = proj.OwnerPlantProject;
            if (plantproj == null)
                return String.Empty;
            return plantproj.ProjectPartName(proj);
        }

        /// <summary>
        /// Returns the RowGuid of the drawings-table row whose id equals the item's Id, or null
        /// when any link in the chain (project, data links manager, database, row) is missing.
        /// </summary>
        private Guid? GetSystemGuidForProjectItem(PnPProjectItem pitem)
        {
            Project prj = pitem.OwnerProject;
            if (prj == null)
                return null;
            DataLinksManager dlm = prj.DataLinksManager;
            if (dlm == null)
                return null;
            PnPDatabase db = dlm.GetPnPDatabase();
            if (db == null)
                return null;
            PnPRow row = db.Tables[PnPDrawings].Rows.Find(pitem.Id);
            if (row != null)
            {
                return row.RowGuid;
            }
            return null;
        }

        /// <summary>
        /// Accepts or rejects pending changes for a single row only, leaving other pending rows in
        /// the database untouched.
        /// </summary>
        private void CommitRow(PnPDatabase db, int rowid)
        {
            PnPRowIdArray changedRows = new PnPRowIdArray();
            changedRows.AddLast(rowid);
            db.AcceptChanges(changedRows);
        }

        private void RollbackRow(PnPDatabase db, int rowid)
        {
            PnPRowIdArray changedRows = new PnPRowIdArray();
            changedRows.AddLast(rowid);
            db.RejectChanges(changedRows);
        }

        /// <summary>
        /// Turns on tombstone tracking once per database: the CreatingTombstones flag stops a
        /// second call from adding tracking again.
        /// </summary>
        private void EnlistTablesToTombstoneManagement(Project prj)
        {
            PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
            if (db.CreatingTombstones == false)
            {
                db.CreatingTombstones = true;
                // Tracked tables are the drawings table, the project's metadata tables and its
                // sync-file tables; the changes are then accepted so tracking is in effect right
                // away.
                db.AddTableTombstoneTracking(PnPDrawings);
                EnlistTablesToTombstoneManagement(db, MetadataTables(prj));
                EnlistTablesToTombstoneManagement(db, prj.TablesForSyncFile);
                db.AcceptChanges();
            }
        }

        /// <summary>
        /// Names not present in the database are skipped rather than causing an error.
        /// </summary>
        private void EnlistTablesToTombstoneManagement(PnPDatabase db, string[] coll)
        {
            foreach (string tablename in coll)
            {
                if (db.Tables.Contains(tablename))
                    db.AddTableTombstoneTracking(tablename);
            }
        }

        /// <summary>
        /// Drops and deletes the master database of each part; a null createdPartDbs means every
        /// part, otherwise only parts whose names are listed.
        /// </summary>
        private void DropMasterDbForProject(PlantProject project, StringCollection createdPartDbs)
        {
            foreach (Project prj in project.ProjectParts)
            {
                if (createdPartDbs == null || createdPartDbs.Contains(prj.PartName))
                {
                    string masterdbpath = GetMasterDatabaseLinkPath(prj.PartName, false);
                    if (System.IO.File.Exists(masterdbpath))
                    {
                        try
                        {
                            // The database is located through the link stored in the XML file; a
                            // failure to open or drop it is ignored.
                            using (PnPDatabase db = PnPDatabase.Open(PnPDatabaseLink.FromXmlFile(masterdbpath)))
                            {
                                db.Drop();
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // The link file is deleted in finally, so it is removed even when
                            // opening or dropping the database fails.
                            DeleteFileForced(masterdbpath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reconnects the database by disconnecting and connecting again.
        /// </summary>
        internal void InvalidateProjectDb(PnPDatabase db)
        {
            db.Disconnect();
            db.Connect();
        }

        /// <summary>
        /// Recursively adds the folder, each descendant folder and each non-folder item to
        /// guidsset, keyed by RowGuid with value false; keys already present are reset to false.
        /// </summary>
        private void CollectFolderItems(PnPProjectFolder folder, Dictionary<Guid, bool> guidsset)
        {
            if (folder == null)
                return;
            guidsset[folder.RowGuid] = false;
            foreach (PnPProjectItem subitem in folder.Children)
            {
                if (subitem is PnPProjectFolder)
                    CollectFolderItems(subitem as PnPProjectFolder, guidsset);
                else
                    guidsset[subitem.RowGuid] = false;
            }
        }

        /// <summary>
        /// Builds a root-first folder path by recursing to the parent before appending the current
        /// name. Example: folder B inside root folder A gives "A/B/"; recursion stops once
        /// GetFolder returns null.
        /// </summary>
        private void MakeFolderPath(Project prj, string fguid, StringBuilder txt)
        {
            PnPProjectFolder folder = prj.GetFolder(fguid);
            if (folder != null)
            {
                MakeFolderPath(prj, folder.Folder, txt);
                txt.Append(folder.Name);
                txt.Append("/");
            }
        }

        /// <summary>
        /// Picks the Vault file id to record as anchor: when MaxCkInVerNum differs from the file's
        /// Id, the file at that version is fetched and its Id used; if that lookup returns null the
        /// anchor stays -1.
        /// </summary>
        internal void SetAnchorVariableForPlantProject(PlantProject prj, DocFile anchor)
        {
            var vanchor = anchor as VaultDocFile;
            long anchorId = -1;
            if (vanchor.File.MaxCkInVerNum != vanchor.File.Id) // CkInVerNum only works when it is used on checked in files
            {
                var max = ServiceManager.DocumentService.GetFileByVersion(vanchor.File.MasterId, vanchor.File.MaxCkInVerNum);
                if (max != null)
                    anchorId = max.Id;
            }
            else
                anchorId = vanchor.File.Id;
            // The chosen id, including -1, is written to every part.
            SetAnchorVariableForPlantProject(prj, anchorId);
        }

        /// <summary>
        /// For each part, the anchor is set first in the master database and the timestamp it
        /// committed is then stamped on the local row, so both copies carry the same timestamp.
        /// </summary>
        internal void SetAnchorVariableForPlantProject(PlantProject prj, long fileId)
        {
            foreach (Project project in prj.ProjectParts)
            {
                // When the master value was already equal, ts comes back null and the local row is
                // written without a forced timestamp.
                long? ts = SetAnchorProjectVariable(project, project.PartName, true, fileId, null, true);
                try
                {
                    // A failure writing the local part is swallowed so the remaining parts are
                    // still processed.
                    SetAnchorProjectVariable(project, project.PartName, false, fileId, ts, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Upserts the anchor id in the project variables table and returns the committed row's
        /// timestamp, or null when nothing was committed. With bMaster the given project is swapped
        /// for the cached master part named by partname.
        /// </summary>
        internal long? SetAnchorProjectVariable(Project prj, string partname, bool bMaster, long anchorId, long? ts, bool bCommit)
        {
            if (prj == null)
                return null;

            if (bMaster)
                prj = GetMasterProjectPart(partname, false);
            PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
            PnPRow row = null;
            bool bTarget = false;
            if (db.Tables.Contains(PnPProjectVariables))
            {
                PnPTable tbl = db.Tables[PnPProjectVariables];
                // Only the first row whose name matches MetadataAnchorId is used.
                var rows = tbl.Select(String.Format("{0}={1}", PnPDatabase.ToSQLIdentifier(VarName), PnPDatabase.ToSQLLiteral(MetadataAnchorId)));
                if ((rows != null) && (rows.Length > 0))
                {
                    row = rows[0];
                    string val = row[VarValue] as string;
                    // The value is rewritten only when empty or textually different (ordinal
                    // compare). Example: stored "42" with anchorId 42 leaves bTarget false, so no
                    // commit happens and null is returned.
                    if (String.IsNullOrEmpty(val) || (String.Compare(val, anchorId.ToString(), StringComparison.Ordinal) != 0))
                    {
                        row[VarValue] = anchorId.ToString();
                        bTarget = true;
                    }
                }
                else
                {
                    // With no existing row, a new one is added and always counts as a change.
                    row = tbl.NewRow();
                    row[VarName] = MetadataAnchorId;
                    row[VarValue] = anchorId.ToString();
                    tbl.Rows.Add(row);
                    bTarget = true;
                }
                if (bTarget && ts.HasValue)
                {
                    // The edit is closed and reopened before SetTimestamp so the new timestamp is
                    // set in its own edit, as in SetFileIdsForProjectItemRow.
                    PnPTableRow trow = row as PnPTableRow;
                    if (trow != null)
                    {
                        trow.EndEdit();
                        trow.BeginEdit();
                        trow.SetTimestamp(ts.Value);
                    }
                }
            }
            // A missing variables table, an unchanged value or bCommit false all return null; the
            // returned timestamp is read after the commit.
            if ((row != null) && bCommit && bTarget)
            {
                CommitRow(row.Table.Database, row.RowId);
                return row.Timestamp;
            }
            return null;
        }

        /// <summary>
        /// Both read the named variable from the master part database by delegating to
        /// GetProjectVariable with bMaster true.
        /// </summary>
        internal long? GetAnchorProjectVariable(Project prj, string partname, bool bMaster)
        {
            return GetProjectVariable(prj, partname, MetadataAnchorId, true);
        }

        internal long? GetReplicatedProjectVariable(Project prj, string partname, bool bMaster)
        {
            return GetProjectVariable(prj, partname, Replicated, true);
        }

        /// <summary>
        /// Returns the first matching variable's value parsed as a long; a missing table, missing
        /// row, null value or non-numeric text all give null.
        /// </summary>
        internal long? GetProjectVariable(Project prj, string partname, string varname, bool bMaster)
        {
            if (prj == null)
                return null;

            if (bMaster)
                prj = GetMasterProjectPart(partname, false);
            PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
            PnPRow row = null;
            if (db.Tables.Contains(PnPProjectVariables))
            {
                PnPTable tbl = db.Tables[PnPProjectVariables];
                var rows = tbl.Select(String.Format("{0}={1}", PnPDatabase.ToSQLIdentifier(VarName), PnPDatabase.ToSQLLiteral(varname)));
                if ((rows != null) && (rows.Length > 0))
                {
                    row = rows[0];
                    try
                    {
                        return long.Parse((string)row[VarValue]);
                    }
                    catch
                    {
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decides whether the local metadata matches the Vault file: the file is first replaced by
        /// its latest checked-in version when its VerNum differs from MaxCkInVerNum.
        /// </summary>
        internal bool IsMetadataOnSite(PlantProject plantprj, VaultDocFile vfile)
        {
            Autodesk.Connectivity.WebServices.File file = vfile.File;

            if (file != null && file.VerNum != file.MaxCkInVerNum) // CkInVerNum only works when it is used on checked in files
                file = ServiceManager.DocumentService.GetFileByVersion(file.MasterId, file.MaxCkInVerNum);

            if (file == null)
            {
                // A null file answers true so the caller does not act on a missing lookup.
                return true; // it should not happen but to avoid wrong cloaking
            }

            // Only master parts flagged Replicated=1 and holding an anchor can make the result
            // false. Example: anchor 100 against a checked-in file Id 105 returns false; a part
            // with Replicated 0 or no anchor is passed over.
            foreach (Project prj in plantprj.ProjectParts)
            {
                long? replicated = GetProjectVariable(prj, prj.PartName, Replicated, true);
                if (replicated.HasValue && (replicated.Value == 1))
                {
                    long? anchor = GetAnchorProjectVariable(prj, prj.PartName, true);
                    if (anchor.HasValue)
                    {
                        if (anchor.Value != file.Id)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the anchor and replicated variable rows for deletion; no AcceptChanges is called
        /// here, so the deletions stay pending until the caller commits or rejects them.
        /// </summary>
        internal void RemoveProjectVariables(PnPDatabase db)
        {
            if (db.Tables.Contains(PnPProjectVariables))
            {
                PnPTable tbl = db.Tables[PnPProjectVariables];
                var rows = tbl.Select(String.Format("{0} in ({1},{2})", PnPDatabase.ToSQLIdentifier(VarName), PnPDatabase.ToSQLLiteral(MetadataAnchorId), PnPDatabase.ToSQLLiteral(Replicated)));
                if (rows != null)
                {
                    foreach (var row in rows)
                        row.Delete();
                }
            }
        }

        /// <summary>
        /// Reads the PLANTVAULTLOCALCACHE system variable as a boolean; a null value or any
        /// exception gives false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool UseLocalMasterCache
        {
            get
            {
                var rtn = false;
                try
                {
                    object systemVariable = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(VaultDocumentServer.PLANTVAULTLOCALCACHE);
                    if (systemVariable != null)
                    {
                        rtn = Convert.ToBoolean(systemVariable);
                    }
                }
                catch (System.Exception)
                {
                    rtn = false;
                }
                return rtn;
            }
            set
            {
                try
                {
                    // The setter writes 1 or 0 and silently ignores a failure, so the stored value
                    // may be unchanged afterwards.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(VaultDocumentServer.PLANTVAULTLOCALCACHE, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Backed by PLANTVAULTDROPLOCALCACHE with the same rules: null or an error reads as false,
        /// and a failed set is ignored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool ForceDropLocalMasterCache
        {
            get
            {
                var rtn = false;
                try
                {
                    object systemVariable = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(VaultDocumentServer.PLANTVAULTDROPLOCALCACHE);
                    if (systemVariable != null)
                    {
                        rtn = Convert.ToBoolean(systemVariable);
                    }
                }
                catch (System.Exception)
                {
                    rtn = false;
                }
                return rtn;
            }
            set
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(VaultDocumentServer.PLANTVAULTDROPLOCALCACHE, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Backed by PLANTVAULTBUILDLOCALCACHE; like the two flags above it is passed to the
        /// database open calls in GetMasterProjectPartData.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool BuildLocalMasterCache
        {
            get
            {
                var rtn = false;
                try
                {
                    object systemVariable = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(VaultDocumentServer.PLANTVAULTBUILDLOCALCACHE);
                    if (systemVariable != null)
                    {
                        rtn = Convert.ToBoolean(systemVariable);
                    }
                }
                catch (System.Exception)
                {
                    rtn = false;
                }
                return rtn;
            }
            set
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(VaultDocumentServer.PLANTVAULTBUILDLOCALCACHE, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Backed by PLANTVAULTCHECKINTIMEOUT; returns 30 when the variable is null or cannot be
        /// read or converted, and a failed set is ignored.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int CheckInTimeout
        {
            get
            {
                var rtn = 30;
                try
                {
                    object systemVariable = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(VaultDocumentServer.PLANTVAULTCHECKINTIMEOUT);
                    if (systemVariable != null)
                    {
                        rtn = Convert.ToInt32(systemVariable);
                    }
                }
                catch (System.Exception)
                {
                    rtn = 30;
                }
                return rtn;
            }
            set
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(VaultDocumentServer.PLANTVAULTCHECKINTIMEOUT, Convert.ToInt32(value));
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
