using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault;
using Autodesk.DataManagement.Client.Framework.Vault.Forms.Connection;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.ConfigurationManagement;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPLogger;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.CacheManagement;
using Autodesk.ProcessPower.ProjectManager.DTO;
using Autodesk.ProcessPower.ProjectManager.DTO.Vault;
using Autodesk.ProcessPower.ProjectManager.DTO.Vault.ItemTypes;
using Autodesk.ProcessPower.ProjectManager.Sharepoint;
using Microsoft.Data.SqlClient;
using PlantProject = Autodesk.ProcessPower.ProjectManager.PlantProject;


using Autodesk.DataManagement.Client.Framework.Vault.Forms.Currency;
using Factory = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Factory;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using FilePathAbsolute = Autodesk.DataManagement.Client.Framework.Vault.Currency.FilePathAbsolute;
using File = Autodesk.Connectivity.WebServices.File;
using OpenSaveOption = Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings.OpenSaveOption;
using Autodesk.ProcessPower.ProjectManager.DTO.Xml.ItemTypes;
using WebServiceManager = Autodesk.Connectivity.WebServicesTools.WebServiceManager;
using Res = Autodesk.ProcessPower.ProjectManager.Res;
using Autodesk.ProcessPower.ProjectManager.Dgn;
using WSBlockingState = Autodesk.Connectivity.WebServices.BlockingState;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Reflection;
using Autodesk.ProcessPower.DataObjects.ProjectBuilder;

namespace Autodesk.ProcessPower.VaultService;

/// <summary>
/// The Autodesk.ProcessPower.VaultService.VaultDocumentServer supports access to files located in Autodesk Vault.
/// </summary>
public partial class VaultDocumentServer : Autodesk.ProcessPower.ProjectManager.DocumentServer, IDisposable
{
    /// <summary>
    /// Download the head version of files associated with a project.
    /// </summary>
    /// <param name="prj">The project owning the files.</param>
    /// <param name="guids">A collection of strings containing identifiers of elements within the project. For more information, see the Autodesk.ProcessPower.ProjectManager.PnPProjectItem.Guid class and associated classes. Additional work may be required if the project part owning the selected item is not the project predominant part.</param>
    /// <param name="bCreateFiles">A boolean value that directs the routine to create any necessary files if they do not exist. Use false to maintain the state of the files as-is.</param>
    /// <param name="syncHandler">A handler for synchronization messages.</param>
    /// <param name="conflicts">Conflicts, if any, resolved while performing the operation.</param>
    /// <remarks>
    /// <para>
    /// Calling the DownloadHeadRevision method causes obsolete files to be update within local storage current versions are available on the synchronization server.
    /// </para>
    /// <para>
    /// If this operation specifies a project other than the predominant project within its multipart collection, those files would be obsolete within the project part containing them.
    /// For example when specifying the file in the comments input to this routine, you might use the following statements to get the project path that owns the selected comments.
    /// </para>
    /// <example>This example illustrates the typical syntax of a statement calling this routine.
    /// For a VaultDocumentServer intialized using the name variable from the project guids compiled from the myFolder variable.
    /// <code>
    /// arrayList guids = new arrayList();
    /// 
    /// guids.Add( myFolder.Guid )
    /// 
    /// dServer.DownloadHeadRevision( (Project) ( ( myFolder.ParentProjectPart.IsMasterProjectPart ) ? ( myFolder.ParentProjectPart.ProjectPart ) : myFolder.ParentProjectPart.OwnerMasterProjectPart.ProjectPart  ) , guids, true, null, ref conflicts);
    /// 
    /// // The preceding code searched the files
    /// </code>
    /// </example>
    /// </remarks>
    public override void DownloadHeadRevision( Project prj, StringCollection guids, bool bCreateFiles, SyncHandler syncHandler, ref PnPSyncConflicts conflicts)
    {
        conflicts = null;

        if( m_login == null)
        {
            throw new DocumentServiceException(  ErrorCode.LogonDeniedException , null );
        }

        ThrowIfNoPermissions(PermissionsToBrowse);

        PlantProject owner = prj.OwnerPlantProject;

        string partName = prj.PartName;

        Project mPrj = null;

        List<Guid> ids = new List<Guid>();
        List<PnPProjectFile> nonProjectFiles = new List<Autodesk.ProcessPower.ProjectManager.PnPProjectFile>();
        foreach (string id in guids)
        {
            // find the secondary item if it exists, or the master item
            PnPProjectItem item = prj.GetProjectItem(id);

            // this item was in another project part
            if (item == null)
            {
                // The master part is fetched lazily, at most once per call, and only when some
                // guid is missing from this part. If it cannot be found, those guids are skipped
                // silently.
                if (mPrj == null)
                {
                    mPrj = GetMasterProjectPart(partName, false);
                }
                if (mPrj != null)
                    item = mPrj.GetProjectItem(id);
            }

            if (item != null)
            {
                ids.Add(item.RowGuid);

                // When the found item has no owning project XML file, the item is looked up again
                // in prj. Either way, non-drawings added as null are filtered out later by the "is
                // PnPProjectDrawing" test.
                if (item.OwnerProject != null && item.OwnerProject.ProjectXmlFile != null)
                {
                    nonProjectFiles.Add(item as PnPProjectFile);
                }
                else
                {
                    PnPProjectItem projectItem = prj.GetProjectItem(id);
                    if (projectItem != null)
                        nonProjectFiles.Add(projectItem as PnPProjectFile);
                }
            }
        }

        // Project items are synchronized first so the drawings' records are current before their
        // non-project associated files are downloaded.
        using (new Timer("DownloadProjectItemsHeadRevision"))
            DownloadProjectItemsHeadRevision(prj, false, bCreateFiles, ids, syncHandler, out conflicts, false);

        using (new Timer("DownloadNonProjectAssociatedFiles"))
        {
            // sync non-project models
            foreach (var file in nonProjectFiles)
            {
                if (file is PnPProjectDrawing)
                {
                    DownloadNonProjectAssociatedFiles(prj, file);
                }
            }
        }
    }

