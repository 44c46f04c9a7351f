/*
 * Adds P&ID-specific file synchronisation and data upkeep to PnIdProject. It compares local
 * project folders with the document server to list changed files, and it adds report folders to
 * the upload list. It refreshes external acquisition values for pipe line groups and signal line
 * groups, storing each group's row timestamp in a drawing dictionary so that unchanged groups can
 * be skipped next time. Before a drawing is removed it disconnects the off-page connectors on that
 * drawing's lines. It also lists drawings linked through connector pairs and widens the row sets
 * of data-link drawing events to include affected groups and partner connectors. Most steps
 * swallow exceptions and fall back to a default result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnIDObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// PnIdProject inherits Autodesk.ProcessPower.ProjectManager.Project
    /// and represents a P&ID project.
    /// This object is created while opening or creating project.
    /// </summary>
    public partial class PnIdProject : Project
    {
        /// <summary>
        /// Compares one folder, given relative to the project folder, between disk and the document
        /// server, adds the differences to changes, then recurses into every subfolder found on
        /// either side. Local names are matched whole against pattern by GetFiles, while server
        /// files are matched only on their extension through wcMatchEx.
        /// </summary>
        private void CollectFilesRecursive(String relativePath, String pattern, ChangedFiles changes, CollectChangedSettingFilesSetting setting)
        {
            List<String> localfiles = new List<String>();      //file name list
            HashSet<String> localdirs = new HashSet<String>(); //sub folder name list
            // Absolute local path for this level; when it does not exist, only the server side is
            // compared.
            String pnpdir = Path.Combine(this.OwnerPlantProject.ProjectFolderPath, relativePath);
            //collect local files
            if (System.IO.Directory.Exists(pnpdir))
            {
                localfiles = CollectLocalFiles(pnpdir, pattern);
                // A failure while listing subfolders is ignored, so only server-side subfolders
                // are recursed from this level; the local files already collected are kept.
                try
                {
                    DirectoryInfo pnpfolder = new DirectoryInfo(pnpdir);
                    DirectoryInfo[] pnpsubdir = pnpfolder.GetDirectories();
                    foreach (DirectoryInfo dir in pnpsubdir)
                    {
                        localdirs.Add(dir.Name);
                    }
                }
                catch { }
            }

            //collect server files
            DocumentServer pnpserver = this.OwnerPlantProject.DocumentService;
            List<DocFile> serverfiles = new List<DocFile>();
            // A null folder means the server has nothing at this path; serverfiles stays empty and
            // the null folder is still passed to CollectChangedFiles below.
            DocFolder pnpfolder2 = pnpserver.GetDocFolder(relativePath);
            if (pnpfolder2 != null)
            {
                DocItem[] items = pnpserver.GetDocItems(pnpfolder2);
                foreach (DocItem item in items)
                {
                    DocFile file = item as DocFile;
                    if (file != null)
                    {
                        if (PnPCommonUtilsDbxMgd.wcMatchEx(Path.GetExtension(file.Name), pattern, true))
                        {
                            serverfiles.Add(file);
                        }
                    }
                    else
                    {
                        DocFolder folder = item as DocFolder;
                        if (folder != null)
                        {
                            // Folders that exist only on the server are added to the recursion set
                            // so their files are reported as missing locally; the hash set keeps
                            // each name once.
                            if (!localdirs.Contains(folder.Name))
                            {
                                localdirs.Add(folder.Name);
                            }
                        }
                    }
                }
            }

            //collect changed files
            if (localfiles.Count > 0 || serverfiles.Count > 0)
            {
                // The comparison runs only when at least one side has matching files, but
                // subfolders are recursed regardless.
                ChangedFiles pnpchanges = new ChangedFiles();
                StringCollection localstrfiles = new StringCollection();
                localstrfiles.AddRange(localfiles.ToArray());

                this.OwnerPlantProject.CollectChangedFiles(pnpfolder2, serverfiles.ToArray(), relativePath, localstrfiles, pnpchanges);
                // Files that exist only locally are reported only in schema-file mode.
                if (setting == CollectChangedSettingFilesSetting.CollectSchemaFile)
                {
                    foreach (ChangedFile item in pnpchanges.NoServerFiles)
                    {
                        changes.AddNoServerFile(item);
                    }
                }

                // Files missing locally are reported in every mode.
                foreach (ChangedFile item in pnpchanges.NoLocalFiles)
                {
                    changes.AddNoLocalFile(item);
                }
                // Updated files are split by which copy is newer. In CollectSchemaFile mode only
                // local-newer files are kept; in CollectAllFiles mode only server-newer ones are
                // kept. Any other setting adds no updated files. For example, a file checked in at
                // 10:00 and written locally at 10:05 is kept only in schema mode.
                foreach (ChangedFile item in pnpchanges.UpdatedFiles)
                {
                    bool localnewer = this.IsLocalFileNewer(Path.Combine(pnpdir, item.File.Name), item.File);
                    //P3464358 - Project files keep being updated and uploaded
                    //To avoid local newer file to list up.
                    if (localnewer && setting == CollectChangedSettingFilesSetting.CollectSchemaFile)
                        changes.AddUpdatedFile(item);
                    else if (!localnewer && setting == CollectChangedSettingFilesSetting.CollectAllFiles)
                        changes.AddUpdatedFile(item);
                }
            }

            //collect subdir changed files in recurse
            foreach (String subdir in localdirs)
            {
                // The path stays relative, so the server lookup and the local Combine both work at
                // the next level.
                String subpath = Path.Combine(relativePath, subdir);
                CollectFilesRecursive(subpath, pattern, changes, setting);
            }
        }

        /// <summary>
        /// Returns bare file names, without their folder, matched by pattern in dir only (not in
        /// subfolders). A missing folder or any listing error yields an empty list.
        /// </summary>
        private List<String> CollectLocalFiles(String dir, String pattern)
        {
            List<String> ret = new List<String>();
            if (System.IO.Directory.Exists(dir))
            {
                try
                {
                    DirectoryInfo pnpfolder2 = new DirectoryInfo(dir);
                    FileInfo[] files = pnpfolder2.GetFiles(pattern);
                    foreach (FileInfo file in files)
                        ret.Add(file.Name);
                }
                catch { }

            }
            return ret;
        }

        /// <summary>
        /// True when the server check-in time is earlier than or equal to the local last write
        /// time, so equal times count as local-newer. Errors return false. A missing local file
        /// gives a very early time from GetLastWriteTime rather than an exception, so it normally
        /// counts as older.
        /// </summary>
        private bool IsLocalFileNewer(String path, DocFile dFile)
        {
            try
            {
                DateTime lTime = System.IO.File.GetLastWriteTime(path);
                DateTime cTime = dFile.CheckedInTime;
                return (cTime.CompareTo(lTime) <= 0);
            }
            catch { return false; }
        }

        /// <summary>
        /// Extends the base upload list with every file, given as a full path, under the
        /// ReportFiles and Reports folders, but only when the PlantSyncReports system variable is
        /// non-zero. If reading or converting the variable fails, or the folder walk fails, the
        /// base list is returned as far as it got.
        /// </summary>
        public override List<String> CollectProjectFilesForDocUpload()
        {
            List<String> ret = base.CollectProjectFilesForDocUpload();

            try
            {
                int enableReports = Convert.ToInt32(Application.GetSystemVariable("PlantSyncReports"));
                if (enableReports != 0)
                {
                    // Maps folder names to file patterns; both folders take every file.
                    Dictionary<String, String> pnpreportsdirs = new Dictionary<String, String>();
                    pnpreportsdirs.Add("ReportFiles", "*");
                    pnpreportsdirs.Add("Reports", "*"); 
                    foreach (KeyValuePair<String, String> pair in pnpreportsdirs)
                    {
                        String dir = Path.Combine(this.OwnerPlantProject.ProjectFolderPath, pair.Key);
                        ret.AddRange(this.CollectLocalFilesRecursive(dir, pair.Value));
                    }

                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Depth-first walk returning full paths: first the files of dir, then the results of each
        /// subfolder in the order GetDirectories gives them. A folder that does not exist
        /// contributes nothing.
        /// </summary>
        private List<String> CollectLocalFilesRecursive(String dir, String pattern)
        {
            List<String> ret = new List<String>();
            if (System.IO.Directory.Exists(dir))
            {
                List<String> files = CollectLocalFiles(dir, pattern);
                foreach (String file in files)
                    ret.Add(Path.Combine(dir, file));
                // A failure while listing subfolders keeps the files of this level and drops only
                // the deeper ones.
                try
                {
                    DirectoryInfo pnpfolder = new DirectoryInfo(dir);
                    DirectoryInfo[] pnpsubdir = pnpfolder.GetDirectories();
                    foreach (DirectoryInfo subdir in pnpsubdir)
                    {
                        String subdirname = Path.Combine(dir, subdir.Name);
                        ret.AddRange(this.CollectLocalFilesRecursive(subdirname, pattern));
                    }
                }
                catch { }
            }
            return ret;
        }
        /// UpdateExternalAcquisitionValues
        /// <summary>
        /// Update the external acquisition values for this drawing if required
        /// </summary>
        public override bool UpdateExternalAcquisitionValues(Database dwg, StringCollection tblNames)
        {
            // The base overload that takes the drawing runs first, and its result is ignored. The
            // method returns false only when the drawing has no positive id; any exception
            // afterwards is swallowed and true is still returned.
            base.UpdateExternalAcquisitionValues(dwg, tblNames);
            bool retVal = true;
            try
            {
                int dwgId = this.DataLinksManager.GetDrawingId(dwg);
                if (dwgId <= 0)
                {
                    return false;
                }
                // The base update by drawing id runs before the group-level passes below, which
                // use the same id.
                base.UpdateExternalAcquisitionValues(dwgId, tblNames);

                //PCDT-51722 Warn - Project contains a circular logical reference:
                //Update the external acquisition values for pipe line group and signal line group if required
                this.UpdateExternalAcquisition(PipeLines, PipeLineGroup, PipeLineGroupRelationShip, PipeLine, PipeLineGroup, PIPELINEGROUPACQUISITIONDICT, dwg, dwgId);
                // Pipe line groups and signal line groups are handled independently, and their
                // results do not affect the return value.
                this.UpdateExternalAcquisition(SignalLines, SignalLineGroup, SignalLineGroupRelationShip, SignalLine, SignalLineGroup, SIGNALLINEGROUPACQUISITIONDICT, dwg, dwgId);
            }
            catch (System.Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Updates acquisition values for the groups that own lines in this drawing. Groups are
        /// skipped when their stored timestamp in dictName is not older than the row's current
        /// Timestamp. If the dictionary is missing, every group is updated. After a successful
        /// update, the new timestamps are written back so the next call can skip unchanged groups.
        /// Returns false when no group needed updating.
        /// </summary>
        private bool UpdateExternalAcquisition(string lineTabName, string groupTableName, string relName, string lineRole, string groupRole, string dictName,
             Database dwg, int dwgId)
        {
            bool retVal = false;
            PnPRowIdArray rowIdArrayAll = this.SelectLineGroups(lineTabName, groupTableName, relName, lineRole, groupRole, dwgId);
            if (rowIdArrayAll != null && rowIdArrayAll.Count > 0)
            {
                PnPRowIdArray groupRowIdArray = null;
                // A read-only pass; the Commit below only ends the transaction.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = dwg.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary namedObj = (DBDictionary)tr.GetObject(dwg.NamedObjectsDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    DBDictionary dict = null;
                    if (namedObj.Contains(dictName))
                    {
                        dict = (DBDictionary)tr.GetObject(namedObj.GetAt(dictName), OpenMode.ForRead);
                    }

                    if (dict == null)
                    {
                        // With no dictionary yet, nothing has been recorded, so every group counts
                        // as stale.
                        groupRowIdArray = rowIdArrayAll;
                    }
                    else
                    {
                        groupRowIdArray = new PnPRowIdArray();
                        PnPDatabase db = this.DataLinksManager.GetPnPDatabase();
                        // The base table supplies each group row's Timestamp. A null result leaves
                        // the list empty, so no update happens.
                        PnPRow[] rows = db.Tables[PnPDatabase.PnPBase].Select(null, rowIdArrayAll);
                        if (rows != null)
                        {
                            foreach (PnPRow row in rows)
                            {
                                String key = row.RowId.ToString();
                                // A group with no record, or with an empty record, is updated by
                                // default.
                                bool isOk = true;
                                if (dict.Contains(key))
                                {
                                    ObjectId xid = dict.GetAt(key);
                                    TypedValue[] tvArr = ((Xrecord)tr.GetObject(xid, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead)).Data.AsArray();
                                    if (tvArr != null && tvArr.Length != 0)
                                    {
                                        // The first typed value is the timestamp written by
                                        // UpdateDwgLineGroupAcquisitionSyncInfo. For example,
                                        // stored 100 with a row timestamp of 100 skips the group,
                                        // while a row timestamp of 105 includes it.
                                        isOk = Convert.ToInt64(tvArr[0].Value) < row.Timestamp;
                                    }
                                }
                                if (isOk) groupRowIdArray.AddLast(row.RowId);
                            }
                        }
                    }

                    tr.Commit();
                }
                if (groupRowIdArray != null && groupRowIdArray.Count > 0)
                {
                    // An empty string is passed for the third argument, and only the filtered
                    // group ids are sent.
                    retVal = base.UpdateExternalAcquisitionValues(dwgId, groupTableName, string.Empty, groupRowIdArray);
                    if (retVal)
                        this.UpdateDwgLineGroupAcquisitionSyncInfo(dwg, dictName, groupRowIdArray);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Finds the group rows related, through relName, to the lineTabName rows placed in the
        /// drawing, mapping lineRole to groupRole. Returns null, never an empty array, when the id
        /// is not positive, the drawing has no such lines, or no groups are related.
        /// </summary>
        private PnPRowIdArray SelectLineGroups(string lineTabName, string groupTableName, string relName, string lineRole, string groupRole, int dwgId)
        {
            if (dwgId > 0)
            {
                PnPRowIdArray rowIdArray = this.DataLinksManager.SelectAcPpRowIds(dwgId, lineTabName);
                if (rowIdArray != null && rowIdArray.Count > 0)
                {
                    int[] rids = this.DataLinksManager.GetPnPDatabase().RelationshipTypes[relName].FindRelatedRows(lineRole, rowIdArray, groupRole);
                    if (rids != null && rids.Length > 0)
                    {
                        PnPRowIdArray ids = new PnPRowIdArray();
                        foreach (int rid in rids)
                        {
                            ids.AddLast(rid);
                        }
                        return ids;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Records the current Timestamp of each given group row in a dictionary named dictName
        /// under the drawing's named objects dictionary. It creates the dictionary and the per-row
        /// Xrecords on first use, keyed by the row id as a string. Existing records are overwritten
        /// with a single Int64 value. Any exception is swallowed.
        /// </summary>
        internal void UpdateDwgLineGroupAcquisitionSyncInfo(Database dwg, String dictName, PnPRowIdArray rowids)
        {
            try
            {
                PnPDatabase db = this.DataLinksManager.GetPnPDatabase();
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = dwg.TransactionManager.StartOpenCloseTransaction())
                {
                    DBDictionary namedObj = (DBDictionary)tr.GetObject(dwg.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary dict = null;

                    #region create database dicctionary
                    if (!namedObj.Contains(dictName))
                    {
                        // The named objects dictionary was opened for read and must be upgraded
                        // before a new entry can be added.
                        namedObj.UpgradeOpen();
                        dict = new DBDictionary();
                        namedObj.SetAt(dictName, dict);
                        tr.AddNewlyCreatedDBObject(dict, true);
                    }
                    else
                    {
                        ObjectId dictId = namedObj.GetAt(dictName);
                        dict = (DBDictionary)tr.GetObject(dictId, OpenMode.ForWrite);
                    }
                    #endregion

                    foreach (PnPRow row in db.Tables[PnPDatabase.PnPBase].Select(null, rowids, false, false, false))
                    {
                        String key = row.RowId.ToString();
                        Int64 val = (Int64)row.Timestamp;
                        Xrecord xrec = null;
                        if (!dict.Contains(key))
                        {
                            xrec = new Xrecord();
                            dict.SetAt(key, xrec);
                            tr.AddNewlyCreatedDBObject(xrec, true);
                        }
                        else
                        {
                            ObjectId xid = dict.GetAt(key);
                            xrec = (Xrecord)tr.GetObject(xid, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                        }

                        // The value is stored under the Int64 DXF group code, matching the
                        // Convert.ToInt64 read in UpdateExternalAcquisition.
                        int code = Convert.ToInt32(DxfCode.Int64);
                        xrec.Data = new ResultBuffer(new TypedValue[] { new TypedValue(code, val), });
                    }
                    tr.Commit();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Looks up the drawing by id and records timestamps for all of its pipe line groups and
        /// signal line groups without updating any acquisition values. Nothing happens if the
        /// drawing cannot be found.
        /// </summary>
        internal void UpdateDwgLineGroupAcquisitionSyncInfo(int dwgid)
        {
            try
            {
                Database dwg = this.DataLinksManager.GetDrawing(dwgid);
                if (dwg == null)
                {
                    return;
                }

                PnPRowIdArray rowids = SelectLineGroups(PipeLines, PipeLineGroup, PipeLineGroupRelationShip, PipeLine, PipeLineGroup, dwgid);
                if (rowids != null && rowids.Count > 0)
                {
                    UpdateDwgLineGroupAcquisitionSyncInfo(dwg, PIPELINEGROUPACQUISITIONDICT, rowids);
                }

                rowids = SelectLineGroups(SignalLines, SignalLineGroup, SignalLineGroupRelationShip, SignalLine, SignalLineGroup, dwgid);
                if (rowids != null && rowids.Count > 0)
                {
                    UpdateDwgLineGroupAcquisitionSyncInfo(dwg, SIGNALLINEGROUPACQUISITIONDICT, rowids);
                }
            }
            catch (System.Exception)
            {
            }
        }

        #region Remove drawing file
        /// <summary>
        /// Before the base removal, every connected off-page connector on the drawing's lines is
        /// disconnected. Any exception in that step, including one from the drawing lookup, skips
        /// the remaining disconnections, but the base removal still runs and its result is
        /// returned.
        /// </summary>
        public override bool RemovePnPDrawingFile(String drawinguid)
        {
            try
            {
                PnPRowIdArray rids = this.GetOffpageConnectors(this.GetDwgFile(drawinguid));
                OffpageConnectionManager manager = new OffpageConnectionManager(this.DataLinksManager);
                foreach (int ppid in rids)
                {
                    if (manager.IsConnected(ppid))
                    {
                        manager.Disconnect(ppid);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return base.RemovePnPDrawingFile(drawinguid);
        }

        /// <summary>
        /// Collects the off-page connector rows related through LineOffPageConnector to each Lines
        /// row in the drawing. The Contains check keeps each connector once even when several lines
        /// share it.
        /// </summary>
        private PnPRowIdArray GetOffpageConnectors(PnPProjectDrawing dwg)
        {
            PnPRowIdArray rids = new PnPRowIdArray();
            foreach (int lineppid in this.DataLinksManager.SelectAcPpRowIds(dwg.Id, Lines))
            {
                foreach (int opcppid in this.DataLinksManager.GetRelatedRowIds(LineOffPageConnector, Line, lineppid, OffPageConnector))
                {
                    if (!rids.Contains(opcppid)) rids.AddLast(opcppid);
                }
            }
            return rids;
        }
        #endregion

        #region Line drawings - defined in righthand panel
        /// <summary>
        /// Extends the base list with the drawings reached through the off-page-like connectors in
        /// this drawing. This happens only for drawings that belong to this project. Each added
        /// entry is tagged "OPC", is not read-only or virtual, and has a timestamp of -1.
        /// </summary>
        public override List<Tuple<PnPProjectFile, String, Boolean, Boolean, Int64>> SelectRelatedProjectFiles(PnPProjectFile pfile, Database db)
        {
            List<Tuple<PnPProjectFile, String, Boolean, Boolean, Int64>> pinfos = base.SelectRelatedProjectFiles(pfile, db);

            //project file, Reference type, IsReadOnly, IsVirtual, timestamp
            PnPProjectDrawing mydwg = pfile as PnPProjectDrawing;
            if (mydwg == null) return pinfos;

            if (mydwg.OwnerProject == this)
            {
                // Used as a set of drawing ids; the bool values are never read.
                Dictionary<int, bool> dwgset = new Dictionary<int, bool>();
                PnPRowIdArray rids = this.DataLinksManager.SelectAcPpRowIds(mydwg.Id, OffPageLikeConnector);
                this.CollectRelatedDrawings(rids, dwgset);
                foreach (int dwgid in dwgset.Keys)
                {
                    PnPProjectFile rpfile = this.GetDwgFile(dwgid);
                    if (rpfile != null)
                    {
                        pinfos.Add(new Tuple<PnPProjectFile, String, Boolean, Boolean, Int64>(rpfile, "OPC", false, false, -1));
                    }
                }
            }
            return pinfos;
        }

        /// <summary>
        /// For each connector, the Connector1-to-Connector2 direction is tried first, and the
        /// reverse direction is tried only when the first finds no linked partner.
        /// </summary>
        internal void CollectRelatedDrawings(PnPRowIdArray rids, Dictionary<int, bool> dwgset)
        {
            foreach (int rid in rids)
            {
                if (!this.CollectOPCRelatedDrawings(rid, PnIdProject.Connector1, PnIdProject.Connector2, dwgset))
                {
                    this.CollectOPCRelatedDrawings(rid, PnIdProject.Connector2, PnIdProject.Connector1, dwgset);
                }
            }
        }

        /// <summary>
        /// Looks up the partner rows of the connector for the given roles. It succeeds only when a
        /// partner exists and the first partner has links, meaning it is placed in a drawing. It
        /// then adds the drawing id of every placed partner and returns true.
        /// </summary>
        private bool CollectOPCRelatedDrawings(int opcid, string conn1, string conn2, Dictionary<int, bool> dwgset)
        {
            PnPRowIdArray rids = this.DataLinksManager.GetRelatedRowIds(ConnectorsRelationship, conn1, opcid, conn2);
            if (rids.Count > 0 && this.DataLinksManager.HasLinks(rids.First.Value))
            {
                foreach (PpObjectId ppid in this.DataLinksManager.SelectAcPpObjectIds(rids))
                {
                    dwgset[ppid.DwgId] = false;
                }
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Handles data-link drawing events. After a synchronisation it records group timestamps
        /// and saves variables; since that event type is not one of the four checked below, the
        /// method then returns. For value and relationship events it widens e.RowIdsSet with
        /// related group rows and partner connectors, and it drops some connector rows.
        /// </summary>
        private void DataLinksManager_DrawingEventOccurred(object sender, DrawingEventArgs e)
        {
            #region AfterSynchronized
            if (e.Type == DrawingEventType.AfterSynchronized)
            {
                this.UpdateDwgLineGroupAcquisitionSyncInfo(e.DwgId);
                this.SaveVars(e.DwgId);
            }
            #endregion

            #region PnP value Changed
            if (!(e.Type == DrawingEventType.PnPValueChanged ||
                e.Type == DrawingEventType.PnPValueChanging ||
                e.Type == DrawingEventType.PnPRelationshipCreated ||
                e.Type == DrawingEventType.PnPRelationshipCreating))
            {
                return;
            }

            PnPDatabase db = this.DataLinksManager.GetPnPDatabase();
            List<int> rowIds2 = new List<int>();
            List<int> rowIds3 = new List<int>();
            PnPRowIdArray changedPipeLineIds = new PnPRowIdArray();//PipeLine
            PnPRowIdArray changedSignalLineIds = new PnPRowIdArray();//SignalLine
            PnPRowIdArray changedConnectorIds = new PnPRowIdArray();//OPC style

            // Only the keys, which are row ids, are read here.
            foreach (KeyValuePair<int, int> kvp in e.RowIdsSet)
            {
                int rowId = kvp.Key;

                String classname = string.Empty;
                // Rows that are deleted, or whose class name lookup fails, are skipped.
                try
                {
                    if (!db.IsRowDeleted(rowId))
                    {
                        classname = this.DataLinksManager.GetObjectClassname(rowId);
                    }
                }
                catch { }
                if (string.IsNullOrEmpty(classname))
                {
                    continue;
                }

                PnPTable tbl = db.Tables[classname];
                //PipeLine or SignalLine
                if (e.Type != DrawingEventType.PnPRelationshipCreated)
                {
                    if (tbl.IsKindOf(PipeLines))
                    {
                        changedPipeLineIds.AddLast(rowId);
                    }
                    else if (tbl.IsKindOf(SignalLines))
                    {
                        changedSignalLineIds.AddLast(rowId);
                    }
                }

                //OPCs
                if (e.Type == DrawingEventType.PnPValueChanging && tbl.IsKindOf(OffPageLikeConnector))
                {
                    PnPRow row = db.GetRow(rowId);
                    if (row != null && row.RowState == DataRowState.Modified)
                    {
                        PnPRelationship[] rels = db.RelationshipTypes[PnIdProject.ConnectorsRelationship].SelectHasRowId(rowId);
                        if (rels != null && rels.Length != 0)
                        {
                            PnPRelationship rel = rels[0];
                            if (rel.RelationshipState == DataRowState.Added)
                            {
                                int mpopid = rel[Connector1];
                                // The partner is whichever end of the relationship is not this
                                // row.
                                if (mpopid == rowId) mpopid = rel[Connector2];
                                row = db.GetRow(mpopid);
                                if (row != null && row.RowState != DataRowState.Unchanged)
                                {
                                    PpObjectIdArray ppids = this.DataLinksManager.FindAcPpObjectIds(mpopid);
                                    if (ppids != null && ppids.Count > 0)
                                    {
                                        PpObjectId ppid = ppids.First.Value;
                                        bool isValid = false;
                                        try
                                        {
                                            isValid = this.DataLinksManager.GetDrawing(ppid) != null;
                                        }
                                        catch { }
                                        if (isValid)
                                        {
                                            rowIds3.Add(rowId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (e.Type == DrawingEventType.PnPRelationshipCreating || e.Type == DrawingEventType.PnPRelationshipCreated)
                {
                    if (tbl.IsKindOf(OffPageLikeConnector))
                    {
                        changedConnectorIds.AddLast(rowId);
                    }
                }
            }
            //involved groups - PipeLine
            if (changedPipeLineIds.Count > 0)
            {
                // Gathers the groups of the changed pipe lines. During PnPValueChanging, a group
                // whose lines lie in two or more drawings is left out.
                int[] rids = db.RelationshipTypes[PipeLineGroupRelationShip].FindRelatedRows(PipeLine, changedPipeLineIds, PipeLineGroup);
                foreach (int rid in rids)
                {
                    if (e.Type == DrawingEventType.PnPValueChanging && this.DoesGroupContainLinesInOtherDrawing(rid))
                    {
                        //do nothing
                    }
                    else
                    {
                        rowIds2.Add(rid);
                    }
                }
            }
            //involved groups - SignalLine
            if (changedSignalLineIds.Count > 0)
            {
                int[] rids = db.RelationshipTypes[SignalLineGroupRelationShip].FindRelatedRows(SignalLine, changedSignalLineIds, SignalLineGroup);
                foreach (int rid in rids)
                {
                    if (e.Type == DrawingEventType.PnPValueChanging && this.DoesGroupContainLinesInOtherDrawing(rid))
                    {
                        //do nothing
                    }
                    else
                    {
                        rowIds2.Add(rid);
                    }
                }
            }
            //involved groups - OPC style
            if (changedConnectorIds.Count > 0)
            {
                // Gathers the partners of the changed connectors from both ends of the
                // relationship. During PnPRelationshipCreated every partner is added; for other
                // events only partners that have links are added.
                List<int> rids4 = new List<int>();
                PnPRelationshipType rel = db.RelationshipTypes[PnIdProject.ConnectorsRelationship];
                int[] rids40 = rel.FindRelatedRows(PnIdProject.Connector1, changedConnectorIds, PnIdProject.Connector2);
                rids4.AddRange(rids40);
                rids40 = rel.FindRelatedRows(PnIdProject.Connector2, changedConnectorIds, PnIdProject.Connector1);
                rids4.AddRange(rids40);
                foreach (int rid in rids4)
                {
                    if (e.Type == DrawingEventType.PnPRelationshipCreated ||
                        this.DataLinksManager.HasLinks(rid))
                    {
                        rowIds2.Add(rid);
                    }
                }
            }

            // Removals run before additions, so a row that is in both lists ends up in the set.
            foreach (int rid in rowIds3)
            {
                e.RowIdsSet.Remove(rid);
            }
            foreach (int rid in rowIds2)
            {
                // The indexer adds the row or overwrites its value, so a row that is already
                // present is not duplicated.
                e.RowIdsSet[rid] = 0;
            }
            #endregion
        }

        //Port from P2 - defect #3428666, M98,ProjectManager - SyncForProcess is setting Variables to Default. Save VARIABLES
        private void SaveVars(int dwgId)
        {
            // Copies the current values of two system variables into the drawing's PnP dictionary
            // once synchronisation has finished. Null values are skipped, and a missing drawing or
            // any error ends the method quietly.
            try
            {
                Database dwg = this.DataLinksManager.GetDrawing(dwgId);
                if (dwg == null) return;

                String varname = @"GENERALINSTRUMENTROTATE";
                Object varval = Application.GetSystemVariable(varname);
                if (varval != null)
                    PnPCommonUtilsDbxMgd.SetVarToPnPDictionary(dwg, varname, varval);

                //saving var[PLANTMLINEOVERRIDE] to pnp dictionary
                varname = "PLANTMLINEOVERRIDE";
                varval = Application.GetSystemVariable(varname);
                if (varval != null)
                    PnPCommonUtilsDbxMgd.SetVarToPnPDictionary(dwg, varname, varval);
            }
            catch { }
        }
        /// <summary>
        /// True when the group's line objects lie in at least two distinct drawings; objects with
        /// drawing id -1 are ignored. For example, ids -1, 4, 4, 9 set 4 first, then meet 9 and
        /// return true.
        /// </summary>
        private bool DoesGroupContainLinesInOtherDrawing(int groupId)
        {
            int dwgId = -1;
            LineGroupManager groupmgr = new LineGroupManager();
            if (groupmgr == null)
            {
                return false;
            }
            PpObjectIdArray idarray = groupmgr.LinePpIds(groupId);
            if (idarray != null && idarray.Count > 0)
            {
                foreach (PpObjectId ppid in idarray)
                {
                    int lineDwgId = ppid.DwgId;
                    if (lineDwgId != -1)
                    {
                        if (dwgId == -1)
                        {
                            dwgId = lineDwgId;
                        }
                        else if (lineDwgId != dwgId)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region M98Audit
        /// <summary>
        /// Runs the base audit first and stops unless it returns Okay. Tables are then audited in a
        /// fixed order until one reports a fix. Any exception gives SystemError. The result is
        /// DataCorruptionHasBeenFixedInDB when a table reported a fix, otherwise the base result.
        /// </summary>
        public override CompressAuditError Audit(bool bAutoCheckin, bool bShowProgress)
        {
            CompressAuditError ret = base.Audit(bAutoCheckin, bShowProgress);
            if (ret != CompressAuditError.Okay) return ret;

            bool bmod = false;

            try
            {
                PnPRowIdArray rowids = new PnPRowIdArray();
                bmod = this.AuditTable("EngineeringItems", rowids);
                // Once a table reports a change, the later tables in the list are not audited.
                if (!bmod) bmod = this.AuditTable(PnIdProject.DrawingsTableName, rowids);
                if (!bmod) bmod = this.AuditTable("NonEngineeringItems", rowids);
                if (!bmod) bmod = this.AuditTable("PipeLineGroup", rowids);
                if (!bmod) bmod = this.AuditTable("SignalLineGroup", rowids);
                // Any row ids left in the shared array after the checks are deleted, and those
                // deletions are accepted in the PnP database.
                if (rowids.Count > 0)
                {
                    PnPDatabase db = this.DataLinksManager.GetPnPDatabase();
                    db.DeleteRows(rowids);
                    db.AcceptChanges(rowids);
                }
            }
            catch (System.Exception)
            {
                return CompressAuditError.SystemError;
            }

            return (bmod ? CompressAuditError.DataCorruptionHasBeenFixedInDB : ret);
        }
        #endregion
    }
}
