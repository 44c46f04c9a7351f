/*
 * Builds the Vault-backed wrappers for files, versions, folders and projects, attaching each
 * item's lifecycle-state ACL and, for files, who holds the checkout and who made the last
 * check-in. Permission questions are answered from two sources: the user's global Vault permission
 * ids, fetched once and kept in m_userPermissions, and the per-state ACLs, matched against the
 * user and the groups the user belongs to. Downloads and the project upgrade go through these
 * checks, and the upgrade checks Project.xml out, edits it as XML, and then checks it back in or
 * releases the checkout. User, group, group-info and state-ACL lookups are memoized in
 * dictionaries that ClearVaultItemCaches empties, and ExpireFileCache also expires the file cache.
 * The remaining members raise progress, transfer and sign-in events, and read or write the whole
 * server through an XML serializer.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Connectivity.WebServicesTools;
using Autodesk.Connectivity.WebServices;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;

using Entity = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    ///  A Document Server implemented using Vault.
    /// </summary>
    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        #region Boiler Plate Factories

        /// <summary>
        /// The Vault File factory.
        /// </summary>
        internal VaultDocFile MakeVaultDocFile(Autodesk.Connectivity.WebServices.File vfile)
        {
            // The names and the date keep these empty or null values for dummy files and whenever
            // a lookup below fails. In either case a wrapper is still returned, with whatever was
            // gathered.
            string checkedOutUserName = string.Empty;
            string checkedInUserName = string.Empty;

            DateTime? checkedInDate = null;

            ACL stateAcl = null;

            if (!IsDummyFile(vfile))
            {
                Autodesk.Connectivity.WebServices.File versionFile = vfile;

                // A version other than the newest checked-in one is replaced by the latest file of
                // the same master. The ACL and the checkout details then reflect the current
                // state, not the historical version passed in.
                if (vfile.MaxCkInVerNum != vfile.VerNum)
                {
                    versionFile = ServiceManager.DocumentService.GetLatestFileByMasterId(vfile.MasterId);
                }

                if (versionFile != null)
                {
                    // Any service failure in this block is swallowed and keeps the fields set so
                    // far. For example, the ACL can be filled while the user names stay empty.
                    try
                    {
                        stateAcl = GetStateACLById(versionFile.FileLfCyc.LfCycStateId);

                        if (vfile.CheckedOut)
                        {
                            // A latest version number above the highest checked-in number means
                            // the latest entry is the checkout's own version. Example:
                            // MaxCkInVerNum 3 and VerNum 4. Version 3 supplies the checked-in user
                            // and check-in date, and the creator of version 4 is reported as the
                            // user holding the checkout.
                            if (versionFile.MaxCkInVerNum < versionFile.VerNum)
                            {
                                var vOrigFile = ServiceManager.DocumentService.GetFileByVersion(vfile.MasterId, versionFile.MaxCkInVerNum);

                                if (vOrigFile != null)
                                {
                                    checkedInUserName = vOrigFile.CreateUserName;
                                    checkedInDate = vOrigFile.CkInDate; 
                                    checkedOutUserName = versionFile.CreateUserName;
                                }
                            }
                            else
                            {
                                // Otherwise the checkout's version is looked for one step past the
                                // latest; VerNum 3 looks up version 4. If that version is not
                                // returned, the user is reported only by id, for example "unknown
                                // 17" for CkOutUserId 17.
                                var vOrigFile = ServiceManager.DocumentService.GetFileByVersion(vfile.MasterId, versionFile.VerNum + 1);

                                if (vOrigFile != null)
                                {
                                    checkedOutUserName = vOrigFile.CreateUserName;
                                }
                                else
                                {
                                    checkedOutUserName = string.Format("unknown {0}", versionFile.CkOutUserId);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }

            return new VaultDocFile(vfile, stateAcl, checkedOutUserName, checkedInUserName, checkedInDate);
        }

        /// <summary>
        /// The Vault version factory.
        /// </summary>
        internal VaultDocVersion MakeVaultDocVersion(Autodesk.Connectivity.WebServices.File vfile)
        {
            // The ACL comes from this exact version's lifecycle state. MakeVaultDocFile instead
            // reads it from the latest version.
            ACL stateAcl = GetStateACLById(vfile.FileLfCyc.LfCycStateId);
            return new VaultDocVersion(vfile, stateAcl);
        }

        /// <summary>
        /// The Vault folder factory.
        /// </summary>
        internal VaultDocFolder MakeVaultDocFolder(Autodesk.Connectivity.WebServices.Folder vfolder)
        {
            // A folder with no lifecycle information gets a null ACL, and the state lookup is
            // skipped entirely.
            ACL stateAcl = (vfolder.LfCyc != null ? GetStateACLById(vfolder.LfCyc.LfCycStateId) : null);
            return new VaultDocFolder(vfolder, stateAcl);
        }

        /// <summary>
        /// The Vault project factory.
        /// </summary>
        internal VaultDocProject MakeVaultDocProject(Autodesk.Connectivity.WebServices.File vfile, VaultDocFolder folder)
        {
            string description = string.Empty;
            
            // The description is read only when its property definition is known. GetProperties is
            // asked for one file and one definition, so element 0 is the only result expected.
            if (m_projectDescDef != null)
            {
                PropInst[] propinsts = ServiceManager.PropertyService.GetProperties("FILE", new long[] { vfile.Id }, new long[] { m_projectDescDef.Id });
                
                if (propinsts != null && propinsts[0] != null && propinsts[0].Val != null)
                    description = Convert.ToString(propinsts[0].Val);
            }

            string checkOutUser = string.Empty;

            // For a checked-out project file, the checkout user is taken from the creator of the
            // passed version. If that is empty, the creator of the latest version of the same
            // master is used.
            if (vfile.CheckedOut)
            {
                checkOutUser = vfile.CreateUserName;

                if (string.IsNullOrEmpty(checkOutUser))
                {
                    Autodesk.Connectivity.WebServices.File lfile = ServiceManager.DocumentService.GetLatestFileByMasterId(vfile.MasterId);
                    checkOutUser = lfile.CreateUserName;
                }
            }


            VaultDocProject newprj = new VaultDocProject(vfile, checkOutUser, folder);
            newprj.Description = description;

            return newprj;
        }

        /// <summary>
        /// Creates a dummy file whose master id is -1.
        /// This is used to represet documents that do not pertain to any project.
        /// </summary>
        internal Autodesk.Connectivity.WebServices.File MakeDummyFile()
        {
            // Id -1 is the marker IsDummyFile tests. The empty FileLfCyc has state id 0, for which
            // GetStateACLById returns null without calling the service. MakeVaultDocVersion
            // therefore gives a dummy a null ACL.
            return new Autodesk.Connectivity.WebServices.File
                {
                    Id = -1,
                    MasterId = -1,
                    FolderId = -1,
                    Cloaked = false,
                    CheckedOut = false,
                    FileLfCyc = new FileLfCyc(),
                    Name = string.Empty,
                    VerName = string.Empty,
                    CreateUserName = string.Empty
                };
        }

        /// <summary>
        /// Creates a dummy folder whose master id is -1.
        /// This is used to represet documents that do not pertain to any project.
        /// </summary>
        internal Autodesk.Connectivity.WebServices.Folder MakeDummyFolder()
        {
            // Only Id marks a folder as a dummy. No LfCyc is set, so MakeVaultDocFolder gives it a
            // null ACL.
            return new Autodesk.Connectivity.WebServices.Folder
                {
                    Id = -1,
                    Name = string.Empty,
                    FullName = string.Empty,
                    CreateUserName = string.Empty,
                    FullUncName = string.Empty
                };
        }

        /// <summary>
        /// Check if a file is a dummy file.
        /// </summary>
        internal bool IsDummyFile(Autodesk.Connectivity.WebServices.File file)
        {
            return file.Id == -1;
        }

        /// <summary>
        /// Check if a folder is a dummy folder.
        /// </summary>
        internal bool IsDummyFolder(Autodesk.Connectivity.WebServices.Folder folder)
        {
            return folder.Id == -1;
        }

        /// <summary>
        /// Return the id of the last check-in of the file. If the file is not checked out, that is the id of the file itself.
        /// </summary>
        internal long GetLastCheckInFileId(Autodesk.Connectivity.WebServices.File file)
        {
            // The value stays -1 when the file is checked out but none of the master's versions
            // has the number MaxCkInVerNum.
            long cookie = -1;

            if (file.CheckedOut)
            {
                // Every version of the master is scanned for the one numbered like the highest
                // check-in. For example, MaxCkInVerNum 5 returns the Id of version 5, not the Id
                // of the checked-out version.
                Autodesk.Connectivity.WebServices.File origFile = ServiceManager.DocumentService.GetFilesByMasterId(file.MasterId).FirstOrDefault(f => f.VerNum == file.MaxCkInVerNum);

                if (origFile != null && origFile.VerNum == file.MaxCkInVerNum)
                    cookie = origFile.Id;

            }
            else
            {
                cookie = file.Id;
            }

            return cookie;
        }

        #endregion

        #region IDocumentServer Members

        public string DownloadExternalReferenceFile(Autodesk.Connectivity.WebServices.File file, PlantProject plantproj)
        {
            // An empty string is returned when the file is null or its folder cannot be found.
            string fLocalFilePath = string.Empty;

            if (file != null)
            {
                VaultDocFile vfile = MakeVaultDocFile(file);
                VaultDocVersion version = MakeVaultDocVersion(file);

                Autodesk.Connectivity.WebServices.Folder vfolder = GetFolderById(file.FolderId);

                if (vfolder != null)
                {
                    // The vault path loses its first two characters and then switches to
                    // backslashes. Example: folder "$/Plant/PID" and file "a.dwg" give
                    // "$/Plant/PID/a.dwg", then "Plant/PID/a.dwg", then "Plant\PID\a.dwg".
                    string filePathIfInvault = string.Format("{0}/{1}", vfolder.FullName, file.Name);

                    if (filePathIfInvault.Length > 2)
                        filePathIfInvault = filePathIfInvault.Substring(2);
                    filePathIfInvault = filePathIfInvault.Replace("/", @"\");

                    // The relative path is combined with the parent of the project folder, not
                    // with the project folder itself. GetFullPath then normalizes any ".."
                    // segments.
                    string parentDirectory = Directory.GetParent(plantproj.ProjectFolderPath).FullName;

                    string relativePath = GetRelativePathToProject(filePathIfInvault);

                    fLocalFilePath = Path.Combine(parentDirectory, relativePath);
                    fLocalFilePath = Path.GetFullPath(fLocalFilePath);

                    // A download happens only when there is no local file, or when
                    // HasVaultFileLocally reports that the local file does not match this vault
                    // file. Otherwise the existing copy is reused.
                    if (!System.IO.File.Exists(fLocalFilePath) || !HasVaultFileLocally(vfile.File, fLocalFilePath))
                        DownloadDocVersion(vfile, version, fLocalFilePath);
                }
            }

            return fLocalFilePath;
        }

        public string DownloadNonProjectFile(DocFile dfile, PlantProject plantproj)
        {            
            // Download latest version of the file
            ThrowIfNoPermissions(PermissionsToBrowse);

            // The browse permission check runs first, so a user without it gets
            // PermissionInsufficient even when dfile is not a VaultDocFile. A non-Vault DocFile
            // then fails with ItemNotFound before any service call.
            VaultDocFile vfile = dfile as VaultDocFile;

            if ((dfile as VaultDocFile) == null)
            {
                throw new DocumentServiceException(ErrorCode.ItemNotFound, null);
            }
            
            string localFilePath = string.Empty;

            long masterId = vfile.File.MasterId;

            try
            {
                // The latest version by master id is downloaded, whichever version dfile itself
                // refers to.
                Autodesk.Connectivity.WebServices.File file = ServiceManager.DocumentService.GetLatestFileByMasterId(masterId);

                if (file != null)
                {
                    VaultDocFile fileLatest = MakeVaultDocFile(file);
                    VaultDocVersion verLatest = MakeVaultDocVersion(file);

                    if (fileLatest != null)
                    {
                        localFilePath = DownloadExternalReferenceFile(file, plantproj);
                    }

                    FileAssocArray[] association = null;
                    long[] masterIdArray = new long[1] { masterId };

                    // One master id is passed, so at most one association array comes back. Its
                    // Dependency-type child entries are the files the main file references.
                    association = ServiceManager.DocumentService.GetLatestFileAssociationsByMasterIds(
                                                                                    masterIdArray,
                                                                                    FileAssociationTypeEnum.None,
                                                                                    false, //fileParents
                                                                                    FileAssociationTypeEnum.Dependency,
                                                                                    true, //fileChildren
                                                                                    false, //parentRDependency
                                                                                    false, //childRDependency
                                                                                    false  //latest
                                                                                 );

                    // A file with no associations returns right after its own download.
                    if ((association == null) || (association.Length == 0))
                    {
                        return localFilePath;
                    }

                    FileAssocArray fileAssocArray = association[0];
                    
                    if (fileAssocArray != null && fileAssocArray.FileAssocs != null)
                    {
                        foreach (FileAssoc fileAssoc in fileAssocArray.FileAssocs)
                        {
                            Autodesk.Connectivity.WebServices.File fileRef = fileAssoc.CldFile;

                            if (fileRef != null)
                            {
                                // Each referenced file is placed by its own vault folder, and the
                                // returned child paths are not kept. Only the main file's path is
                                // returned.
                                DownloadExternalReferenceFile(fileRef, plantproj);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Errors go to HandleError. If it returns, the result is empty or the main file's
                // path, depending on where the failure happened.
                HandleError(ex);
            }

            return localFilePath;            
        }
        

        public Autodesk.ProcessPower.ProjectManager.Project.CompressAuditError Audit(Autodesk.ProcessPower.ProjectManager.Project prj, PnPProjectAuditionEventHandler handler)
        {
            Autodesk.ProcessPower.ProjectManager.Project masterProj = null;
            
            try
            {
                string partname = prj.PartName;

                if (!string.IsNullOrEmpty(partname))
                {
                    // The master part matching this project part's name is what gets audited; prj
                    // only lends its owner and its Project.xml path.
                    masterProj = GetMasterProjectPart(partname, true);

                    if (masterProj != null)
                    {
                        // Both values and the handler are attached only for this audit. The
                        // finally block detaches them on every exit, including the early return
                        // and an exception.
                        masterProj.OwnerPlantProject = prj.OwnerPlantProject;
                        masterProj.ProjectXmlFile = prj.ProjectXmlFile;         // Needed for local file path lookup.

                        if (handler != null)
                            masterProj.AuditEvents += handler;

                        // The finally block still runs after this return, so the caller gets the
                        // audit result from a master part that has already been detached.
                        return masterProj.Audit(false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
            finally
            {
                if (masterProj != null)
                {
                    masterProj.OwnerPlantProject = null;
                    masterProj.ProjectXmlFile = null;

                    if (handler != null)
                        masterProj.AuditEvents -= handler;
                }

                masterProj = null;
            }

            // Reached when the part name is empty, when no master part is found, or when an
            // exception was handed to HandleError and it returned.
            return Project.CompressAuditError.PartNotFound;
        }

        public void Upgrade(PlantProject plantPrj)
        {
            try
            {
                // Project.xml is upgraded first, then each part's database gets the checkout-state
                // column.
                UpgradeProjectXml(plantPrj);

                foreach (Project prjPart in plantPrj.ProjectParts)
                {
                    PnPDatabase partLink = prjPart.DataLinksManager.GetPnPDatabase();
                    AddCheckOutStateColumn(partLink);
                    // AcceptChanges commits the column added just before, part by part. A failure
                    // in any part stops the loop and leaves later parts unchanged.
                    partLink.AcceptChanges();

                    partLink = null;
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        private void UpgradeProjectXml(PlantProject plantPrj)
        {
            try
            {
                // Check Permission
                if (HasPermissionTo(AccessPermission.EditFile))
                {
                    // get project.xml
                    VaultDocFile vfile = GetDocFile("Project.xml") as VaultDocFile;
                    // Passing true checks Project.xml out. Both branches below must then end that
                    // checkout, either by a check-in or by an undo, or the file stays checked out.
                    XmlDocument doc = GetProjectXml(plantPrj, vfile, true);

                    // Only ProjectVersion decides whether to save; the minor version is written
                    // along with it but not compared. Example: stored "5.0" against current "6.0"
                    // rewrites both elements and checks in, while "5.0" against "5.0" undoes the
                    // checkout.
                    string version = GetDocElement(doc, "ProjectVersion");
                    string versionMinor = GetDocElement(doc, "ProjectVersionMinor");

                    // compare ProjectVersion
                    if (String.Compare(version, plantPrj.Version, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        SetDocElement(doc, "ProjectVersion", plantPrj.Version);
                        SetDocElement(doc, "ProjectVersionMinor", plantPrj.VersionMinor);

                        SaveProjectXml(doc, vfile);

                    }
                    else
                    {
                        ByteArray barray = null;
                        // Undoing releases the checkout taken by GetProjectXml when no change is
                        // needed.
                        UndoCheckoutFile(vfile.File.MasterId, false, out barray, null);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        }

        public override string LocalResolvedFilePath(PnPProjectFile pfile)
        {
            // The folder of the owning project's Project.xml wins, combined with the relative
            // name. Example: ProjectXmlFile "C:\P\Project.xml" and RelativeFileName "PID\a.dwg"
            // give "C:\P\PID\a.dwg". Otherwise the project's own resolved path is used, and with
            // no owner the absolute name.
            if (pfile.OwnerProject != null && pfile.OwnerProject.ProjectXmlFile != null)
            {
                return Path.Combine(Path.GetDirectoryName(pfile.OwnerProject.ProjectXmlFile), pfile.RelativeFileName);
            }
            else if (pfile.OwnerProject != null)
            {
                return pfile.ResolvedFilePath;
            }
            else
            {
                return pfile.AbsoluteFileName;
            }
        }


        public string LocalResolvedFolderPath(PnPProjectFolder pfolder)
        {
            // The same three-step resolution as LocalResolvedFilePath, applied to folders: the
            // folder of Project.xml plus the relative path first, then the resolved path, then the
            // absolute path.
            if (pfolder.OwnerProject != null && pfolder.OwnerProject.ProjectXmlFile != null)
            {
                return Path.Combine(Path.GetDirectoryName(pfolder.OwnerProject.ProjectXmlFile), pfolder.RelativeFolderPath);
            }
            else if (pfolder.OwnerProject != null)
            {
                return pfolder.ResolvedFolderPath;
            }
            else
            {
                return pfolder.AbsoluteFolderPath;
            }
        }


        internal XmlDocument GetProjectXml(PlantProject plantPrj, VaultDocFile vpfile, bool bCheckOut)
        {
            ByteArray barray = null;

            // Checkout writes the file to Project.xml in the local project folder and takes the
            // server checkout. A plain download does neither. Both fill barray, which is then
            // parsed in memory.
            if (bCheckOut)
            {
                GetProjectFolder();     // make sure project folder is created in the server
                CheckoutFile(vpfile.File.Id, CheckoutFileOptions.None, Environment.MachineName, Path.Combine(plantPrj.ProjectFolderPath, @"Project.xml"), string.Empty, true, out barray, null);
            }
            else
            {
                DownloadFile(vpfile.File, out barray, null);
            }

            XmlDocument doc = new XmlDocument();

            using (MemoryStream ms = new MemoryStream(barray.Bytes))
            {
                doc.Load(ms);
            }

            return doc;
        }

        internal void SaveProjectXml(XmlDocument doc, VaultDocFile vpfile)
        {
            ByteArray barray = new ByteArray();

            using (var ms = new MemoryStream())
            {
                doc.Save(ms);
                ms.Position = 0;
                // MemoryStream.ToArray still returns the written bytes after Close, so the buffer
                // is taken after the stream is closed.
                ms.Close();
                barray.Bytes = ms.ToArray();
            }

            // The check-in goes against the master id under the name Project.xml, with the current
            // local time. It completes the checkout taken by GetProjectXml with bCheckOut set.
            CheckinFile(vpfile.File.MasterId, string.Empty, false, DateTime.Now, null, null, false, "Project.xml", FileClassification.None, false, barray, null);
        }

        void SetDocElement(XmlDocument doc, string elementName, string value)
        {
            // A bare element name as XPath matches only direct children of the root element, and
            // only the first match is used. A missing element is created and appended at the end
            // of the root.
            XmlNode node = doc.DocumentElement.SelectSingleNode(elementName);

            if (node == null)
            {
                node = doc.CreateElement(elementName);
                node.InnerText = value;
                doc.DocumentElement.AppendChild(node);
            }
            else
            {
                node.InnerText = value;
            }
        }

        string GetDocElement(XmlDocument doc, string elementName)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(elementName);
            
            if (node != null)
                return node.InnerText;
            
            // A missing element reads as an empty string, so an absent ProjectVersion never equals
            // a non-empty current version and forces a rewrite.
            return string.Empty;
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Checks if the current vault user has the specified permission.
        /// </summary>
        public override bool HasPermissionTo(AccessPermission perm)
        {
            // The cause of a denial is computed but dropped here; callers only get the yes or no
            // answer.
            VaultPermissions? cause = null;
            return HasPermissionTo(GetUserPermissions(), perm, out cause);
        }

        /// <summary>
        /// Checks if the vault item has certain permission in its current life cycle state.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="perm"></param>
        /// <returns></returns>
        public override bool HasLifeCycleStatePermissionTo(DocItem file, LifeCycleAccessPermission perm)
        {
            // Edit and PartEdit on a VaultDocFile are answered by the iteration's lock state
            // alone. A non-Vault item, or a failure while building the iteration, falls through to
            // the ACL check below.
            switch (perm)
            {
                case LifeCycleAccessPermission.Edit:
                case LifeCycleAccessPermission.PartEdit:
                    {
                        VaultDocFile vfile = file as VaultDocFile;

                        if (vfile != null)
                        {
                            try
                            {
                                Entity.FileIteration iter
                                        = new Entity.FileIteration(m_doclogin.Connection, vfile.File);

                                return !iter.IsLocked;
                            }
                            catch { }
                        }
                    }
                    break;
            }


            LifeCycleItem lip = file as LifeCycleItem;

            // This check comes before any ACL test, so a user who is not signed in is denied even
            // on items whose ACL is empty.
            if (m_userSystemId <= 0)    // If the user id cannot be found, the user is not really logged in.
            {
                return false;
            }

            // An item with no ACL, or with an ACL that has no entries, is unrestricted for every
            // permission.
            if (lip.ACL == null || lip.ACL.ACEArray == null || lip.ACL.ACEArray.Length == 0)
                return true;

            try
            {
                foreach (ACE ace in lip.ACL.ACEArray)
                {
                    bool userIsRelated = false;

                    // An entry applies when it names the user directly. For an admin user, it also
                    // applies when the user is a member of the named group, searched through
                    // nested groups. For any other user, it applies whenever that group can be
                    // fetched at all.
                    if (ace.UserGrpId == m_userSystemId)
                        userIsRelated = true;
                    else
                    {
                        if (m_bAdmin)
                        {
                            userIsRelated = IsGroupMember(ace.UserGrpId);
                        }
                        else
                        {
                            userIsRelated = GetGroupById(ace.UserGrpId) != null;
                        }
                    }

                    if (userIsRelated)
                    {
                        // The requested enum value, cast to long, is compared with the permission
                        // ids of the entry. The first applicable entry that carries it grants
                        // access; otherwise the loop moves on.
                        if (ace.PermisArray.FirstOrDefault(perms => perms.Id == (long)perm) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            // Reached when no applicable entry grants the permission, or when any lookup in the
            // loop threw.
            return false;
        }

        internal bool IsGroupMember(long gid)
        {
            // Direct members are checked first, then nested groups depth-first. Example: the user
            // belongs to group 9, which is inside group 4; a test for 4 fails on its users,
            // recurses into 9 and returns true.
            bool bRelated = false;

            GroupInfo ginfo = GetGroupInfoById(gid);

            if (ginfo == null)
                return false;

            bRelated = (ginfo.Users != null) && (ginfo.Users.FirstOrDefault(u => u.Id == m_userSystemId) != null);

            if (!bRelated && ginfo.Groups != null)
            {
                foreach (Autodesk.Connectivity.WebServices.Group g in ginfo.Groups)
                {
                    bRelated = IsGroupMember(g.Id);

                    if (bRelated)
                        break;
                }
            }

            return bRelated;
        }

        /// <summary>
        /// Checks if the specified permissions dictionary contains at least one of the permissions that
        /// grants the specified functionality/access permission .
        /// </summary>
        /// <param name="permis">permissions dictionary.</param>
        /// <param name="perm">PnP access permission.</param>
        /// <returns>true if permissions dictionary contains the access permission.</returns>
        static internal bool HasPermissionTo(Dictionary<VaultPermissions, bool> permis, Autodesk.ProcessPower.ProjectManager.AccessPermission perm, out VaultPermissions? cause)
        {
            // Each product-level permission maps to a fixed set of Vault permissions, all of which
            // must be present. Any other value is denied, with a null cause.
            switch (perm)
            {
                case Autodesk.ProcessPower.ProjectManager.AccessPermission.AllowBrowse:
                    return CheckPermissions(permis, PermissionsToBrowse, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.CreateFirstProject:
                    return CheckPermissions(permis, PermissionsToCreateFirstProject, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.CreateProject:
                    return CheckPermissions(permis, PermissionsToCreateProject, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.EditFile:
                    return CheckPermissions(permis, PermissionsToCheckOutCheckInFile, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.EditFileAndFolder:
                    return CheckPermissions(permis, PermissionsToCheckOutCheckInAddFileFolder, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.EditProjectInfo:
                    return CheckPermissions(permis, PermissionsToEditProjectSettings, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.ManageProjectStructure:
                    return CheckPermissions(permis, PermissionsToManageProjectStructure, out cause);

                case Autodesk.ProcessPower.ProjectManager.AccessPermission.ReviseFile:
                    return CheckPermissions(permis, PermissionsToRevise, out cause);

                default:
                    cause = null;
                    return false;
            }
        }

        /// <summary>
        ///  Find Permissions granted the user related to the doc server.
        /// 
        /// This is a hybrid cache, where the key entries are populated
        /// but their values are determined on demand.
        /// Vault services populates a Permissions array based on the permissions granted the user
        /// for the selected directory or project.
        /// </summary>
        /// <returns> a dictionary whose keys determing the permissions in vault, and its values are whether certain permission is granted.
        /// value true means the permission is granted, however it may be false meaning the 'check not performed'.
        /// value false means the permission is denied.
        /// The dictionary contains all permissions in vault, but only ones granted the user are checked.
        /// </returns>
        private Dictionary<VaultPermissions, bool> GetUserPermissions()
        {
            // A user who is not signed in gets an empty dictionary, so every check that needs at
            // least one permission fails.
            if (m_userSystemId <= 0)
                return new Dictionary<VaultPermissions, bool>();
            
            // The dictionary is fetched once and then reused from m_userPermissions on later
            // calls.
            if (m_userPermissions == null)
            {
                m_userPermissions = GetUserPermissions(ServiceManager, m_userSystemId);
            }

            return m_userPermissions;
        }

        /// <summary>
        /// Find Permissions granted to the user with the specified id.
        /// 
        /// This is a hybrid cache, where the key entries are populated
        /// but their values are determined on demand.
        /// Vault services populates a Permissions array based on the permissions granted the user
        /// for the selected directory or project.
        /// </summary>
        /// <returns> a dictionary whose keys determing the permissions in vault, and its values are whether certain permission is granted.
        /// value true means the permission is granted, however it may be false meaning the 'check not performed'.
        /// value false means the permission is denied.
        /// The dictionary contains all permissions in vault, but only ones granted the user are checked.
        /// </returns>
        static internal Dictionary<VaultPermissions, bool> GetUserPermissions(WebServiceManager sm, long userId)
        {
            if (userId <= 0)
                return null;

            using (new Timer("GetUserPermissions"))
            {
                Dictionary<VaultPermissions, bool> permissions = new Dictionary<VaultPermissions, bool>();


                // Every permission id granted to the user becomes a key with the value false.
                // CheckPermissions only tests whether a key is present, so the stored values do
                // not affect the result.
                Permis[] permisArray = sm.AdminService.GetPermissionsByUserId(userId);

                foreach (Permis p in permisArray)
                {
                    try
                    {
                        permissions[(VaultPermissions)(int)p.Id] = false;
                    }
                    catch
                    { 
                    }
                }
                return permissions;
            }
        }

        

        /// <summary>
        /// Check if all of the specified permissions is granted or not.
        /// </summary>
        internal bool CheckPermissions(VaultPermissions[] permisToCheck, out VaultPermissions? cause)
        {
            cause = null;

            // An empty or null requirement passes without fetching the user's permissions.
            if (permisToCheck == null || permisToCheck.Length == 0)
                return true;

            return CheckPermissions(GetUserPermissions(), permisToCheck, out cause);
        }

        /// <summary>
        /// Returns true if all of the permission names in the specified array also
        /// exist in the specified permission dictionary.
        /// </summary>
        static internal bool CheckPermissions(Dictionary<VaultPermissions, bool> permis, VaultPermissions[] permisToCheck, out VaultPermissions? cause)
        {
            cause = null;

            if (permisToCheck == null || permisToCheck.Length == 0)
                return true;

            // The first required permission that is missing stops the scan and becomes the cause.
            // Example: requiring [A, B] when only A is held returns false with cause B.
            foreach (VaultPermissions p in permisToCheck)
            {
                if (!permis.ContainsKey(p))
                {
                    cause = p;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Raises DocumentService exception if the user does not have all the specified permissions.
        /// </summary>
        /// <param name="permiss">Vault permissions</param>
        internal void ThrowIfNoPermissions(VaultPermissions[] permiss)
        {
            VaultPermissions? cause = null;

            if (!CheckPermissions(permiss, out cause))
            {
                List<Tuple<string, string>> args = new List<Tuple<string, string>>();

                // The missing permission's name goes into the exception arguments under
                // PERMISSION_NAME when it is known.
                if (cause != null)
                    args.Add(new Tuple<string, string>("PERMISSION_NAME", cause.ToString()));

                throw new DocumentServiceException(ErrorCode.PermissionInsufficient, args, null);
            }
        }




        public bool CheckFolderPermissions(DocFolder folder, FolderPermissions requiredPermissions)
        {
            return false;
        }

        public bool CheckFolderPermissions(DocFile file, FolderPermissions requiredPermissions)
        {
            return false;
        }

        #endregion

        #region Utility

        Autodesk.Connectivity.WebServices.User GetUserInfoById(long userId)
        {
            using (new Timer(string.Format("GetUserInfoById ('{0}')", userId)))
            {
                Autodesk.Connectivity.WebServices.User user = null;
                
                // With no login or a non-positive id, null is returned before the cache is
                // consulted.
                if (m_login == null || userId <= 0)
                    return null;

                if (!m_usersCache.TryGetValue(userId, out user))
                {
                    try
                    {
                        user = AdminService.GetUserByUserId(userId);
                    }
                    catch (Exception)
                    { 
                    }

                    // A failed lookup stores null, so it is not retried until ClearVaultItemCaches
                    // runs.
                    m_usersCache[userId] = user;
                }

                return user;
            }
        }

        Autodesk.Connectivity.WebServices.Group GetGroupById(long groupId)
        {
            using (new Timer(string.Format("GetGroupById ('{0}')", groupId)))
            {
                Autodesk.Connectivity.WebServices.Group grp = null;

                if (m_login == null || groupId <= 0)
                    return null;

                if (!m_userGroupCache.TryGetValue(groupId, out grp))
                {
                    try
                    {
                        grp = AdminService.GetGroupById(groupId);
                    }
                    catch (Exception)
                    {
                    }

                    // Null from a failed lookup is cached as well. HasLifeCycleStatePermissionTo
                    // therefore keeps treating that group as unrelated until the caches are
                    // cleared.
                    m_userGroupCache[groupId] = grp;
                }

                return grp;
            }
        }

        GroupInfo GetGroupInfoById(long groupId)
        {
            using (new Timer(string.Format("GetGroupInfoById ('{0}')", groupId)))
            {
                GroupInfo grp = null;

                if (m_login == null || groupId <= 0)
                    return null;

                if (!m_userGroupInfoCache.TryGetValue(groupId, out grp))
                {
                    try
                    {
                        grp = AdminService.GetGroupInfoByGroupId(groupId);
                    }
                    catch (Exception)
                    {
                    }

                    // A null result is cached too, and IsGroupMember treats such a group as having
                    // no members.
                    m_userGroupInfoCache[groupId] = grp;
                }

                return grp;
            }
        }

        ACL GetStateACLById(long stateId)
        {
            using (new Timer(string.Format("GetStateACLById ('{0}')", stateId)))
            {
                ACL acl = null;

                if (m_login == null || stateId <= 0)
                    return null;

                // Lifecycle state ACLs are cached per state id and shared by all files in that
                // state. A failed lookup is not cached and yields an ACL that grants nothing.
                if (!m_stateACLCache.TryGetValue(stateId, out acl))
                {
                    try
                    {
                        acl = ServiceManager.LifeCycleService.GetStateACLByLifeCycleStateId(stateId);
                        m_stateACLCache[stateId] = acl;
                    }
                    catch (Exception)
                    {
                        // Tracing this default entry through HasLifeCycleStatePermissionTo: its
                        // group id 0 never equals a signed-in user's positive id. Both group
                        // lookups return null for id 0, so the entry never applies and the check
                        // returns false.
                        acl = new ACL { ACEArray = new ACE[] { new ACE() } };
                    }
                }

                return acl;
            }
        }

        void ClearVaultItemCaches()
        {
            // All four lookup caches are emptied together, so changes to users, groups or state
            // ACLs on the server are seen on the next lookup.
            m_stateACLCache.Clear();
            m_usersCache.Clear();
            m_userGroupCache.Clear();
            m_userGroupInfoCache.Clear();
        }

        internal void ExpireFileCache()
        {
            // The item caches are cleared before the file cache is expired. The file cache is
            // expired only when it exists.
            ClearVaultItemCaches();

            if (m_fileCache != null)
                m_fileCache.Expire();
        }

        #endregion

        internal void NotifyDocOperationProgessAdded(string itemName)
        {
            // The event is raised only when someone subscribed. The same pattern is used by every
            // notifier below.
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Adding, itemName));
        }

        internal void NotifyDocOperationProgessDownloaded(string itemName)
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Downloading, itemName));
        }
        internal void NotifyDocOperationProgessConflicted(string itemName)
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Conflicting, itemName));
        }

        internal void NotifyDocOperationProgessRemoved(string itemName)
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Removing, itemName));
        }

        internal void NotifyDocOperationProgessUpdated(string itemName)
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Updating, itemName));
        }

        internal void NotifyDocOperationProgessLocking()
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Locking, string.Empty));
        }

        internal void NotifyDocOperationProgessCustom(string msg)
        {
            if (DocProgressEventHandler != null)
                DocProgressEventHandler(this, new NotifyDocumentActivityProgressEventArgs(DocumentActivityType.Custom, msg));
        }

        /// <summary>
        /// A subscriber can repair the sign-in by setting Fixed and a new Url. The url is replaced
        /// only when Fixed is set, and the method returns false when nobody subscribed.
        /// </summary>
        bool FireUnableToSignIn(int reason, ref string url, Exception ex)
        {
            bool fixIt = false;

            if (UnableToSignIn != null)
            {
                UnableToSignInEventArgs e
                    = new UnableToSignInEventArgs(reason, url, ex);

                e.Name = ProjectName;

                UnableToSignIn(this, e);

                fixIt = e.Fixed;

                if (fixIt)
                    url = e.Url;
            }

            return fixIt;
        }

        internal void NotifyFileUploaded(long size)
        {
            // The first argument true marks an upload; NotifyFileDownloaded passes false for the
            // same event.
            if (FileTransferHandler != null)
                FileTransferHandler(this, new FileTransferEventArgs(true, size));
        }

        internal void NotifyFileDownloaded(long size)
        {
            if (FileTransferHandler != null)
                FileTransferHandler(this, new FileTransferEventArgs(false, size));
        }

        #region Serialization

        public void ToXmlFile(string filename)
        {
            // Closing the writer also closes the file it created.
            StreamWriter writer = new StreamWriter(filename);
            
            ToXmlStreamWriter(writer);

            writer.Close();
        }

        public void ToXmlStream(System.IO.Stream stream)
        {
            // Closing the writer also closes the stream the caller passed in.
            StreamWriter writer = new StreamWriter(stream);

            ToXmlStreamWriter(writer);

            writer.Close();
        }

        public void ToXmlStreamWriter(StreamWriter writer)
        {
            // The whole server object is written through the shared s_serializer.
            s_serializer.Serialize(writer, this);
        }

        public static VaultDocumentServer FromXmlFile(string filename)
        {
            StreamReader reader = new StreamReader(filename);
            VaultDocumentServer server = null;

            try
            {
                server = VaultDocumentServer.FromXmlStreamReader(reader);
            }
            catch (Exception)
            {
                // The reader is closed on both the failure and the success path, and the original
                // exception is rethrown unchanged.
                reader.Close();
                throw;
            }

            reader.Close();

            return server;
        }

        public static VaultDocumentServer FromXmlStream(System.IO.Stream stream)
        {
            // Closing the reader also closes the stream the caller passed in, whether or not
            // deserialization succeeds.
            StreamReader reader = new StreamReader(stream);
            VaultDocumentServer server = null;

            try
            {
                server = VaultDocumentServer.FromXmlStreamReader(reader);
            }
            catch (Exception)
            {
                reader.Close();
                throw;
            }

            reader.Close();

            return server;
        }

        public static VaultDocumentServer FromXmlStreamReader(StreamReader reader)
        {
            // The cast fails if the XML describes a different root type.
            return (VaultDocumentServer)s_serializer.Deserialize(reader);
        }

        #endregion

        public override bool IsProductVersionOk(string productName, string productVersion)
        {
            return true;
        }

        public void SubscribePubnub(string newPlantProjectId = null)
        {
        }

        public void ReleaseClient(string region, string sessionId)
        {
        }
    }
}