    /// <summary>
    /// Download the head version of files within a project folder.
    /// </summary>
    /// <param name="folder">The project folder.</param>
    /// <param name="bCreateFiles">A boolean value that directs the routine to create any necessary files if they do not exist. Use false to maintain the state of the files as-is.</param>
    /// <param name="syncHandler">A handler for synchronization messages.</param>
    /// <param name="conflicts">Conflicts, if any, resolved while performing the operation.</param>
    public void DownloadHeadRevision(PnPProjectFolder folder, bool bCreateFiles, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        conflicts = null;

        if (m_login == null)
        {
            throw new DocumentServiceException(ErrorCode.LogonDeniedException, null);
        }

        ThrowIfNoPermissions(PermissionsToBrowse);

        Project project = folder.OwnerProject;

        DownloadHeadRevision(project, folder.Guid, bCreateFiles, syncHandler, out conflicts);
    }

    /// <summary>
    /// Download the head version of files in a folder (identified by a folder guid)
    /// </summary>
    /// <param name="prj">The project owning just the folder.</param>
    /// <param name="guid">The guid of the folder to start downloading head version of files from</param>
    /// <param name="bCreateFiles">A boolean value that directs the routine to create any necessary files if they do not exist. Use false to maintain the state of the files as-is.</param>
    /// <param name="syncHandler">A handler for synchronization messages.</param>
    /// <param name="conflicts">Conflicts, if any, resolved while performing the operation.</param>
    public void DownloadHeadRevision(Project prj, string guid, bool bCreateFiles, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        conflicts = null;

        if (m_login == null)
        {
            throw new DocumentServiceException(ErrorCode.LogonDeniedException, null);
        }

        ThrowIfNoPermissions(PermissionsToBrowse);

        // Keys in a dictionary remove duplicates when a guid appears in both the workspace folder
        // and the master folder. The bool values are not read here.
        Dictionary<Guid, bool> ids = new Dictionary<Guid, bool>();

        // For workspace project, we need to download all items it has plus masterproject's files
        PnPProjectFolder fldr = prj.GetFolder(guid);
        CollectFolderItems(fldr, ids);

        PlantProject owner = prj.OwnerPlantProject;

        string partName = prj.PartName;

        // Passing true asks for the master part. The result and fldr are dereferenced without null
        // checks, so an unknown folder guid or a missing master part throws here.
        PnPProjectFolder fldr_master = GetMasterProjectPart(partName, true).GetFolder(fldr.Guid);
        CollectFolderItems(fldr_master, ids);

        List<Guid> ids_l = new List<Guid>();
        ids_l.AddRange(ids.Keys);

        using (new Timer("DownloadProjectItemsHeadRevision"))
            DownloadProjectItemsHeadRevision(prj, false, bCreateFiles, ids_l, syncHandler, out conflicts, false);

        using (new Timer("DownloadNonProjectAssociatedFiles"))
        {
            // sync non-project models
            foreach (var guidItem in ids_l)
            {
                PnPProjectItem item = prj.GetProjectItem(guidItem);
                if (item != null && item is PnPProjectDrawing)
                {
                    DownloadNonProjectAssociatedFiles(prj, (item as PnPProjectFile));
                }
            }
        }
    }

