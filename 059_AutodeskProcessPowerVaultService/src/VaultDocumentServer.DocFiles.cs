using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.IO;
using File = Autodesk.Connectivity.WebServices.File;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer: DocumentServer
    {
        /// <summary>
        /// Signed in, the cloaked state comes from the server's file or folder; signed out, it
        /// falls back to the VaultCloaked value stored on the project row. Items that are neither
        /// files nor folders, or that have no server record, count as not cloaked.
        /// </summary>
        public bool IsCloaked(PnPProjectItem pitem)
        {
            if (pitem == null) throw new NullReferenceException();

            if (SignedIn)
            {
                var docitem = default(DocItem);

                if (pitem is PnPProjectFile)
                    docitem = GetDocFile(pitem as PnPProjectFile);
                else if (pitem is PnPProjectFolder)
                    docitem = GetDocFolder(pitem as PnPProjectFolder);

                if (docitem != null) return docitem.IsCloaked;
            }
            else return GetBoolProjectItemProperty(pitem, GetProjectItemPartName(pitem), false, VaultCloaked, false);

            return false;
        }

        /// <summary>
        /// Files already on the server use their real server folder and name; others get the path
        /// they are expected to have under the project folder, with backslashes turned into forward
        /// slashes.
        /// </summary>
        public string GetFilePath(PnPProjectFile pitem)
        {
            if (WasAddedToServer(pitem))
            {
                var dfile = GetDocFile(pitem);
                var folder = GetFileDocFolder(dfile);
                return string.Format("{0}/{1}", folder.Path, dfile.Name);
            }
            else
            {
                var projFolder = GetProjectFolder();
                return string.Format("{0}/{1}", projFolder.Path, pitem.RelativeFileName.Replace("\\", "/"));
            }
        }

        #region Associations

        /// <summary>
        /// Writes the item's associations to the server in two steps. XREF entries become
        /// attachments on the drawing itself, and every association is also saved as a ".rel"
        /// relations file in the drawing's server folder. The relations file is what
        /// GetAssociations reads back.
        /// </summary>
        public override void SetAssociations(PnPProjectFile item, ProjectFileAssociation[] assocs, string comments)
        {
            if (item == null || assocs == null) throw new NullReferenceException();

            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToCheckOutCheckInFile);

            var vdoc = GetDocFile(item) as VaultDocFile;

            if (vdoc == null) throw new DocumentServiceException(ErrorCode.ExistingFileNonVaultFile);

            try
            {
                // Create the Xref dependencies in the project item files, checkin,
                // and then update the local and server file masterId / fileId 
                // If they're checked out, all checkins at the end will be set to keep checkout

                CreateXrefDependencies(item, assocs, comments);

                var deps = AssocToDependencies(item, assocs);

                // Nothing to be done
                if (deps.Dependencies.Count == 0) return;

                var bytes = new ByteArray();
                using (var ms = new MemoryStream())
                {
                    // The serialised stream is read with ToArray, which still returns the buffer
                    // after the stream is closed.
                    deps.ToXmlStream(ms);
                    ms.Position = 0;
                    ms.Close();
                    bytes.Bytes = ms.ToArray();
                }

                var localFolder = Path.GetDirectoryName(LocalResolvedFilePath(item));
                var vaultParentFolder = GetFileVaultFolder(item);

                if (vaultParentFolder == null) throw new DocumentServiceException(ErrorCode.NonExistingVaultFolder);

                var vaultParentFolderId = vaultParentFolder.Id;

                // These are the existing relations
                var relFile = GetLatestRelationsFile(vdoc.File.MasterId);

                // The relations file points to the drawing's last checked-in version through a
                // Dependency association.
                var cldParam = new FileAssocParam
                {
                    CldFileId = GetLastCheckInFileId(vdoc.File),
                    ExpectedVaultPath = string.Format("{0}/{1}", vaultParentFolder.FullName, vdoc.File.Name),
                    RefId = null,
                    Source = null,
                    Typ = AssociationType.Dependency
                };

                // Truly don't have one
                if (cldParam.CldFileId <= 0) return;

                // So create them
                if (relFile == null)
                {
                    // The relations file is named after the project item, not the server file. For
                    // example, item "P-101" gives "P-101.rel".
                    var vdocFileName = string.Format("{0}.rel", ((PnPProjectItem)item).Name);

                    // Upload the new file
                    AddFile(vaultParentFolderId, vdocFileName,
                        string.Format("Relations for {0}", LocalResolvedFilePath(item)),
                        DateTime.Now, new FileAssocParam[] { cldParam },
                        null, FileClassification.None, true, bytes);
                }
                // Update them
                else
                {
                    // Checkout the existing file so we can check it back
                    ByteArray LATER;
                    // The relations file has to be checked out before a new version can be checked
                    // in. Its downloaded bytes are not used, because the fresh dependency XML
                    // replaces the whole content.
                    CheckoutFile(relFile.Id, CheckoutFileOptions.Master, Environment.MachineName,
                        localFolder, "", false, out LATER);
                    
                    // Check it back in
                    CheckinFile(relFile.MasterId, "", false,
                        DateTime.Now, new FileAssocParam[] { cldParam },
                        null, false, relFile.Name,
                        FileClassification.None, true, bytes);
                }
            }
            catch (Exception ex) { HandleError(ex); }
        }

        /// <summary>
        /// Collects the XREF associations whose target resolves to a checked-in server file, and
        /// checks the drawing in once with all of them as attachments. If none resolve, the drawing
        /// is left untouched.
        /// </summary>
        private void CreateXrefDependencies(PnPProjectFile item, ProjectFileAssociation[] assocs, string comments)
        {
            var vdoc = GetDocFile(item) as VaultDocFile;

            if (vdoc == null) throw new DocumentServiceException(ErrorCode.ExistingFileNonVaultFile);

            var vaultParentFolder = GetFileVaultFolder(item);

            if (vaultParentFolder == null) throw new DocumentServiceException(ErrorCode.NonExistingVaultFolder);

            var indesignDoc = LocalResolvedFilePath(item);

            // Get the list of xrefs
            var xrefList = new List<FileAssocParam>();

            var project = item.OwnerProject;

            if (project == null) return;

            var plantProject = project.OwnerPlantProject;

            foreach (var assoc in assocs)
            {
                // Only XREF associations become attachments. Other types are stored only in the
                // relations file.
                if (string.Compare(assoc.AssocType, "XREF", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    VaultDocFile vdocf = null;
                    PnPProjectFile xrefItem = null;
                    string refId = null;

                    // Does it have a vault file followed by a project item?
                    if (string.Compare(item.Guid, assoc.ItemGuid1, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // When the item is the first side, the target is either a project item
                        // (ItemGuid2) or a plain server document (Doc2). A project item takes
                        // precedence, and a plain document carries no RefId.
                        if (!string.IsNullOrEmpty(assoc.ItemGuid2))
                        {
                            var part = project;
                            // A part name the plant project doesn't contain falls back to the
                            // item's own project part.
                            if (plantProject != null && plantProject.ProjectParts.Contains(assoc.ProjectPartName2))
                                part = plantProject.ProjectParts[assoc.ProjectPartName2];

                            xrefItem = part.FindProjectItem(assoc.ItemGuid2) as PnPProjectFile;
                            refId = assoc.ItemGuid2;
                        }
                        else if (assoc.Doc2 != null)
                        {
                            vdocf = assoc.Doc2 as VaultDocFile;
                            refId = null;
                        }
                    }
                    // Not, a project item followed by Vault file, then reverse it
                    else
                    {
                        // When the item is the second side, the first side is the target.
                        var part = project;
                        if (plantProject != null && plantProject.ProjectParts.Contains(assoc.ProjectPartName1))
                            part = plantProject.ProjectParts[assoc.ProjectPartName1];

                        xrefItem = part.FindProjectItem(assoc.ItemGuid1) as PnPProjectFile;
                        refId = assoc.ItemGuid1;
                    }

                    if (xrefItem != null) vdocf = GetDocFile(xrefItem) as VaultDocFile;

                    if (vdocf == null) continue;

                    // Now get a last checked in file id if exists, otherwise -1
                    var fileId = GetLastCheckInFileId(vdocf.File);

                    // Targets that have never been checked in are skipped, because an attachment
                    // needs a concrete file version.
                    if (fileId == -1) continue;

                    // Needed for dependencies and associations
                    var assocParam = new FileAssocParam();
                    assocParam.CldFileId = fileId;
                    // Get the assoc child file if one was there. The doc part
                    // gets handled in SetAssociations
                    var parentFolder = GetFolderById(vdocf.File.FolderId);
                    // If the target's folder can't be found, the path is written as "/name".
                    assocParam.ExpectedVaultPath = string.Format("{0}/{1}", parentFolder != null ? parentFolder.FullName : string.Empty, vdocf.File.Name);
                    assocParam.RefId = refId;
                    assocParam.Source = "AutoCAD Plant";
                    assocParam.Typ = AssociationType.Attachment;

                    xrefList.Add(assocParam);
                }
            }

            // Now checkin the file
            if (xrefList.Count > 0)
            {
                // Add some xrefs file and checkin the file
                var checkedOut = vdoc.CheckedOut;

                // A drawing that was not checked out is checked out here. Passing checkedOut as
                // the keep-checkout flag below returns it to the state it had before.
                if (!checkedOut)
                {
                    ByteArray LATER;
                    // Checking in again with the same ModDate and no new bytes only adds the
                    // attachment list.
                    CheckoutFile(vdoc.File.Id, CheckoutFileOptions.Master, Environment.MachineName, indesignDoc, "", false, out LATER);
                }

                // Checkin the file with the associations
                var nfile = CheckinFile(vdoc.File.MasterId, comments, checkedOut, vdoc.File.ModDate, xrefList.ToArray(), null, false, vdoc.Name, FileClassification.None, false, null);

                // Update the cache with the file id from checkin
                m_fileCache.AddLatestFileByMasterId(nfile);

                // One timestamp is read here and given to both updates, so the client row and the
                // server row record the same change.
                var ipTimestamp = GetProjectItemTimestamp(item, true);

                // Now update the ids of the client's file
                UpdateClientFileId(item, nfile, ipTimestamp);

                // If the drawing stays checked out, the returned record is the working copy. The
                // server id must come from the version that was actually checked in.
                if (checkedOut) nfile = ServiceManager.DocumentService.GetFileByVersion(nfile.MasterId, nfile.MaxCkInVerNum);

                // And also the server's item file id
                UpdateServerFileId(item, nfile, ipTimestamp);
            }
        }
        
        /// <summary>
        /// Resolves the item's server file and its part and guid, then returns the associations. On
        /// failure, HandleError runs and an empty array is returned.
        /// </summary>
        public override ProjectFileAssociation[] GetAssociations(PnPProjectFile item, DocVersion ver)
        {
            if (item == null) throw new NullReferenceException();

            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                var doc = GetDocFile(item);

                if (doc == null) throw new DocumentServiceException(ErrorCode.ExistingFileNonVaultFile);

                var plname = item.OwnerProject.PartName;
                var guid = item.Guid;

                return GetAssociations(doc, plname, guid, ver);
            }
            catch (Exception ex) { HandleError(ex); }

            return new ProjectFileAssociation[] { };
        }

        /// <summary>
        /// Merges the XREF attachments found in the file with the dependencies stored in the
        /// relations file. A null ver means the latest version. A given ver must belong to the same
        /// master file.
        /// </summary>
        public ProjectFileAssociation[] GetAssociations(DocFile doc, string partname, string pitemguid, DocVersion ver)
        {
            if (doc == null) throw new NullReferenceException();

            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);

            var vdoc = doc as VaultDocFile;
            if (vdoc == null) throw new NullReferenceException();

            var assocs = new List<ProjectFileAssociation>();

            // So we have a file and it has relations, so we can try and 
            // get the PnPProjectFile from the GUID

            try
            {
                VaultDocVersion vsrcver = null, vver = ver as VaultDocVersion;
                // -1 means "latest". A positive value is used to pick the relations file that goes
                // with that version.
                long vsrccklver = -1;
                
                if (vver != null)
                {
                    if (vver.File.MasterId != vdoc.File.MasterId) throw new DocumentServiceException(ErrorCode.NonMatchingVersions);

                    vsrccklver = vver.File.FileRev.MaxFileId;
                    vsrcver = vver;
                }

                // Add all the xref dependencies in the files, because the relations don't
                // currently contain all of the xrefs
                assocs = GetXrefAssociations(doc, partname, pitemguid, ver, vdoc.File.MasterId, vsrccklver);

                File file = null;

                // Get a version specific relations file or the latest one
                if (vsrccklver > 0) file = GetRelationsFile(vsrccklver);
                else file = GetLatestRelationsFile(vdoc.File.MasterId);

                if (file != null)
                {
                    var pitemDeps = default(ProjectItemDependencies);

                    var bytes = default(ByteArray);
                    DownloadFile(file, out bytes);
                    // A missing or empty relations file simply adds no dependencies.
                    if (bytes != null && bytes.Bytes.Length > 0)
                        using (var ms = new MemoryStream(bytes.Bytes))
                            pitemDeps = ProjectItemDependencies.FromXmlStream(ms);

                    if (pitemDeps != null)
                    {
                        // Now go adding in the Project Item dependencies
                        foreach (var dep in pitemDeps.Dependencies)
                        {
                            // A dependency whose file can't be fetched is dropped alone, so one
                            // stale entry does not lose the rest.
                            try
                            {
                                var rfile = GetFileById(dep.FileId);
                                var dstdoc = MakeVaultDocFile(rfile);
                                var dstver = MakeVaultDocVersion(rfile);

                                var assoc = new ProjectFileAssociation(partname, pitemguid,
                                    doc, vsrcver, dep.ProjectPartName, dep.ItemGuid, dstdoc, dstver, dep.DependencyType);

                                assocs.Add(assoc);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception ex) { HandleError(ex); }

            return assocs.ToArray();
        }

        #endregion

        #region AccessVaultFiles

        public override DocFile GetDocFile(PnPProjectFile projectItem) { return TryGetDocFile(projectItem, true); }

        /// <summary>
        /// Reads the server file id from the project row. When bThrow is false, errors are
        /// swallowed and null is returned.
        /// </summary>
        internal DocFile TryGetDocFile(PnPProjectFile projectItem, bool bThrow)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                var row = GetProjectItemRow(projectItem, GetProjectItemPartName(projectItem), false);

                long vfileid = GetLongPropertyFromRow(row, VaultFileId, -1);

                // A file id of zero or less means the item was never added to the server, and the
                // result is null.
                if (vfileid > 0)
                {
                    // Get the cloaked property
                    var cloaked = GetBoolPropertyFromRow(row, VaultCloaked, false);
                    var file = default(File);
                    var dummy = false;

                    // We used to check whether the file was cloaked in the GetFileById call
                    // But that generates, an exception in the API on the server, so now
                    // just get the file and check whether it's marked as cloaked
                    try
                    {
                        file = GetFileById(vfileid);
                    }
                    // If the file has since been removed from the server, then try the
                    // file name, and failing that assign it a dummy
                    catch 
                    {
                        // Try and see whether we can resolve the file name
                        var vfile = (GetDocFile(projectItem.RelativeFileName) as VaultDocFile);

                        // dummy set to true here means "found by path", so the row's stale file id
                        // is rewritten below.
                        if (vfile == null) file = MakeDummyFile();
                        else { file = vfile.File; dummy = true; }
                    }

                    // Update the cloaked state regardless of whether or not it's a dummy,
                    // just in case the file gets checked back in
                    if (!IsDummyFile(file))
                    {
                        // The row is written only when the cached id or cloaked flag differs from
                        // the server, which avoids needless row updates.
                        if (dummy || file.Cloaked != cloaked)
                        {
                            SetFileIdsForProjectItemRow(row, null,
                                file.Id, null, CheckOutState.Undefined, file.Cloaked, row.Timestamp, true);
                        }
                    }

                    return MakeVaultDocFile(file);
                }
            }
            catch (Exception ex)
            {
                if (bThrow) HandleError(ex);
            }

            return null;
        }

        public DocFile GetDocFile(PnPProjectFile projectItem, DocVersion ver)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                // The requested version must belong to the master file recorded for this item.
                // This catches a version from a different file being passed in.
                var vver = ver as VaultDocVersion;
                var vfileid = vver.File.Id;
                var vmasterid = vver.File.MasterId;

                // First get the master file id of the vault file, because it should match the
                // one that was registered in showFiles. This check prevents any problems if somehow
                // we get here with mismatching versions
                var registerMasterFileId = GetLongProjectItemProperty(projectItem, GetProjectItemPartName(projectItem), false, VaultFileMasterId, -1);

                if (vmasterid != registerMasterFileId) throw new DocumentServiceException(ErrorCode.NonMatchingVersions);

                if (vfileid > 0) return MakeVaultDocFile(vver.File);
            }
            catch (Exception ex) { HandleError(ex); }

            return null;
        }

        public DocFile GetDocFile(string relpath)
        {
            return GetDocFile(relpath, false);
        }

        internal DocFile GetDocFile(string relpath, bool bRefresh)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                return GetDocFile(GetProjectFolder(), relpath, bRefresh);
            }
            catch (Exception ex) { HandleError(ex); }

            return null;
        }

        public DocFile GetDocFile(DocFolder folder, string relpath)
        {
            return GetDocFile(folder, relpath, false);
        }

        internal DocFile GetDocFile(DocFolder folder, string relpath, bool bRefresh)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                var vfolder = folder as VaultDocFolder;
                if (vfolder == null) return null;

                using (new Timer(string.Format("GetDocFile ({0})", relpath)))
                {
                    var folderpath = vfolder.Folder.FullName;

                    // This method is prone to path not found exceptions, for example
                    // when a project uses the Share Drawing option, it creates a folder ///myCrossRef_0
                    // The relpath for this file is \myCrossRef_0.ipt.
                    // So the path string that gets made is $/Project/Relations/myCrossRef_0/myCrossRef_0.ipt.
                    // This particular API doesn't like the ///.

                    var filepaths = new string[] { string.Format("{0}/{1}", folderpath, relpath.Replace('\\', '/')) };
                    var files = default(File[]);

                    // The local cache is tried first unless a refresh is asked for. If the cache
                    // has nothing, the full server lookup runs.
                    if (bRefresh == false && m_fileCache != null && m_fileCache.Built)
                    {
                        files = m_fileCache.FindLatestFilesByPaths(filepaths);
                    }

                    // This will look in the full Vault
                    if (files == null || files.Length == 0) files = ServiceManager.DocumentService.FindLatestFilesByPaths(filepaths);

                    // FindLatestFilesByPaths returns an entry for a path that doesn't exist. Only
                    // a positive id counts as found.
                    if (files != null && files[0] != null && files[0].Id > 0)
                        return MakeVaultDocFile(files[0]);
                }
            }
            catch (Exception ex) { HandleError(ex); }

            return null;
        }

        public DocFile GetDocFile(DocFile dfile, DocVersion ver)
        {
            var vver = ver as VaultDocVersion;
            // With no version, or a non-server version, the document is returned unchanged.
            if (dfile == null || vver == null) return dfile;
            return MakeVaultDocFile(vver.File);
        }

        public DocFile GetDocFileByServerPath(string abspath)
        {
            try
            {
                using (new Timer(string.Format("GetDocFileByServerPath ({0})", abspath)))
                {
                    var apaths = new string[] { abspath };
                    var files = default(File[]);

                    if (m_fileCache != null && m_fileCache.Built)
                    {
                        files = m_fileCache.FindLatestFilesByPaths(apaths);
                    }

                    // This will look in the full Vault
                    if (files == null || files[0] == null) files = ServiceManager.DocumentService.FindLatestFilesByPaths(apaths);
                    if (files != null && files[0] != null && files[0].Id > 0)
                        return MakeVaultDocFile(files[0]);
                }
            }
            catch (Exception ex) { HandleError(ex); }

            return null;
        }

        public DocFile[] GetCheckedOutFiles(PnPProjectFolder folder)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            try
            {
                var propDefs = m_serviceManager.PropertyService.FindPropertyDefinitionsBySystemNames(
                    "FILE", new string[] { "CheckoutUserName" });

                var vfiles = new List<DocFile>();

                // Matches files whose CheckoutUserName is not empty, which means checked out by
                // anyone. The folder id comes from the folder row's VaultFileId.
                var searchCond = new SrchCond[] { new SrchCond() 
                    {   PropDefId = propDefs[0].Id, 
                        PropTyp = PropertySearchType.SingleProperty, 
                        SrchTxt = "",
                        SrchRule = SearchRuleType.Must,
                        SrchOper = 5 // is not empty
                    }};

                var bookmark = string.Empty;
                var results = default(SrchStatus);
                var files = new List<File>();
                long[] folderIds = { GetLongProjectItemProperty(folder, GetProjectItemPartName(folder), false, VaultFileId, -1) };

                // Results come back in pages. The bookmark carries the position between calls, and
                // the loop ends once the collected count reaches TotalHits.
                while (results == null || files.Count < results.TotalHits)
                {
                    var nfiles = m_serviceManager.DocumentService.FindFilesBySearchConditions(
                        searchCond, null, folderIds, true, true, ref bookmark, out results);
                    
                    if (nfiles != null) files.AddRange(nfiles);
                }

                if (files.Count > 0)
                    foreach (var file in files)
                        vfiles.Add(MakeVaultDocFile(file));

                return vfiles.ToArray();
            }
            catch (Exception ex) { HandleError(ex); }
            
            return null;
        }

        /// <summary>
        /// Returns one entry per input item, in the same order. The entry is null when the item has
        /// no server id.
        /// </summary>
        public DocFile[] GetDocFiles(PnPProjectFile[] pitems)
        {
            if (m_login == null) throw new DocumentServiceException(ErrorCode.NotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);
            
            using (new Timer("GetDocFiles"))
            {
                try
                {
                    // Prepare an array list with the file ids
                    var ids = new List<long>();

                    // Prepare an array list for PnPProjectFiles
                    var plist = new System.Collections.ArrayList();

                    // Prepare an array list for the VaultDocFiles
                    var dlist = new List<DocFile>();
                    
                    // Keep these lists in sync
                    var dupesList = new List<int>();

                    int counter = 0;
                    int duper = 0;
                    int nret = 0;

                    foreach (var pitem in pitems)
                    {
                        // Get the row
                        var row = GetProjectItemRow(pitem, GetProjectItemPartName(pitem), false);

                        // Get the file id
                        var vfileid = GetLongPropertyFromRow(row, VaultFileId, -1);

                        // Valid
                        if (vfileid > 0)
                        {
                            // Get the cloaked property
                            var cloaked = GetBoolPropertyFromRow(row, VaultCloaked, false);

                            // Added to the array list as a PnPProjectFile
                            plist.Add(Tuple.Create(pitem, row, cloaked));

                            // Added to the array list as a file id and
                            // a placeholder if it doesn't match below
                            ids.Add(vfileid);
                        }
                        else dupesList.Add(counter); // Placeholder for a null

                        counter++;
                    }

                    counter = 0;

                    // If this stays null because no item has an id, non-placeholder items add no
                    // entry. The loop below relies on that.
                    var files = default(File[]);

                    // If there were some files
                    if (ids.Count != 0)
                    {
                        // Get all the files with one call rather than multiple
                        try { files = ServiceManager.DocumentService.GetFilesByIds(ids.ToArray()); }
                        catch
                        {
                            // In this case, something went wrong most probably with 
                            // cloaked files trying to call GetFilesByIds with an array.
                            // We will try and get one at a time in this case

                            var allfiles = new List<File>();

                            foreach (var id in ids)
                            {
                                try
                                {
                                    var file = GetFileById(id);
                                    allfiles.Add(file);
                                }
                                catch { allfiles.Add(MakeDummyFile()); }
                            }
                            
                            files = allfiles.ToArray();
                        }
                    }
                    
                    // Now build the array of DocFiles corresponding to the PnPProjectItems
                    foreach (var projitem in pitems)
                    {
                        // Check for a placeholder
                        if (duper < dupesList.Count && counter == dupesList[duper])
                        {
                            dlist.Add(null);
                            duper++;
                            counter++;
                            continue;
                        }

                        // If the array with the files returned from the server
                        // was null everything is dead
                        if (files != null)
                        {
                            var updateCloaking = false;
                            VaultDocFile vdf = null;

                            // A dummy means the id no longer resolves. A lookup by relative path
                            // may find a replacement file, and its id is then written back.
                            if (!IsDummyFile(files[nret]))
                            {
                                vdf = MakeVaultDocFile(files[nret]);
                            }
                            else // Check on the relative path
                            {
                                vdf = GetDocFile(projitem.RelativeFileName) as VaultDocFile;
                            
                                if (vdf != null) updateCloaking = true;
                                else vdf = MakeVaultDocFile(files[nret]);
                            }

                            dlist.Add(vdf);

                            // This holds [PnPProjectFile, PnPRow, VaultFileCloaked]
                            var tupleP = plist[nret] as Tuple<PnPProjectFile, PnPRow, bool>;

                            // Check whether the file needs to have its cloak state updated
                            if (vdf != null) if (updateCloaking || vdf.IsCloaked != tupleP.Item3)
                            {
                                SetFileIdsForProjectItem(tupleP.Item1, GetProjectItemPartName(projitem),
                                    vdf.File.MasterId, vdf.File.Id, null, CheckOutState.Undefined, vdf.IsCloaked, tupleP.Item2.Timestamp, false, true);
                            }
                                
                            nret++;
                        }

                        counter++;
                    }
                    
                    return dlist.ToArray();
                }
                catch (Exception ex) { HandleError(ex); }
            }

            return new DocFile[] { };
        }

        #endregion
        public DocLabel[] FetchLabels()
        {
            throw new DocumentServiceException(ErrorCode.NotImplemented);
        }
    }
}
