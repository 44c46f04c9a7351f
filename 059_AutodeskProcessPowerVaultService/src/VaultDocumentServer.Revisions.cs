/*
 * Provides the revision and version side of a Vault-backed document server: it lists the revision
 * definitions (revision schemes) available to files, asks Vault for the next revision numbers,
 * revises files, lists versions and revisions, and downloads a chosen version to disk. Most public
 * methods first check m_login and a permission set, then call the ServiceManager web services.
 * Service exceptions go to HandleError; if that returns, the method falls back to an empty array
 * or null. Methods come in pairs: one takes a PnPProjectFile, whose Vault master id is read from
 * the project item's VaultFileMasterId property, and the other takes a VaultDocFile that already
 * carries its Vault File. Latest-version lookups try m_fileCache before the document service and
 * always end on the latest checked-in version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.WindowsSupport;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Policies;
using Autodesk.ProcessPower.DataObjects.Specs;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerMgd;
using Autodesk.ProcessPower.PnIDRules;

using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Path = System.IO.Path;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        /// <summary>
        /// Builds the revision definitions from the behaviours assigned to the default file
        /// category; the definition whose behaviour assignment is Default is flagged IsDefault.
        /// </summary>
        public override DocRevDef[] GetRevisionDefinitions()
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            // -1 marks the category id as unresolved, so it is looked up once and kept in
            // m_fileCatId; if it is still -1 afterwards no category exists and an empty array is
            // returned, before any permission check.
            if (m_fileCatId == -1)
                m_fileCatId = GetDefaultFileCategory();
            
            if (m_fileCatId == -1)
                return new DocRevDef[0];

            ThrowIfNoPermissions(PermissionsToBrowse);

            try
            {
                // figure out the file cat, for each configured behaviour, map it to a revdef
                CatCfg cfg =
                    ServiceManager.CategoryService.GetCategoryConfigurationById(m_fileCatId,
                        new string[] {"RevisionScheme"});

                // Key is the behaviour id; the value records whether that behaviour is the
                // category's Default assignment. A behaviour id seen in two BhvCfg entries makes
                // Add throw, and that exception goes to HandleError.
                Dictionary<long, bool> bhvids = new Dictionary<long, bool>();
                foreach (BhvCfg bhvcfg in cfg.BhvCfgArray)
                {
                    foreach (Bhv bhv in bhvcfg.BhvArray)
                    {
                        // Unassigned behaviours are skipped, e.g. three behaviours with
                        // assignments None, Default and another type yield two keys, only one of
                        // them true.
                        if (bhv.AssignTyp != BehaviorAssignmentType.None)
                        {
                            bhvids.Add(bhv.Id, false);
                            if (bhv.AssignTyp == BehaviorAssignmentType.Default)
                            {
                                bhvids[bhv.Id] = true;
                            }
                        }
                    }
                }

                if (bhvids.Count > 0)
                {
                    // A single service call resolves every collected behaviour id to its revision
                    // definition.
                    RevDefInfo revdefs = ServiceManager.RevisionService.GetRevisionDefinitionInfoByIds(bhvids.Keys.ToArray());
                    List<DocRevDef> lrevdefs = new List<DocRevDef>();
                    foreach (RevDef def in revdefs.RevDefArray)
                    {
                        lrevdefs.Add(new VaultDocRevDef(def));
                        // The lookup expects each returned definition id to be one of the
                        // behaviour ids sent; an id not in the map would throw
                        // KeyNotFoundException.
                        if (bhvids[def.Id]) // behaviour was default
                            lrevdefs.Last().IsDefault = true;
                    }

                    return lrevdefs.ToArray();
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }
            
            return new DocRevDef[0];
        }

        /// <summary>
        /// Asks Vault for the next revision numbers the given scheme would allow for the project
        /// file's Vault master.
        /// </summary>
        public override string[] GetNextFileRevisionNumber(PnPProjectFile pfile, DocRevDef revdef)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            // A missing property gives the default -1, which means the project item is not linked
            // to a Vault file.
            long masterid = GetLongProjectItemProperty(pfile, GetProjectItemPartName(pfile),
                false, VaultFileMasterId, -1);

            if (masterid < 0)
                throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotFile);

            VaultDocRevDef vrevdef = revdef as VaultDocRevDef;

            if (vrevdef == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            try
            {
                RevNumInfo[] revs = ServiceManager.RevisionService.
                    GetNextRevisionNumbersByMasterIds(new long[] { masterid },
                                                      new long[] { vrevdef.RevDef.Id });
                // Only one master id is sent, so the answer is the first entry; Items holds the
                // candidate revision strings.
                return revs[0].Items;
            }
            catch(Exception e)
            {
                HandleError(e);
            }

            return new string[0];
        }

        /// <summary>
        /// Same query as the project-file overload, but the master id comes from the VaultDocFile's
        /// own File rather than from a project property.
        /// </summary>
        public string[] GetNextFileRevisionNumber(DocFile docfile, DocRevDef revdef)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFile vfile = docfile as VaultDocFile;
            if (vfile == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            VaultDocRevDef vrevdef = revdef as VaultDocRevDef;

            if (vrevdef == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            try
            {
                RevNumInfo[] revs = ServiceManager.RevisionService.
                    GetNextRevisionNumbersByMasterIds(new long[] { vfile.File.MasterId }, 
                                                      new long[] { vrevdef.RevDef.Id });
                return revs[0].Items;
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return new string[0];
        }

        /// <summary>
        /// Gives new revision definitions and numbers to a batch of project files, then writes the
        /// resulting Vault file ids back into both the master project part and the local project
        /// and restores each file's associations. pfiles, revdefs and revnumbers are treated as
        /// parallel arrays.
        /// </summary>
        public override void ReviseDocFiles(PnPProjectFile[] pfiles, 
                                   DocRevDef[] revdefs,
                                   string[] revnumbers,
                                   string comments)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocumentServiceServerNotLoggedIn);
            }

            // An empty batch is a no-op and takes no lock.
            if (pfiles.Length == 0)
                return;

            string partname = pfiles[0].OwnerProject.PartName;
            // All files must belong to projects with the same part name (ordinal, case-sensitive
            // compare), because one transaction lock is taken for that single part name.
            if (pfiles.Any(t => string.Compare(t.OwnerProject.PartName, partname, StringComparison.Ordinal) != 0))
            {
                throw new DocumentServiceException(ErrorCode.DocumentServiceMixedPartNames);
            }

            PlantProject plantProject = pfiles[0].OwnerProject != null ? pfiles[0].OwnerProject.OwnerPlantProject : null;
            // No alternate source name is recorded in the file ids written below.
            const string altsrcname = null;

            // Permissions are checked before the transaction lock is taken, so a refusal never
            // holds the lock.
            ThrowIfNoPermissions(PermissionsToRevise);

            // lock the transaction
            using (new TransactionLock(plantProject, this, partname, "ReviseDocFiles"))
            {
                try
                {
                    // build a list of associations now
                    List<ProjectFileAssociation[]> oldasslists = new List<ProjectFileAssociation[]>();
                    List<long> fids = new List<long>();
                    // Builds fids and oldasslists in the same order as pfiles; the index i links
                    // them to pfiles and xfileids later.
                    foreach (PnPProjectFile pf in pfiles)
                    {
                        VaultDocVersion ver = GetLatestDocumentVersion(pf) as VaultDocVersion;
                        File file = ver.File;
                        // The revision applies to the latest checked-in version: if the newest
                        // version is not checked in (e.g. VerNum 5, MaxCkInVerNum 4), the file for
                        // version 4 is fetched and its id used.
                        if (file.VerNum != file.MaxCkInVerNum)
                        {
                            file = ServiceManager.DocumentService.GetFileByVersion(file.MasterId, file.MaxCkInVerNum);
                        }
                        fids.Add(file.Id);
                        // Associations are captured from the pre-revision version so they can be
                        // reapplied to the same project file after Vault creates the new file.
                        oldasslists.Add(GetAssociations(pf, ver));
                    }

                    // revision defs
                    List<long> rids = new List<long>();
                    // Each definition must be a VaultDocRevDef; one wrong type aborts the whole
                    // batch before anything is sent to Vault.
                    foreach (DocRevDef rd in revdefs)
                    {
                        VaultDocRevDef rdef = rd as VaultDocRevDef;
                        if (rdef == null)
                        {
                            throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);
                        }
                        rids.Add(rdef.RevDef.Id);
                    }

                    // Returns the new Vault files; they are matched to pfiles by index below, so
                    // the result order is taken to follow fids.
                    File[] xfileids = ServiceManager.DocumentServiceExtensions.
                        UpdateRevisionDefinitionAndNumbers(fids.ToArray(),
                                                           rids.ToArray(),
                                                           revnumbers.ToArray(), 
                                                           comments);

                    for (int i = 0; i < pfiles.Length; ++i)
                    {
                        PnPProjectFile pfile = pfiles[i];
                        string partName = GetProjectItemPartName(pfile);

                        // The master project part's copy of the item is updated first so its
                        // PnPTimestamp can be read and then passed to the local item's update.
                        PnPProjectFile mpfile = GetMasterProjectPart(GetProjectItemPartName(pfile), false).
                            FindProjectItem(pfile.Guid) as PnPProjectFile;
                        // xfileids[i] is the new file produced for pfiles[i], matched by position.
                        File file = xfileids[i];
                        SetFileIdsForProjectItem(mpfile, partName, file.MasterId, file.Id, 
                                                 altsrcname, CheckOutState.CheckedIn,
                                                 file.Cloaked, true, true);

                        long propTimestamp = Convert.ToInt64(GetProjectItemProperty(mpfile, partName,
                                                            true, "PnPTimestamp"));
                        SetFileIdsForProjectItem(pfile, partName, file.MasterId, file.Id, altsrcname,
                                                 CheckOutState.CheckedIn, file.Cloaked, propTimestamp,
                                                 false, true);

                        // Reapplies the associations captured before revising, using the revision
                        // comments.
                        SetAssociations(pfile, oldasslists[i], comments);
                    }

                }
                catch (Exception e)
                {
                    HandleError(e, ErrorCode.DocumentServiceMixedPartNames);
                }
            }
        }

        /// <summary>
        /// DocFile overload: sends the files' current ids as they are, with no transaction lock, no
        /// latest checked-in lookup and no project or association updates.
        /// </summary>
        public void ReviseDocFiles(DocFile[] docfiles, 
                                   DocRevDef[] revdefs,
                                   string[] revnumbers,
                                   string comments)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException(ErrorCode.DocumentServiceServerNotLoggedIn);
            }

            ThrowIfNoPermissions(PermissionsToRevise);

            try
            {
                List<Int64> fids = new List<long>();
                foreach (DocFile docfile in docfiles)
                {
                    VaultDocFile vfile = docfile as VaultDocFile;
                    if (vfile == null)
                    {
                        throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);
                    }
                    fids.Add(vfile.File.Id);
                }

                List<Int64> rids = new List<long>();
                foreach (DocRevDef rd in revdefs)
                {
                    VaultDocRevDef rdef = rd as VaultDocRevDef;
                    if (rdef == null)
                    {
                        throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);
                    }
                    rids.Add(rdef.RevDef.Id);
                }

                ServiceManager.DocumentServiceExtensions.
                    UpdateRevisionDefinitionAndNumbers(fids.ToArray(), rids.ToArray(),
                    revnumbers.ToArray(), comments);
            }
            catch(Exception e)
            {
                HandleError(e, ErrorCode.DocumentServiceMixedPartNames);
            }
        }

        /// <summary>
        /// Revisions are derived from the full version list of the item's Vault master.
        /// </summary>
        public override DocRevision[] SelectDocumentRevisions(PnPProjectFile item, bool bReleased)
        {
            DocVersion[] vers = SelectDocumentVersions(item);
            return CollectRevisions(vers, bReleased);
        }

        public DocRevision[] SelectDocumentRevisions(DocFile docitem, bool bReleased)
        {
            DocVersion[] vers = SelectDocumentVersions(docitem);
            // A null version list (master id below zero, or a handled error) yields an empty array
            // instead of failing.
            if (vers == null)
                return new DocRevision[0];
            return CollectRevisions(vers, bReleased);
        }

        /// <summary>
        /// Keeps a version when its file is the last file of its revision (FileRev.MaxFileId) or,
        /// when bReleased is true, the revision's MaxConsumeFileId. With bReleased a revision whose
        /// two ids differ can therefore add two entries.
        /// </summary>
        internal DocRevision[] CollectRevisions(DocVersion[] vers, bool bReleased)
        {
            List<DocRevision> revs = new List<DocRevision>();
            foreach (DocVersion ver in vers)
            {
                VaultDocVersion vver = ver as VaultDocVersion;
                if (bReleased && vver.File.Id == vver.File.FileRev.MaxConsumeFileId)
                {
                    revs.Add(new VaultDocRevision(vver));
                }
                else if (vver.File.Id == vver.File.FileRev.MaxFileId)
                {
                    revs.Add(new VaultDocRevision(vver));
                }
            }
            return revs.ToArray();
        }

        /// <summary>
        /// Lists every Vault version of the master file linked to a project item, each wrapped as a
        /// VaultDocVersion.
        /// </summary>
        public DocVersion[] SelectDocumentVersions(PnPProjectFile projectItem)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            long masterid = GetLongProjectItemProperty(projectItem, GetProjectItemPartName(projectItem), 
                                false, VaultFileMasterId, -1);

            // An unlinked project item is an error here, unlike the DocFile overload, which
            // returns null.
            if (masterid < 0)
                throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotFile);

            try
            {
                File[] files = ServiceManager.DocumentService.GetFilesByMasterId(masterid);
                // A null answer from the service becomes an empty array.
                VaultDocVersion[] versions = new VaultDocVersion[files == null ? 0 : files.Length];
                for (int i = 0; i < versions.Length; ++i)
                    versions[i] = MakeVaultDocVersion(files[i]);

                return versions;
            }
            catch(Exception e)
            {
                HandleError(e);
            }

            // Reached only when HandleError returns instead of throwing.
            return null;
        }


        /// <summary>
        /// Lists every Vault version of the master that the VaultDocFile points to.
        /// </summary>
        public DocVersion[] SelectDocumentVersions(DocFile docitem)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFile vfile = docitem as VaultDocFile;
            if (vfile == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            try
            {
                long masterid = vfile.File.MasterId;
                // A negative master id gives null rather than an exception;
                // SelectDocumentRevisions(DocFile) turns that into an empty array.
                if (masterid < 0)
                    return null;

                File[] files = ServiceManager.DocumentService.GetFilesByMasterId(masterid);
                VaultDocVersion[] versions = new VaultDocVersion[files == null ? 0 : files.Length];
                for (int i = 0; i < versions.Length; ++i)
                    versions[i] = MakeVaultDocVersion(files[i]);

                return versions;
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return null;
        }

        /// <summary>
        /// Returns the latest checked-in version of the project item's Vault file. The cache is
        /// tried first, the document service second, and a service result is added to the cache.
        /// </summary>
        public DocVersion GetLatestDocumentVersion(PnPProjectFile projectItem)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            long masterid = GetLongProjectItemProperty(projectItem, GetProjectItemPartName(projectItem),
                                false, VaultFileMasterId, -1);

            if (masterid < 0)
                throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotFile);

            try
            {
                // The Timer scope wraps the whole lookup, including cache and service calls.
                using (new Timer("GetLatestDocumentVersionByProjectItem (" + projectItem.Name + ")"))
                {
                    File file = null;
                    // The cache is consulted only once Built is true; until then every lookup goes
                    // to the service.
                    if (m_fileCache != null && m_fileCache.Built)
                    {
                        file = m_fileCache.GetLatestFileByMasterId(masterid);
                        // Some vault operations only deal with the latest version (not the latest checked-in version)
                        if (file != null && file.VerNum != file.MaxCkInVerNum)
                            file = ServiceManager.DocumentService.GetFileByVersion(masterid, file.MaxCkInVerNum);
                    }

                    // Cache miss: the service result is added to the cache whenever a cache object
                    // exists, even if it is not yet built.
                    if (file == null)
                    {
                        file = ServiceManager.DocumentService.GetLatestFileByMasterId(masterid);
                        if (file != null && m_fileCache != null)
                        {
                            m_fileCache.AddLatestFileByMasterId(file);
                        }
                    }

                    return MakeVaultDocVersion(file);
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return null;
        }

        /// <summary>
        /// Wraps the file the VaultDocFile already holds, with no login or permission check and no
        /// service call, so it may not be the latest version.
        /// </summary>
        internal DocVersion GetDocumentVersion(DocItem docitem)
        {
            VaultDocFile vfile = docitem as VaultDocFile;
            if (vfile == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            return MakeVaultDocVersion(vfile.File);
        }


        /// <summary>
        /// Returns the latest checked-in version for a VaultDocFile; unlike the project-file
        /// overload, a service result here is not added to the cache.
        /// </summary>
        public override DocVersion GetLatestDocumentVersion(DocItem docitem)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFile vfile = docitem as VaultDocFile;
            if (vfile == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            try
            {
                using (new Timer("GetLatestDocumentVersionByDocItem (" + docitem.Name + ")"))
                {
                    long masterid = vfile.File.MasterId;
                    // A file with no Vault master gets a version wrapped around a dummy file
                    // instead of an error.
                    if (masterid < 0)
                        return MakeVaultDocVersion(MakeDummyFile());

                    File file = null;
                    if (m_fileCache != null && m_fileCache.Built)
                    {
                        file = m_fileCache.GetLatestFileByMasterId(masterid);
                        // Some vault operations only deal with the latest version (not the latest checked-in version)
                        if (file != null && file.VerNum != file.MaxCkInVerNum)
                            file = ServiceManager.DocumentService.GetFileByVersion(masterid, file.MaxCkInVerNum);
                    }

                    if (file == null)
                        file = ServiceManager.DocumentService.GetLatestFileByMasterId(masterid);

                    return MakeVaultDocVersion(file);
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            return null;
        }

        /// <summary>
        /// Public entry point that adds the browse permission check and never forces a sync.
        /// </summary>
        public void DownloadDocVersion(PnPProjectFile projectFile, DocVersion ver, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bSync, bool bUpdateWriteTime)
        {
            conflicts = null;

            ThrowIfNoPermissions(PermissionsToBrowse);

            DownloadDocVersion(projectFile, ver, syncHandler, out conflicts, bSync, false, bUpdateWriteTime);
        }

        /// <summary>
        /// Confirms that the requested version belongs to the same Vault master as the project item
        /// before downloading it.
        /// </summary>
        internal void DownloadDocVersion(PnPProjectFile projectFile, DocVersion ver, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bSync, bool bForceSync, bool bUpdateWriteTime)
        {
            conflicts = null;

            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            try
            {
                long masterid = GetLongProjectItemProperty(projectFile, GetProjectItemPartName(projectFile),
                                false, VaultFileMasterId, -1);

                if (masterid < 0)
                    throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotFile);

                VaultDocVersion vver = ver as VaultDocVersion;
                // A version from a different master, or of a type other than VaultDocVersion, is
                // rejected as not a version of this document.
                if (vver == null || vver.File.MasterId != masterid)
                {
                    throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotVersion);
                }
                DownloadVaultFile(projectFile, vver.File, syncHandler, out conflicts, bSync, bForceSync, bUpdateWriteTime);
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception e)
            {
                HandleError(e);
            }
        }

        /// <summary>
        /// Downloads one Vault file into the project's folder and hands the bytes to the handler
        /// for the project item's type, together with the item's checkout state.
        /// </summary>
        internal void DownloadVaultFile(PnPProjectFile projectFile, File file, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bSync, bool bForceSync, bool bUpdateWriteTime)
        {
            conflicts = null;

            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            try
            {
                long masterid = GetLongProjectItemProperty(projectFile, GetProjectItemPartName(projectFile),
                                false, VaultFileMasterId, -1);

                if (masterid < 0)
                    throw new DocumentServiceException(ErrorCode.DocumentServiceDocNotFile);

                // The local path is the project XML file's directory joined with the item's
                // relative file name.
                string localpath = Path.Combine(Path.GetDirectoryName(projectFile.OwnerProject.ProjectXmlFile), 
                                                projectFile.RelativeFileName);

                ByteArray bytes = new ByteArray();
                DownloadFile(file, out bytes, localpath);

                string msg = $"fileid = {file.Id}; checkSum = {file.Cksum}; requested {file.FileSize} bytes, " +
                             $"downloaded {(bytes.Bytes == null ? 0 : bytes.Bytes.Length)} bytes";
                WriteLog(msg);

                CheckOutState state = CheckedOutByMe(projectFile) ? 
                    CheckOutState.CheckedOutToMe : CheckOutState.CheckedIn;

                // Dispatch by item type; an item of another type is downloaded and logged but not
                // passed to any handler.
                if (projectFile is PnPProjectDrawing)
                {
                    // The drawing handler is told whether the downloaded file is the master's
                    // latest version (latest, not latest checked-in) by comparing file ids.
                    File latestFile = ServiceManager.DocumentService.GetLatestFileByMasterId(masterid);
                    DownloadAndSyncDrawing(projectFile as PnPProjectDrawing, bytes, file, syncHandler, out conflicts, 
                        state, bSync, bForceSync, bUpdateWriteTime, latestFile.Id == file.Id);
                }
                else if (projectFile is PnPProjectMiscItem)
                {
                    DownloadFile(projectFile as PnPProjectMiscItem, bytes, file, state, bUpdateWriteTime);
                }
                else if (projectFile is PnPProjectSpecItem)
                {
                    DownloadSpecFile(projectFile as PnPProjectSpecItem, bytes, file, state, bUpdateWriteTime);
                }
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception e)
            {
                HandleError(e);
            }
        }

        /// <summary>
        /// Downloads a version to any local path, then sets the file's write and creation times to
        /// the Vault modification and creation dates.
        /// </summary>
        public override void DownloadDocVersion(DocFile docfile, DocVersion ver, string localpath)
        {
            if (m_login == null)
            {
                throw new DocumentServiceException
                    (ErrorCode.DocumentServiceServerNotLoggedIn, null);
            }

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocVersion vver = ver as VaultDocVersion;
            if (vver == null)
                throw new DocumentServiceException(ErrorCode.DocumentServiceInvalidDoc);

            try
            {
                DownloadFile(vver.File, localpath);

                SetLastWriteTimeForced(localpath, vver.File.ModDate);
                SetFileCreationTimeForced(localpath, vver.File.CreateDate);
            }
            catch (DocumentServiceException)
            {
                throw;
            }
            catch (Exception e)
            {
                HandleError(e);
            }
        }

        /// <summary>
        /// Resolves a Vault path to a file and downloads its latest checked-in version to dest; an
        /// unknown path does nothing, and the login check happens in the methods it calls.
        /// </summary>
        public void DownloadLatestDocVersion(string docpath, string dest)
        {
            ThrowIfNoPermissions(PermissionsToBrowse);

            DocFile df = GetDocFile(docpath);
            if (df != null)
            {
                DocVersion dv = GetLatestDocumentVersion(df);
                DownloadDocVersion(df, dv, dest);
            }
        }
    }
}