    /// <summary>
    /// Determines whether a file in the workspace is the same as the one on server
    /// </summary>
    /// <param name="pfile">A file in the workspace</param>
    /// <returns>true if the file is the same as the one on server, false otherwise</returns>
    public override bool IsLocalFileTheSame(PnPProjectFile pfile)
    {
        VaultDocFile serverDocFile = GetDocFile(pfile) as VaultDocFile;
        if (serverDocFile == null)
            return false;

        return HasVaultFileLocally(serverDocFile.File, LocalResolvedFilePath(pfile));
    }

    /// <summary>
    /// Determines whether the specified file (oundprao by a project) is the same as the one on the server (synchronization server).
    /// </summary>
    /// <param name="prj">The project owning the file.</param>
    /// <param name="fpath">A file path the specifies a file owned by the project.</param>
    /// <returns>
    /// Returns true of the local file is the same version as the one on the synchronization server.
    /// Returns false otherwise.
    /// </returns>
    public bool IsLocalFileTheSame(PlantProject prj, string fpath)
    {
        return IsLocalFileTheSame(prj, fpath, false);
    }

    internal bool IsLocalFileTheSame(PlantProject prj, string fpath, bool bRefresh)
    {
        VaultDocFile serverDocFile = GetDocFile(fpath, bRefresh) as VaultDocFile;
        if (serverDocFile == null)
            return false;

        // either associated client or server path; client path is used; so resolved later
        // fpath is relative path to project parts root
        string localpath = System.IO.Path.Combine(prj.ProjectFolderPath, fpath);
        return HasVaultFileLocally(serverDocFile.File, localpath);
    }

    public bool IsLocalFileTheSame(Autodesk.ProcessPower.ProjectManager.DocFile file, string fpath)
    {
        VaultDocFile serverDocFile = file as VaultDocFile;
        // No null check follows the cast. A DocFile that is not a VaultDocFile throws
        // NullReferenceException here rather than returning false.
        return HasVaultFileLocally(serverDocFile.File, fpath);
    }

    public bool IsLocalFileTheSameVersion(DocVersion docVersion, string fpath)
    {
        VaultDocVersion serverDocVer = docVersion as VaultDocVersion;
        return HasVaultFileLocally(serverDocVer.File, fpath);
    }

    /// <summary>
    /// Determines whether this object contains the head revision for the specified file locally.
    /// </summary>
    /// <param name="pfile">A file owned by some Project part.</param>
    /// <returns>
    /// Returns true if the local cache has the head revision for the specified file.
    /// Returns false otherwise.
    /// </returns>
    public override bool HaveHeadRevision(PnPProjectFile pfile)
    {
        VaultDocVersion srvVer = GetLatestDocumentVersion(pfile) as VaultDocVersion;
        // The && chain short-circuits: HaveHeadRevisionData is reached only when srvVer is
        // non-null, and the timestamp check only when the id check passes.
        return srvVer != null && HaveHeadRevisionData(pfile, srvVer) && HasVaultFileLocally(srvVer.File, LocalResolvedFilePath(pfile));
    }

    /// <summary>
    /// Determines whether this object contains the head revision for the specified file locally.
    /// </summary>
    /// <param name="pfile">A file owned by some Project part.</param>
    /// <returns>
    /// Returns true if the local cache has the head revision for the specified file.
    /// Returns false otherwise.
    /// </returns>
    public override bool HaveHeadRevisionData(PnPProjectFile pfile)
    {
        VaultDocVersion srvVer = GetLatestDocumentVersion(pfile) as VaultDocVersion;

        return srvVer != null && HaveHeadRevisionData(pfile, srvVer);
    }

    internal bool HaveHeadRevisionData(PnPProjectFile pfile, VaultDocVersion ver)
    {
        // ver is dereferenced without a null check. Callers must pass a non-null version;
        // HaveHeadRevision guards this with srvVer != null first.
        File f = ver.File;

        // A checked out file is always affirmed because head-revision on the server does not match
        // the version in progress, therefore, the caller cannot be interested in getting this
        // version of the file
        if (f.CheckedOut == false)
        {
            // -1 is the default when the item has no stored Vault file id. It never equals a real
            // server id, so such items fall through to the sync-id check.
            long localId = GetLongProjectItemProperty(pfile, this.GetProjectItemPartName(pfile), false, VaultDocumentServer.VaultFileId, -1);
            if (localId != f.Id)
            {
                // In this case, any local id is definitely not match to the vault's file id
                // Then check the sync id
                string localSyncId = GetProjectItemProperty(pfile, this.GetProjectItemPartName(pfile), true, VaultDocumentServer.VaultSyncId) as string;

                // Then also affirm if the syncid is the same, which means they are the same file, only version change
                return SyncIdsEqual(localSyncId, f.Id);
            }
        }
        return true;
    }

    /// <summary>
    /// Determines whether this object contains the head revision for the specified file locally.
    /// </summary>
    /// <param name="fpath">File path</param>
    /// <returns>
    /// Returns true if the local cache has the head revision for the specified file.
    /// Returns false otherwise.
    /// </returns>
    public bool HaveHeadRevision(string fpath)
    {
        VaultDocFile serverDocFile = GetDocFile(fpath) as VaultDocFile;
        if (serverDocFile == null)
            return false;

        return HasVaultFileLocally(serverDocFile.File, fpath);
    }

    public bool HaveHeadRevision(Autodesk.ProcessPower.ProjectManager.DocFile file, string fpath)
    {
        VaultDocVersion serverDocVer = GetLatestDocumentVersion(file) as VaultDocVersion;
        if (serverDocVer == null)
            return false;

        return HasVaultFileLocally(serverDocVer.File, fpath);
    }

    /// <summary>
    /// Indicates whether or not the specifc head revision on the synchronization server has been destroyed.
    /// </summary>
    /// <param name="pfile">A file owned by some PlantProject.</param>
    /// <returns>
    /// Returns true if the file has been destroyed.
    /// Returns false if the file has not been destroyed.
    /// </returns>
    public override bool IsHeadRevisionDeleted(PnPProjectFile pfile)
    {
        VaultDocVersion srvVer = GetLatestDocumentVersion(pfile) as VaultDocVersion;
        if (srvVer == null)
            return false;

        // The head revision counts as deleted only when its server file name ends in ".del". The
        // comparison is ordinal, so ".DEL" does not match.
        return srvVer.File.Name.EndsWith(".del", StringComparison.Ordinal);
    }

    /// <summary>
    /// Indicates whether or not the specifc head revision on the synchronization server has been destroyed.
    /// </summary>
    /// <param name="docfile">A file owned by some PlantProject.</param>
    /// <returns>
    /// Returns true if the file has been destroyed.
    /// Returns false if the file has not been destroyed.
    /// </returns>
    public bool IsHeadRevisionDeleted(Autodesk.ProcessPower.ProjectManager.DocFile docfile)
    {
        VaultDocVersion srvVer = GetLatestDocumentVersion(docfile) as VaultDocVersion;
        if (srvVer == null)
            return false;

        return srvVer.File.Name.EndsWith(".del", StringComparison.Ordinal);
    }

    public bool IsHeadRevisionDeleted(string fpath)
    {
        VaultDocFile srvFile = GetDocFile(fpath) as VaultDocFile;
        if (srvFile == null)
            return false;

        return IsHeadRevisionDeleted(srvFile);
    }

    /// <summary>
    /// Determines whether this object is holding the file specified (under a path).
    /// Path is either client path after resolution if the file is under a project part or path in Vault (legacy)  
    /// </summary>
    internal bool HasVaultFileLocally(File vfile, string localfpath)
    {
        // A null server file always reads as "not held locally", so callers that get no server
        // record treat the file as out of date.
        if (vfile == null)
            return false;

        // an empty local path will return NowTimeStamp.
        DateTime localTime = DateTime.Now;

        // check if file exists on client
        if (System.IO.File.Exists(localfpath))
        {
            // Only the last write time is compared, not size or content. Copying or touching the
            // file can change the result even when the bytes are unchanged.
            localTime = System.IO.File.GetLastWriteTime(localfpath);
        }

        // allows some degree of difference
        if (!TicksEqual(vfile.ModDate.Ticks, localTime.Ticks))
        {
            return false;
        }
        return true;
    }

    private static bool TicksEqual(long tck1, long tck2)
    {
        // Tolerance is 40,000 ticks, which is 4 milliseconds (one tick is 100 ns). A local write
        // time within 4 ms of the server ModDate on either side counts as the same file. Both
        // values are compared as raw ticks, so they must be in the same time zone kind for the
        // match to hold.
        return (Math.Abs((long)(tck1 - tck2)) < 40000);
    }
    #region DownloadHeadRevision related methods

    /// <summary>
    /// Download the head version of ANY associated files.
    /// </summary>
    /// <param name="bFoldersOnly">CATIA COE Only:  Indicates (if true) that only the folder structure is synchronized to local.</param>
    /// <param name="bCreateFiles">
    /// Indicates that any missing files are to be created.
    ///   <list type="bullet">
    ///   <item>
    ///   <description><code>true</code> Missing files are created.</description>
    ///   </item>
    ///   <item>
    ///   <description><code>false</code> Missing files are not created.</description>
    ///   </item>
    ///   </list></param>
    /// <param name="syncHandler">Delegate resposnsible for hadnling synchronization notifications.</param>
    /// <param name="conflicts">A collection of conflicts resolved during the operation.</param>
    /// <param name="ct">Token used to cancel the operation.</param>
    public override void DownloadHeadRevision( Project project, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out PnPSyncConflicts conflicts, CancellationToken ct = default)
    {
        conflicts = null;

        ThrowIfNoPermissions(PermissionsToBrowse);


        // need this to have a correct request cache.
        this.ExpireFileCache();

        using (new ExpireCache(this))
        {
            try
            {
                using (new Timer("DownloadProjectItemsHeadRevision"))
                    DownloadProjectItemsHeadRevision( project, bFoldersOnly, bCreateFiles, syncHandler, out conflicts, true, ct);
            }
            catch (Exception e)
            {
                // Errors from the item sync are routed to HandleError as a synchronization error.
                // If HandleError does not rethrow, the associated-file loop below still runs.
                this.HandleError(e, ErrorCode.SynchronizationException);
            }
        }

        using (new Timer("DownloadNonProjectAssociatedFiles"))
        {
            // sync non-project models
            foreach (var file in project.ProjectFiles)
            {
                if (file is PnPProjectDrawing)
                {
                    // Cancellation is checked once per drawing, so a cancel takes effect between
                    // drawings and never partway through a single file's download.
                    if (ct.IsCancellationRequested)
                        throw new OperationCanceledException("UserCancelled");

                    DownloadNonProjectAssociatedFiles(project, file);
                }
            }
        }
    }

    /// <summary>
    /// Download project items within a project
    /// </summary>
    internal void DownloadProjectItemsHeadRevision(Project prj, bool bFoldersOnly, bool bCreateFiles, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool bRefreshMap, CancellationToken ct = default)
    {
        conflicts = null;

        DownloadProjectItemsHeadRevision(prj, bFoldersOnly, bCreateFiles, null, syncHandler, out conflicts, bRefreshMap, ct);
    }

    /// <summary>
    /// Download project items within a project, only items within the guid list will be downloaded, if itemguids is null, all items will be downloaded
    /// </summary>
    internal void DownloadProjectItemsHeadRevision(Project prj, bool bFolderOnly, bool bCreateFiles, List<Guid> itemguids, SyncHandler syncHandler, out PnPSyncConflicts conflicts, bool refreshMap, CancellationToken ct = default)
    {
        conflicts = null;

        PnPDatabase prjDb = prj.DataLinksManager.GetPnPDatabase();

        string partName = prj.PartName;

        // The cache is expired again because this overload is also called directly, without the
        // public entry point's expiry.
        ExpireFileCache();

        PnPSyncAgent syncAgent = PrepareToLocalSyncAgent(prj, itemguids, syncHandler, bFolderOnly, bCreateFiles, refreshMap, false);

        ToLocalConflictResolver resolv = syncAgent.ConflictResolver as ToLocalConflictResolver;

        try
        {
            // The token is checked only between stages; Synchronize itself runs to completion once
            // started. A cancel throws OperationCanceledException, which the catch below turns
            // into RejectChanges.
            if (ct.IsCancellationRequested)
                throw new OperationCanceledException("UserCancelled");

            NotifyDocOperationProgessCustom(string.Format(LocalResources.IDS_PROGRESS_SYNCHRONIZING_WORKSPACE, prj.PartName));

            syncAgent.Synchronize();

            conflicts = syncAgent.Conflicts;

            if (ct.IsCancellationRequested)
                throw new OperationCanceledException("UserCancelled");

            // If file was renamed, it means that input folder contains files which not yet have to be there
            // (e.g. PM_fp.CPNL* contains files like PM_00018.dwg which not yet have to be there)
            // Files should be moved to the root folder and deleted from input folder
            // NOTE: This must be done when this-project synchronization is done, not before it's done
            // That's why we need to do it after sync is over
            foreach (int rfldrId in resolv.RenamedFolders)
            {
                PnPProjectFolder rfldr = prj.GetFolder(rfldrId);
                if (rfldr == null)
                    continue;

                string fldrPath = LocalResolvedFolderPath(rfldr);

                foreach (PnPProjectItem item in rfldr.Children)
                {
                    PnPProjectFile file = item as PnPProjectFile;
                    if (file == null)
                        continue;

                    if (IsUnderDocumentControl(file))
                        continue;

                    string filePath = LocalResolvedFilePath(file);
                    // A file whose relative name differs from folder path plus name was renamed by
                    // the sync and is moved. The comparison ignores case, so a case-only
                    // difference does not trigger a move.
                    if (string.Compare(System.IO.Path.Combine(fldrPath, file.Name), file.RelativeFileName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        bool moved = prj.MoveProjectFile(file.Id, rfldrId, prj.ProjectDwgDirectoryRelative, false, true);
                        if (moved)
                        {
                            // The operation of move will update PnPProjectIdMap table, so we need to move the ids to resolv.RowIds
                            resolv.RowIds.AddLast(file.Id);
                        }
                        else
                        {
                            PnPSyncConflict conflict = new PnPSyncConflict(PnPSyncConflict.SYNC_ERROR, string.Empty);
                            conflict.Error = new Exception(string.Format(LocalResources.IDS_ERROR_MOVE_LOCAL_FILE, file.Name, rfldr.Name));
                            // conflicts comes from syncAgent.Conflicts. If that is null, this Add
                            // throws and the whole sync is rolled back by the catch.
                            conflicts.Add(conflict);
                        }
                    }
                }
            }

            if (ct.IsCancellationRequested)
                throw new OperationCanceledException("UserCancelled");

            // Important: The sync agent for drawings uses the current synchronization-id on the
            // client as the input, calculate the checksum and compares it to the result returned
            // by the web service. In addition, the client id and checksum are sent to the web
            // service's endpoint to be updated, if necessary.
            //
            // For this to work, the client id prior to sync must be overwritten by the
            // synchronization result obtained from executing the synchronization workflow.
            prjDb.AcceptChanges(resolv.RowIds);

            // Delete the file ONLY after the PNP_PROJECT_ID_MAP has been updated
            // with the correct directory path for the file
            foreach (var dosfn in resolv.RenamedFiles)
            {
                DeleteFileForced(dosfn);
            }

            if (ct.IsCancellationRequested)
                throw new OperationCanceledException("UserCancelled");

            Project mPrj = GetMasterProjectPart(partName, false);
            SyncFileRelatedData(mPrj, prj);
        }
        catch (Exception e)
        {
            // On any failure, including cancellation, the client rows touched by the resolver are
            // rolled back so the local id map keeps its pre-sync values.
            prjDb.RejectChanges(resolv.RowIds);

            HandleError(e);
        }
    }

    /// <summary>
    /// Create the local sync agent to download files or folders
    /// </summary>
    /// <param name="prj">The project owning the files.</param>
    /// <param name="itemguids">A collection of strings containing identifiers of elements within the project. For more information, see the Autodesk.ProcessPower.ProjectManager.PnPProjectItem.Guid class and associated classes. Additional work may be required if the project part owning the selected item is not the project predominant part.</param>
    /// <param name="syncHandler">A handler for synchronization messages.</param>
    internal PnPSyncAgent PrepareToLocalSyncAgent(Project prj, List<Guid> itemguids, SyncHandler syncHandler, bool bFolderOnly, bool bCreateFiles, bool refreshMap, bool bShallow)
    {
        string partName = prj.PartName;

        Project mPrj = null;
        PnPDatabase sprjDb = null;

        Tuple<Autodesk.ProcessPower.ProjectManager.Project, Autodesk.ProcessPower.DataObjects.PnPDatabase> prjDbPair
          = GetMasterProjectPartData(partName, !bShallow, refreshMap);

        if (prjDbPair != null)
        {
            mPrj = prjDbPair.Item1;
            sprjDb = prjDbPair.Item2;
        }

        PnPDatabase prjDb = prj.DataLinksManager.GetPnPDatabase();

        PnPSyncProviderTable serverProvider
          = new PnPSyncProviderTable(sprjDb);
        PnPSyncProviderTable clientProvider
          = new PnPSyncProviderTable(prjDb);

        PnPSyncConfigurationTable synConfiguration = new PnPSyncConfigurationTable();
        PnPSyncTable drwSyncTable = new PnPSyncTable(PnPDrawings);
        synConfiguration.Tables.Add(drwSyncTable);

        PnPSyncAgentTable syncAgent = new PnPSyncAgentTable(PnPSyncDirection.DownloadOnly);
        syncAgent.ClientProvider = clientProvider;
        syncAgent.ServerProvider = serverProvider;
        syncAgent.Configuration = synConfiguration;

        // The direction is download-only and the client side wins conflicts. Which items are
        // synced is limited by itemguids, where null means all items.
        ToLocalConflictResolver resolv = new ToLocalConflictResolver(PnPSyncDirection.DownloadOnly, PnPSyncConflictResolution.ClientWins, prj, mPrj, this, itemguids);
        resolv.FoldersOnly = bFolderOnly;
        resolv.CreateFiles = bCreateFiles;
        syncAgent.ConflictResolver = resolv;

        resolv.SyncHandler = syncHandler;

        return syncAgent;
    }

    #endregion

    public void Submit(Project project, string notes, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);

        // need this to have a correct request cache.
        this.ExpireFileCache();

        conflicts = null;

        using (new ExpireCache(this))
        {
            try
            {
                SubmitProjectPart(project, notes, syncHandler, out conflicts);
            }
            catch (Exception e)
            {
                this.HandleError(e, ErrorCode.SynchronizationException);
            }
        }
    }

    /// <summary>
    /// Submit the project part.
    /// </summary>
    /// <param name="prj">The project owning the files</param>
    /// <param name="notes">The notes to write to the Vault comments</param>
    /// <param name="syncHandler">The sync handler to broadcast to</param>
    /// <param name="conflicts">Outputs all of the syncing conflicts that occurred</param>
    internal void SubmitProjectPart(Project prj, string notes, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        conflicts = null;

        SubmitProjectItems(prj, null, notes, true, syncHandler, out conflicts);
    }

    /// <summary>
    /// Submit a project part. 
    /// </summary>
    public void SubmitProjectItems(Project prj, string comments, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        conflicts = null;

        using (new ExpireCache(this))
        {
            SubmitProjectItems(prj, null, comments, true, syncHandler, out conflicts);
        }
    }

    /// <summary>
    /// Submit a the local part to the master part.
    /// If guids is not null, only those items in the guids variable will be submitted.
    /// </summary>
    public void SubmitProjectItems(Project prj, StringCollection guids, string comments, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);

        conflicts = null;

        PlantProject owner = prj.OwnerPlantProject;

        string partName = prj.PartName;

        Project mPrj = GetMasterProjectPart(partName, true);

        List<Guid> ids = new List<Guid>();
        // guids is enumerated without a null check, so this overload needs a non-null collection.
        // A null collection throws here instead of meaning "all items".
        foreach (string id in guids)
        {
            PnPProjectItem item = prj.GetProjectItem(id);
            if (item == null)
                item = mPrj.GetProjectItem(id);

            if (item != null)
            {
                ids.Add(item.RowGuid);
            }
        }

        using (new ExpireCache(this))
        {
            SubmitProjectItems(prj, ids, comments, true, syncHandler, out conflicts);
        }
    }

    /// <summary>
    /// Runs the web service checkin process for a selected set of project items, or all items if guids is null
    /// </summary>
    internal void SubmitProjectItems(Project prj, List<Guid> itemguids, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
        conflicts = null;

        List<PnPProjectFile> changedFiles = new List<PnPProjectFile>();
        if (itemguids != null)
        {
            foreach (Guid itemguid in itemguids)
            {
                PnPProjectFile file = prj.FindProjectItem(itemguid) as PnPProjectFile;
                if (file != null)
                {
                    changedFiles.Add(file);
                }
            }
        }
        else
            changedFiles = prj.ProjectFiles;

        foreach (PnPProjectFile file in changedFiles)
        {
            // Each file is passed as a PnPProjectDrawing, so files that are not drawings reach
            // VerifyProjectDrawing as null.
            VerifyProjectDrawing(file as PnPProjectDrawing);
        }

        string partName = prj.PartName;

        Project mPrj = GetMasterProjectPart(partName, true);
        DataLinksManager mDlm = mPrj.DataLinksManager;
        DataLinksManager cDlm = prj.DataLinksManager;
        PnPDatabase sPrjDb = mDlm.GetPnPDatabase();
        PnPDatabase cPrjDb = cDlm.GetPnPDatabase();

        PnPSyncProviderTable serverProvider = new PnPSyncProviderTable(sPrjDb);
        PnPSyncProviderTable clientProvider = new PnPSyncProviderTable(cPrjDb);

        PnPSyncConfigurationTable synConfiguration = new PnPSyncConfigurationTable();
        PnPSyncTable drwSyncTable = new PnPSyncTable(PnPDrawings);
        synConfiguration.Tables.Add(drwSyncTable);

        PnPSyncAgentTable syncAgent = new PnPSyncAgentTable(PnPSyncDirection.UploadOnly);
        syncAgent.ClientProvider = clientProvider;
        syncAgent.ServerProvider = serverProvider;
        syncAgent.Configuration = synConfiguration;

        ToMasterConflictResolver resolv = new ToMasterConflictResolver(PnPSyncDirection.UploadOnly, PnPSyncConflictResolution.ClientWins, prj, mPrj, this, itemguids);
        resolv.Comments = comments;
        resolv.KeepCheckedOut = bKeepCheckedOut;
        resolv.SyncHandler = syncHandler;
        syncAgent.ConflictResolver = resolv;

        // The null check on prj here is moot: prj was already dereferenced above and again in the
        // lock message.
        PlantProject owner = prj == null ? null : prj.OwnerPlantProject;

        // The transaction lock on the part is held only around the upload sync. Check-ins below
        // each take their own lock per file.
        using (new TransactionLock(owner, this, partName, string.Format(Res.IDS_ERROR_SUBMITTING_PROJECTITEMS, prj.PartName)))
        {
            try
            {
                syncAgent.Synchronize();

                conflicts = syncAgent.Conflicts;

                // The operation of checking files in will update PnPProjectIdMap table, so we need to
                // move the ids to resolv.RowIds
                cPrjDb.AcceptChanges(resolv.RowIds);
            }
            catch (Exception e)
            {
                cPrjDb.RejectChanges(resolv.RowIds);

                HandleError(e);
            }
        }

        PnPRowIdArray updated_ids = new PnPRowIdArray();

        PnPRowIdArray affected_localpid = new PnPRowIdArray();

        // For each affected local drawing the matching master drawing id is collected, but only
        // when both exist. The two arrays are parallel: the same index pairs a local id with its
        // master id.
        foreach (int prjItemId in resolv.AffectedLocalFileIds)
        {
            PnPProjectDrawing lFile = prj.FindProjectItem(prjItemId) as PnPProjectDrawing;
            if (lFile != null)
            {
                PnPProjectDrawing mFile = mPrj.GetDwgFile(lFile.Guid);
                if (mFile != null)
                {
                    updated_ids.AddLast(prjItemId);
                    affected_localpid.AddLast(mFile.Id);
                }
            }
        }

        // All callers shown pass true, so files stay checked out and this block runs only for
        // other callers. On that path each check-in overwrites conflicts.
        if (!bKeepCheckedOut)
        {
            ExpireFileCache();

            foreach (PnPProjectFile pfile in changedFiles)
            {
                if (CheckedOutByMe(pfile))
                {
                    using (new TransactionLock(owner, this, partName, Res.IDS_ERROR_CHECKINFILES))
                    {
                        if (pfile is PnPProjectDrawing)
                        {
                            this.CheckInDrawing(pfile as PnPProjectDrawing, comments, false, false, false, null, out conflicts);
                        }
                        else if (pfile is PnPProjectMiscItem)
                        {
                            this.CheckInMiscItem(pfile as PnPProjectMiscItem, comments);
                        }
                        else if (pfile is PnPProjectSpecItem)
                        {
                            this.CheckInSpecItem(pfile as PnPProjectSpecItem, comments);
                        }
                    }
                }
            }
        }

        // update IDs of affected non-project drawings after sync
        if (updated_ids.Count > 0)
        {
            using (new SyncHandlerHelper(cDlm, mDlm, Autodesk.ProcessPower.ProjectManager.SyncType.UploadSecondaryItem))
            {
                try
                {
                    PnPSyncConflicts syncConflicts = null;
                    // Failures while updating non-project drawing ids are swallowed, so a submit
                    // still reports success when this step fails.
                    PnPRowIdArray rowIds = cDlm.UpdateDrawings(updated_ids, mDlm, affected_localpid, ref syncConflicts);
                    cPrjDb.AcceptChanges(rowIds);
                }
                catch (Exception )
                {
                }
            }
        }

        // The file-related data is copied from the local part to the master part, the reverse of
        // the download direction.
        SyncFileRelatedData(prj, mPrj);
        return;
    }

    public void DownloadProjectMetadata(PlantProject prj, MetadataSyncHandler handler = null)
    {
        DownloadProjectMetadata(prj, handler, true);
    }
}
