/*
 * Manages a session with an Autodesk Vault server for a Plant document server, and the project and
 * folder operations built on that session. SignIn reads settings from a connection-string style
 * URL and an optional VaultDocLogIn. It then sets up a web service manager, probes admin rights,
 * resolves the project folder and looks up the Plant property definitions that later calls depend
 * on. Most public members require m_login to be set, and SignOut releases the service manager only
 * when it is owned, clears caches and closes master database links. Project discovery searches for
 * anchor files by property, and CreateProjectFolder adds any missing definitions and categories
 * first. Folder helpers create or find backslash-separated paths, and GetProjectFolder caches the
 * resolved folder and starts a background file cache that InvalidateCache and SignOut expire.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;

using System.Collections.Specialized;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.VaultService
{
    public partial class VaultDocumentServer : DocumentServer, IDisposable
    {
        #region IPnPDocumentServer implementation

        /// <summary>
        /// Settings come from two sources: key/value pairs parsed from url, and then a
        /// VaultDocLogIn, whose server, vault and user id overwrite the parsed ones. For example,
        /// if url names vault b and the VaultDocLogIn names vault c, the session uses c. Any
        /// failure leaves m_login null, so SignedIn stays false and the call can be retried.
        /// </summary>
        public override void SignIn(DocLogIn login, string url)
        {
            // A second sign-in without SignOut is refused, because m_login is the flag SignedIn
            // reports.
            if (null != m_login) throw new DocumentServiceException(ErrorCode.eAlreadySignedIn);
            // A null login is accepted and means the settings come only from url; a non-null one
            // must already be logged in.
            if (login != null && !login.LoggedIn) throw new DocumentServiceException(ErrorCode.eInvalidUser);

            InitializeVaultClientFramework();

            VaultDocLogIn vdl = login as VaultDocLogIn;
            bool bMasterDbConnect = true;  // default is to connect to master database.

            string server = string.Empty;
            string vault = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                // DbConnectionStringBuilder serves only as a parser for semicolon-separated
                // key=value pairs. Absent keys leave the current values, so fields such as
                // m_password and m_projectPath keep whatever an earlier call stored.
                DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder() { ConnectionString = url };
                object oResult = string.Empty;

                if (dcsb.TryGetValue(VaultDocumentServer.ParamServer, out oResult)) server = Convert.ToString(oResult);
                if (dcsb.TryGetValue(VaultDocumentServer.ParamUserId, out oResult)) m_userid = Convert.ToString(oResult);
                if (dcsb.TryGetValue(VaultDocumentServer.ParamPassword, out oResult)) m_password = Convert.ToString(oResult);
                if (dcsb.TryGetValue(VaultDocumentServer.ParamVault, out oResult)) vault = Convert.ToString(oResult);
                if (dcsb.TryGetValue(VaultDocumentServer.ParamProject, out oResult)) m_project = Convert.ToString(oResult);
                if (dcsb.TryGetValue(VaultDocumentServer.ParamProjectFolder, out oResult)) m_projectPath = Convert.ToString(oResult);

                // bool.TryParse sets its result to false when parsing fails, so the master
                // database check is skipped when this key is present and reads false or cannot be
                // parsed.
                if (dcsb.TryGetValue(VaultDocumentServer.ParamMasterDbConnect, out oResult)) bool.TryParse(Convert.ToString(oResult), out bMasterDbConnect); ;
            }

            if (vdl != null)
            {
                // The login object is stored and its Windows-authentication flag copied; the
                // password still comes only from url.
                m_doclogin = vdl;
                server = vdl.Server;
                vault = vdl.Vault;
                m_userid = vdl.UserId;
                m_bIsWindowsAuthneticaton = vdl.IsWindowAuthentication;
            }

            // m_server and m_vault are not cleared by SignOut, so once set they pin every later
            // sign-in on this instance to the same server and vault, compared case-insensitively.
            // A different vault is reported with the same server-changed error code.
            if (!string.IsNullOrEmpty(m_server) && string.Compare(m_server, server, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // it is not allowed to sign user into a different server
                throw new DocumentServiceException(ErrorCode.eFileServerNameChanged);
            }
            if (!string.IsNullOrEmpty(m_vault) && string.Compare(m_vault, vault, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // it is not allowed to sign user into a different vault.
                throw new DocumentServiceException(ErrorCode.eFileServerNameChanged);
            }
            m_server = server;
            m_vault = vault;

            try
            {
                // The cached project folder is dropped so that GetProjectFolder below resolves it
                // again for this session.
                m_projectFolder = null;
                ServerIdentities serverIds = new ServerIdentities() { FileServer = Server };
                m_login = new UserPasswordCredentials(serverIds, Vault, UserId, Password, LicensingAgent.Server);
                // A service manager supplied by the VaultDocLogIn is borrowed and marked not
                // owned, so SignOut and the failure paths never dispose it. Otherwise a new one is
                // created from the credentials and owned here.
                if (vdl != null)
                {
                    m_serviceManager = vdl.ServiceManager;
                    m_ownServiveManager = false;
                }
                else
                {
                    m_serviceManager = new WebServiceManager(m_login);
                    m_ownServiveManager = true;
                }
                m_serviceManager.ReSignIn = true;
                m_userSystemId = m_serviceManager.SecurityService.Session.User.Id;
                // Cleared so that no permission set from an earlier session remains.
                m_userPermissions = null;

                m_wkgrp = m_serviceManager.ReplicationService.GetLocalWorkgroup();

                // Admin rights are probed by a call to AdminService with the user's own id. Any
                // exception, whatever its cause, marks the user as non-admin and does not fail the
                // sign-in.
                try
                {
                    // checking user is an admin
                    AdminService.GetUserInfoByUserId(m_userSystemId);
                    m_bAdmin = true;
                }
                catch
                {
                    // treated as non-admin
                    m_bAdmin = false;
                }

                // The return value is ignored; the call caches the project folder and starts the
                // file cache. A failure to find or validate the project ends in a
                // DocumentServiceException. With no project name and no project path it does
                // nothing.
                GetProjectFolder();

                if (bMasterDbConnect)
                {
                    VerifyMasterDb();
                }

                // Definitions are looked up by name in one fetched list. Any that does not exist
                // stays null, which GetDocProjects treats as no projects and CreateProjectFolder
                // fills in by adding the definition.
                PropDefInfo[] propDefinition = GetPropertyDefinitionInfo();
                m_plantPartDef = GetPropertyDefinition(PlantProjectPart, propDefinition);
                m_plantFileGuid = GetPropertyDefinition(PlantFileGuid, propDefinition);
                m_plantSyncGuid = GetPropertyDefinition(PlantSyncGuid, propDefinition);
                m_anchorTagDef = GetPropertyDefinition(PlantAnchorTag, propDefinition);
                m_projectDescDef = GetPropertyDefinition(PlantProjectDesc, propDefinition);
            }
            catch (DocumentServiceException)
            {
                m_login = null; // clean up after a failed sign-in
                if (null != m_serviceManager && m_ownServiveManager)
                    m_serviceManager.Dispose();

                m_serviceManager = null;
                m_adminService = null;

                ClearVaultItemCaches();
                // Rethrown unchanged so the caller sees the specific error code.
                throw;
            }
            catch (Exception e)
            {
                m_login = null; // clean up after a failed sign-in
                if (null != m_serviceManager && m_ownServiveManager)
                    m_serviceManager.Dispose();

                m_serviceManager = null;
                m_adminService = null;

                ClearVaultItemCaches();
                // Any other exception is passed to HandleError with eInvalidUser as the error
                // code.
                HandleError(e, ErrorCode.eInvalidUser);
            }
        }

        /// <summary>
        /// Releases session state in this order: drop the credentials, dispose the service manager
        /// only if owned, clear the item caches, stop the background cache builder, expire the file
        /// cache, then close each master database link. m_server and m_vault are kept.
        /// </summary>
        public override void SignOut()
        {
            // No known Signout method. Dispose of resources for now.
            if (null != m_login)
                m_login = null;
            if (null != m_serviceManager && m_ownServiveManager)
                m_serviceManager.Dispose();

            m_serviceManager = null;
            m_adminService = null;

            ClearVaultItemCaches();
            if (m_fileCache != null)
            {
                m_fileCache.StopBackgroundCacheBuilder();
            }
            ExpireFileCache();

            // remove links to SQL server
            foreach (KeyValuePair<string, Tuple<Project, PnPDatabase>> kvp in m_masterdlms)
            {
                // Each entry holds a Project, a PnPDatabase or both. The Project is closed when
                // present, otherwise the database, and a failure on one entry does not stop the
                // others.
                try
                {
                    // no way to verify that SQL connections are open...
                    if (kvp.Value.Item1 != null)
                    {
                        kvp.Value.Item1.Close();
                    }
                    else if (kvp.Value.Item2 != null)
                    {
                        kvp.Value.Item2.Close();
                    }
                }
                catch (Exception)
                {
                    // not much we can do here, ignore it and move on
                }
            }
            // Clearing the map means a later sign-in starts with no master database links.
            m_masterdlms.Clear();
        }

        public void ManageProject(PlantProject plantProj)
        {
            // Each project part is enlisted in turn; a Plant project with no parts enlists
            // nothing.
            foreach (Project project in plantProj.ProjectParts)
            {
                EnlistTablesToTombstoneManagement(project);
            }
        }

        public override bool SignedIn
        {
            // Reports only whether credentials exist; it does not contact the server.
            get { return null != m_login; }
        }

        public override string SignInUrl
        {
            // Builds the inverse of what SignIn parses: server, user id and vault always, project
            // name and folder only when non-empty. The password is never written, so signing in
            // again with this string keeps whatever m_password already holds.
            get
            {
                DbConnectionStringBuilder dcsb = new DbConnectionStringBuilder();
                dcsb[VaultDocumentServer.ParamServer] = Server;
                dcsb[VaultDocumentServer.ParamUserId] = UserId;
                dcsb[VaultDocumentServer.ParamVault] = Vault;

                if (!string.IsNullOrEmpty(ProjectName))
                    dcsb[VaultDocumentServer.ParamProject] = ProjectName;
                if (!string.IsNullOrEmpty(ProjectFolderPath))
                    dcsb[VaultDocumentServer.ParamProjectFolder] = ProjectFolderPath;

                return dcsb.ConnectionString;
            }
        }

        public override string RootFolderName
        {
            // Requires a session and browse permission, and returns an empty string when the
            // server gives no root folder.
            get
            {
                string name = string.Empty;

                if (null == m_login)
                    throw new DocumentServiceException(ErrorCode.eNotSignedIn);

                ThrowIfNoPermissions(PermissionsToBrowse);

                Folder root = ServiceManager.DocumentService.GetFolderRoot();
                if (null != root)
                {
                    name = root.Name;
                }

                return name;
            }
        }

        public string DisplayRegion { get; set; }

        /// <summary>
        /// A path not found in the vault, which the service reports as a folder with Id -1, counts
        /// as valid. An existing library folder or an existing Plant project folder does not.
        /// </summary>
        public bool IsValidDocFolderForPlantProjects(string vaultDir)
        {
            Folder[] folders = ServiceManager.DocumentService.FindFoldersByPaths(new string[] { vaultDir });
            if (folders[0].Id == -1)
            {
                return true;  // dir is not in vault.
            }
            Folder folder = folders[0];
            if (folder != null)
            {
                //    a) Are folders named “Programs” wrappers for the multiple disciplines for Plant Projects – NOT VALID
                if (folder.IsLib == true)
                    return false;
                //   b) Is a folder containing a Plant Project (or potentially nested sub-discipline projects) valid – NOT VALID (yet?)
                if (IsProjectFolder(folder) == true)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the names of the immediate children of vaultDir only, since the recursion flag
        /// passed is false. A path not found in the vault gives an empty collection rather than an
        /// error, and no sign-in or permission check is made here.
        /// </summary>
        public StringCollection GetChildFolders(string vaultDir)
        {
            StringCollection childFolders = new StringCollection();
            Folder[] folders = ServiceManager.DocumentService.FindFoldersByPaths(new string[] { vaultDir });
            if (folders[0].Id == -1)
            {
                return childFolders;  // dir is not in vaul
            }
            Folder[] childfolds = ServiceManager.DocumentService.GetFoldersByParentId(folders[0].Id, false);
            if (childfolds != null)
            {
                foreach (Folder folder in childfolds)
                {
                    childFolders.Add(folder.Name);
                }
            }
            return childFolders;
        }

        public override DocProject[] GetDocProjects()
        {
            // Runs the search on a worker task and waits on it through NonBlockingWait, so
            // synchronous callers get a plain array.
            return NonBlockingWait(Task.Run(async () => { return await GetDocProjectsImp(); }));
        }

        private async Task<DocProject[]> GetDocProjectsImp()
        {

            // Yield makes the method hand back a pending task at once and run the rest as a
            // continuation.
            await Task.Yield();

            if (null == m_login)
                throw new DocumentServiceException(ErrorCode.eNotSignedIn);

            ThrowIfNoPermissions(PermissionsToBrowse);

            // Anchor property def id is how we determine which folders are plant project folders
            if (m_anchorTagDef == null)
            {
                // Without the anchor definition no file can carry the tag, so an empty array is
                // returned instead of an error.
                return new DocProject[] { };
            }

            List<DocProject> projects = new List<DocProject>();

            using (Timer t = new Timer("GetDocProjects ()"))
            {
                SrchSort[] pSrchSort = new SrchSort[] { };
                string bookmark = null;      // bookmark that is used if the query is spread over multiple pages
                SrchStatus status;

                // SrchCond properties to Search for the PlantProject property
                SrchCond[] sc = new SrchCond[1];
                // A single condition tests the anchor property against the text PlantProject using
                // operator code 3. CreateProjectFolder gives this property PlantProject as its
                // default value.
                sc[0] = new SrchCond();

                // Property definition id
                sc[0].PropDefId = m_anchorTagDef.Id;

                // always use the workingfolder property type
                sc[0].PropTyp = PropertySearchType.SingleProperty;

                // Search operator
                sc[0].SrchOper = 3;

                // this argument is not used in the context of searching for a single property
                sc[0].SrchRule = SearchRuleType.Must;

                // Value
                sc[0].SrchTxt = "PlantProject";

                // The search is rooted at the vault's root folder.
                Folder folderRoot = ServiceManager.DocumentService.GetFolderRoot();

                do
                {
                    // Each call returns one page and updates bookmark; the loop ends when the
                    // service hands back an empty bookmark.
                    FileFolder[] ffs = ServiceManager.DocumentService.FindFileFoldersBySearchConditions(sc, pSrchSort, new long[] { folderRoot.Id }, true, true, ref bookmark, out status);

                    if ((ffs != null) && (ffs.Length != 0))
                    {
                        foreach (FileFolder ff in ffs)
                        {
                            // find .pnp file
                            if (ff.File != null && string.Compare(Path.GetFileName(ff.File.Name), MetadataAnchor, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // found an .pnp file, containing valid anchor
                                Folder f = ff.Folder;
                                // .pnp file must reside directly under project directory
                                if (IsProjectFolder(f))
                                {
                                    VaultDocFolder vf = new VaultDocFolder(ff.Folder, null);
                                    // The user name passed to the project is the file's
                                    // CreateUserName only when the file is checked out, and empty
                                    // otherwise.
                                    VaultDocProject vp = new VaultDocProject(ff.File, ff.File.CheckedOut ? ff.File.CreateUserName : string.Empty, vf);

                                    projects.Add(vp);
                                }
                            }
                        }
                    }
                }
                while (!string.IsNullOrEmpty(bookmark));

                // is the RDS-specified property tag available?
                if (m_projectDescDef != null)
                {
                    // yes it is available, retrieve project description
                    int GetBatchSize = 100;
                    // break projects into batches of 100
                    int nProjects = projects.Count;
                    // Descriptions are fetched in batches. Ids accumulate until 100 have been
                    // collected or the last project is reached. With 250 projects, requests go out
                    // after the 100th, 200th and 250th, each holding the ids gathered since the
                    // previous clear.
                    int nProjCount = 0;
                    // Results come back keyed by EntityId, and the map leads each value back to
                    // its project. A file id seen twice keeps the later project.
                    Dictionary<long, VaultDocProject> projectsMap = new Dictionary<long, VaultDocProject>();
                    List<long> ids = new List<long>();
                    long[] propertyIds = new long[] { m_projectDescDef.Id };
                    foreach (DocProject project in projects)
                    {
                        // convert to a VaultDocProject
                        VaultDocProject vdp = project as VaultDocProject;

                        // save in a dictionary keyed to the File Id
                        long fileId = vdp.File.Id;

                        projectsMap[fileId] = vdp;

                        // save in an array of File Ids
                        ids.Add(fileId);

                        // do a batch fetch of 100 properties at a time
                        if (++nProjCount == nProjects || (nProjCount % GetBatchSize) == 0)
                        {
                            try
                            {
                                // A failing batch is swallowed: projects in it get no description,
                                // while later batches still run.
                                PropInst[] properties = ServiceManager.PropertyService.GetProperties("FILE", ids.ToArray(), propertyIds);
                                if (properties != null)
                                {
                                    // now, loop through all of the properties to set the description for each project
                                    foreach (PropInst prop in properties)
                                    {
                                        // Null values and entity ids not in the map are skipped. A
                                        // value that cannot be converted to a string leaves that
                                        // project's description unset.
                                        if (prop.Val != null)
                                        {
                                            if (projectsMap.TryGetValue(prop.EntityId, out VaultDocProject vdp1))
                                            {
                                                // found the project in our dictionary, now set the description
                                                try
                                                {
                                                    vdp1.Description = Convert.ToString(prop.Val);
                                                }
                                                catch
                                                {
                                                    // ignore this property and move onto the next
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                /// ignore the erorr, move onto the next batch
                            }
                            // Clearing after each request keeps every batch to at most 100 ids.
                            ids.Clear();
                        }
                    }
                }
            }

            return projects.ToArray();
        }

        /// <summary>
        /// Only the three listed capabilities are answered explicitly; any other value returns
        /// false.
        /// </summary>
        public override bool SupportCapability(Capabilities capability)
        {
            // Here the document server tells what optional capabilities it supports:
            switch (capability)
            {
                case Capabilities.TemplateModelVaultFolderCatogories:
                    return true;  // We support vault folder categories
                case Capabilities.PermissionsEnforcement:
                    return true;  // We support control of actions based on user permissions
                case Capabilities.OverwriteWithRules:
                    return false; // We do not support re-write of files checked-in by client
            }
            return false;
        }

        /// <summary>
        /// Finds the folder category by display name PlantProject or by its system name, compared
        /// case-insensitively, and creates it when missing unless bCheckOnly is true. Returns its
        /// id, or -1 when none is found in check-only mode or when an exception goes to HandleError
        /// and that call returns.
        /// </summary>
        private long GetDefaultFolderCategory(bool bCheckOnly)
        {
            WebServiceManager mgr = this.ServiceManager;
            long foldcatId = -1;

            try
            {
                // First search for the Plant Project folder category
                Cat fileCat = null;
                Cat[] cats = mgr.CategoryService.GetCategoriesByEntityClassId("Folder", true);
                if (cats != null)
                {
                    foreach (Cat cat in cats)
                    {
                        if (string.Compare(cat.Name, "PlantProject", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                            string.Compare(cat.SysName, PlantProjectFolderCatSysName, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            fileCat = cat;
                            break;
                        }
                    }
                }

                // If no Plant Project File category is found, create one...
                if (fileCat == null && bCheckOnly == false)
                {
                    // The hex literal exceeds int.MaxValue, so unchecked reinterprets its bits as
                    // a negative int for the color argument.
                    int plantcolor = unchecked((int)(0xff92b0e3));
                    fileCat = mgr.CategoryService.AddCategory("Folder", PlantProjectFolderCatSysName, "PlantProject", plantcolor, "Plant Project Tag", BehaviorAssignmentType.Default);
                }

                if (fileCat != null)
                {
                    foldcatId = fileCat.Id;
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }
            return foldcatId;
        }

        /// <summary>
        /// Ensures the folder category, adds each Plant property definition that sign-in did not
        /// find, caches the file category id, then creates name under VaultLocation with that
        /// category. Definitions added here are stored in the fields, so later calls on this
        /// instance reuse them instead of adding them again.
        /// </summary>
        public DocFolder CreateProjectFolder(string name)
        {
            try
            {
                ThrowIfNoPermissions(PermissionsToCreateProject);

                WebServiceManager mgr = this.ServiceManager;
                // false asks for the category to be created if absent; a -1 result would still be
                // passed on to AddFolderWithCategory.
                long foldcatId = GetDefaultFolderCategory(false);

                // First search for the Plant Project properties (FileGuid, ProjectPart, SyncGuid)
                if (m_plantFileGuid == null)
                {
                    PropDefInfo fileGuidInfo = mgr.PropertyService.AddPropertyDefinition(PlantFileGuidSystemName,
                        PlantFileGuid, DataType.String, true, true, string.Empty,
                        new string[] { "FILE" }, null, null, null);
                    m_plantFileGuid = fileGuidInfo.PropDef;
                }

                if (m_plantPartDef == null)
                {
                    // This is the only definition applied to folders as well as files.
                    PropDefInfo partInfo = mgr.PropertyService.AddPropertyDefinition(PlantProjectPartSystemName,
                        PlantProjectPart, DataType.String, true, true, string.Empty,
                        new string[] { "FILE", "Folder" }, null, null, null);
                    m_plantPartDef = partInfo.PropDef;
                }

                if (m_plantSyncGuid == null)
                {
                    PropDefInfo syncGuidInfo = mgr.PropertyService.AddPropertyDefinition(PlantSyncGuidSystemName,
                        PlantSyncGuid, DataType.String, true, true, string.Empty,
                        new string[] { "FILE" }, null, null, null);
                    m_plantSyncGuid = syncGuidInfo.PropDef;
                }

                // Next search for the Plant Project Anchor tag property
                if (m_anchorTagDef == null)
                {
                    // The anchor defaults to PlantProject, the same text GetDocProjects searches
                    // for.
                    PropDefInfo anchorInfo = mgr.PropertyService.AddPropertyDefinition(PlantAnchorTagSystemName,
                        PlantAnchorTag, DataType.String, true, true, "PlantProject", // default must be 'PlantProject'
                        new string[] { "FILE" }, null, null, null);
                    m_anchorTagDef = anchorInfo.PropDef;
                }

                // Next search for the Plant Project Description property
                if (m_projectDescDef == null)
                {
                    PropDefInfo descInfo = mgr.PropertyService.AddPropertyDefinition(PlantProjectDescSystemName,
                        PlantProjectDesc, DataType.String, true, true, string.Empty,
                        new string[] { "FILE" }, null, null, null);
                    m_projectDescDef = descInfo.PropDef;
                }

                // Next search for the "PlantProject" file category
                m_fileCatId = GetDefaultFileCategory();

                // Create new folder in vault
                Folder parentFolder = mgr.DocumentService.GetFolderByPath(VaultLocation);
                // A missing VaultLocation folder fails with eNoPath; the property definitions and
                // category added above stay in place.
                if (parentFolder == null)
                    throw new DocumentServiceException(ErrorCode.eNoPath);
                Folder newfolder = mgr.DocumentServiceExtensions.AddFolderWithCategory(name, parentFolder.Id, false, foldcatId);
                return MakeVaultDocFolder(newfolder);
            }
            catch (Exception e)
            {
                try
                {
                    HandleError(e);  // throws exception if there is an error
                }
                catch (DocumentServiceException sde)
                {
                    // An already existing folder is reported with a distinct code for the case
                    // where the server was already set up. Every other DocumentServiceException is
                    // rethrown as HandleError produced it.
                    if (sde.Error == ErrorCode.eFolderAlreadyExists)
                    {
                        sde = new DocumentServiceException(ErrorCode.eFolderAlreadyExists_AfterServerAlreadySetup);
                    }
                    throw sde;
                }


            }
            // Reached only if HandleError returns without throwing.
            return null;
        }

        /// <summary>
        /// An item with a project folder gets that folder and any missing ancestors created. An
        /// item without one but with a relative file name gets the file's directory created under
        /// the project folder. Returns null when neither applies, and the whole call runs inside an
        /// ExpireCache scope.
        /// </summary>
        public DocFolder CreateDocumentFolder(PnPProjectItem pItem, string comments, bool bSyncMasterDb)
        {
            if (null == m_login)
                throw new DocumentServiceException(ErrorCode.eNotSignedIn);

            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);

            DocFolder docfolder = null;

            using (ExpireCache cc = new ExpireCache(this))
            {
                if (!string.IsNullOrEmpty(pItem.Folder))
                {
                    Project project = pItem.OwnerProject;
                    PnPProjectFolder folder = project.GetFolder(pItem.Folder);
                    if (folder != null)
                    {
                        docfolder = GetDocFolder(folder);
                        // Ancestors are walked upward until one exists in the vault, and each
                        // missing one is pushed. For A\B\C with only A present, the stack holds C
                        // with B on top and docfolder is A, so B is created under A and then C
                        // under B.
                        if (docfolder == null)
                        {
                            // Here we collect folders that don't exist (possibly nested)
                            Stack<PnPProjectFolder> missingFolders = new Stack<PnPProjectFolder>();
                            missingFolders.Push(folder);

                            PnPProjectFolder parentFolder = project.GetFolder(folder.Folder);
                            while (parentFolder != null)
                            {
                                docfolder = GetDocFolder(parentFolder);
                                if (docfolder != null)
                                {
                                    break;
                                }
                                else
                                {
                                    missingFolders.Push(parentFolder);
                                    parentFolder = project.GetFolder(parentFolder.Folder);
                                }
                            }

                            // Now proceed setting up the missing folders (top down)
                            if (missingFolders.Count > 0)
                            {
                                while (missingFolders.Count > 0)
                                {
                                    // With no existing ancestor, creation starts under the
                                    // project's drawing directory, searched for under the project
                                    // folder. That directory is used only on exactly one match;
                                    // otherwise docfolder stays null when passed to
                                    // AddProjectFolder.
                                    if (docfolder == null)
                                    {
                                        // Use proj-dir name as the current folder in Vault
                                        string vaultProjFolder = project.ProjectDwgDirectoryRelative;
                                        DocFolder projfolder = GetProjectFolder();
                                        DocFolder[] found = FindFolders(projfolder, vaultProjFolder, true);
                                        if (found != null && found.Length == 1)
                                        {
                                            docfolder = found[0];
                                        }
                                    }

                                    PnPProjectFolder miff = missingFolders.Pop();
                                    // Each created folder becomes the parent for the next one
                                    // popped.
                                    docfolder = AddProjectFolder(miff, docfolder, bSyncMasterDb, false) as DocFolder;
                                }
                            }
                        }
                    }
                }
                else
                {
                    string sDwgFolder = string.Empty;
                    string strprojectfilerelative = string.Empty;
                    Project project = pItem.OwnerProject;
                    PnPProjectFile pPnPProjectFile = pItem as PnPProjectFile;
                    if (null != pPnPProjectFile)
                    {
                        strprojectfilerelative = pPnPProjectFile.RelativeFileName;
                    }
                    if (!string.IsNullOrEmpty(strprojectfilerelative))
                    {
                        sDwgFolder = Path.GetDirectoryName(strprojectfilerelative);
                    }

                    if (!string.IsNullOrEmpty(sDwgFolder))
                    {
                        // make sure this file belongs to the project
                        if (pPnPProjectFile.ResolvedFilePath.StartsWith(project.ProjectDirectory, StringComparison.Ordinal))
                        {
                            DocFolder projfolder = GetProjectFolder();
                            // Missing segments of the relative directory are created one level at
                            // a time under the project folder.
                            docfolder = CreateFolderWithCheck(projfolder, sDwgFolder);
                        }
                    }
                }
            }

            return docfolder;
        }

        /// <summary>
        /// A name containing backslashes is treated as a path and handed to CreateFolderWithCheck,
        /// which calls back here with single segments, so the recursion stops after one level. A
        /// single name is added directly under the parent; null is returned only if HandleError
        /// returns.
        /// </summary>
        public override DocFolder CreateFolder(DocFolder parent, string name)
        {
            if (null == m_login)
                throw new DocumentServiceException(ErrorCode.eNotSignedIn);

            if (null == parent || null == name)
                throw new NullReferenceException("VaultDocumentServer::CreateFolder");

            VaultDocFolder vp = parent as VaultDocFolder;
            if (null == vp)
                throw new DocumentServiceException(ErrorCode.eArgumentError);

            ThrowIfNoPermissions(PermissionsToCheckOutCheckInAddFileFolder);

            string[] folderNames = name.Split(new char[] { '\\' });

            if (folderNames != null && folderNames.Length > 1)
            {
                return CreateFolderWithCheck(parent, name);
            }
            else
            {
                using (ExpireCache cc = new ExpireCache(this))
                {
                    try
                    {
                        Folder newfolder = ServiceManager.DocumentService.AddFolder(name, vp.Folder.Id, false);

                        return MakeVaultDocFolder(newfolder);
                    }
                    catch (Exception e)
                    {
                        HandleError(e);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks name segment by segment from parent. It reuses the first direct child with a
        /// matching name or creates it, and returns the deepest folder. Segments equal to $ are
        /// skipped, so $\Plant\Dwg resolves from parent exactly as Plant\Dwg does, and sign-in and
        /// permission checks happen inside the FindFolders and CreateFolder calls.
        /// </summary>
        internal DocFolder CreateFolderWithCheck(DocFolder parent, string name)
        {
            string[] folderNames = name.Split(new char[] { '\\' });
            foreach (string folderName in folderNames)
            {
                if (0 != string.Compare(folderName, "$", StringComparison.OrdinalIgnoreCase))
                {
                    DocFolder[] foundFolder = FindFolders(parent, folderName, true);
                    if (foundFolder == null || foundFolder.Length == 0)
                    {
                        parent = CreateFolder(parent, folderName);
                    }
                    else
                    {
                        parent = foundFolder[0];
                    }
                }
            }
            return parent;
        }

        /// <summary>
        /// A name with backslashes is looked up as a whole path through GetDocFolder, ignoring
        /// parent and shallow, and yields zero or one folder. A single name is matched
        /// case-insensitively against the parent's children, and also deeper descendants when
        /// shallow is false, so several matches are possible.
        /// </summary>
        public DocFolder[] FindFolders(DocFolder parent, string name, bool shallow)
        {
            if (null == m_login)
                throw new DocumentServiceException(ErrorCode.eNotSignedIn);

            if (null == parent || null == name)
                throw new NullReferenceException("VaultDocumentServer::FindFolders");

            ThrowIfNoPermissions(PermissionsToBrowse);

            VaultDocFolder vp = parent as VaultDocFolder;
            if (null == vp)
                throw new DocumentServiceException(ErrorCode.eArgumentError);

            try
            {
                // if this is a full folder path, use the call to GetFolderByPath
                string[] folderNames = name.Split(new char[] { '\\' });
                if (folderNames != null && folderNames.Length > 1)
                {
                    // find this folder in Vault
                    DocFolder curFolder = GetDocFolder(name);
                    DocFolder[] docfolders = new DocFolder[1];
                    if (curFolder != null)
                    {
                        docfolders[0] = curFolder;
                        return docfolders;
                    }
                    else
                    {
                        return new DocFolder[0];
                    }
                }
                else
                {
                    // find child folders in Vault
                    System.Collections.ArrayList docFolders = new System.Collections.ArrayList();
                    Folder[] folders = ServiceManager.DocumentService.GetFoldersByParentId(vp.Folder.Id, !shallow);
                    if (folders != null)
                    {
                        foreach (Folder folder in folders)
                        {
                            if (string.Compare(folder.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                docFolders.Add(MakeVaultDocFolder(folder));
                            }
                        }
                    }
                    return (DocFolder[])docFolders.ToArray(typeof(DocFolder));
                }
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            // Reached only when HandleError returns; the caller then gets an empty array.
            return new DocFolder[] { };
        }

        /// <summary>
        /// A shallow call only forgets the project folder, so the next GetProjectFolder resolves it
        /// again; a deep call also expires the file cache. No new background builder is started
        /// afterwards, because GetProjectFolder creates one only while m_fileCache is null.
        /// </summary>
        public override void InvalidateCache(bool bDeep)
        {
            m_projectFolder = null; // force refresh
            if (bDeep && m_fileCache != null)
            {
                m_fileCache.Expire();
            }
        }

        public override DocFolder GetProjectFolder()
        {
            return GetProjectFolder(true);
        }

        /// <summary>
        /// The project path is chosen in this order: an explicit m_projectPath, then
        /// VaultLocation/ProjectName, then $/ProjectName, and a built path is stored back in
        /// m_projectPath. For project Plant1 and no location the path is $/Plant1, and with neither
        /// a name nor a path the method returns null.
        /// </summary>
        internal DocFolder GetProjectFolder(bool bUseCache)
        {
            // Path to Project folder in Vault Explorer
            if (String.IsNullOrEmpty(ProjectName) && string.IsNullOrEmpty(m_projectPath))
                return null;

            ThrowIfNoPermissions(PermissionsToBrowse);
            try
            {
                if (m_projectFolder == null)
                {
                    using (Timer t = new Timer(string.Format("Get Project Folder ({0})", ProjectName)))
                    {
                        // Construct the Vault Project Path
                        string vaultProjectPath = null;
                        if (!string.IsNullOrEmpty(m_projectPath))
                        {
                            vaultProjectPath = m_projectPath;
                        }
                        else if (!string.IsNullOrEmpty(VaultLocation))
                        {
                            vaultProjectPath = string.Format("{0}/{1}", VaultLocation, ProjectName);
                            m_projectPath = vaultProjectPath;
                        }
                        else
                        {
                            vaultProjectPath = string.Format("$/{0}", ProjectName);
                            m_projectPath = vaultProjectPath;
                        }

                        Folder projFolder = null;
                        // bUseCache only chooses how the folder is looked up when none is cached;
                        // once m_projectFolder is set it is returned either way.
                        if (bUseCache)
                        {
                            projFolder = GetFolderByPath(vaultProjectPath);
                        }
                        else
                        {
                            projFolder = ServiceManager.DocumentService.GetFolderByPath(vaultProjectPath);
                        }

                        if (projFolder == null)
                        {
                            // The default vault location was not found...
                            throw new DocumentServiceException(ErrorCode.eNoPath);
                        }

                        // A folder that exists but fails IsProjectFolder is refused with
                        // eNotPlantProject.
                        if (!IsProjectFolder(projFolder))
                        {
                            // The path provided is not a plant project...
                            throw new DocumentServiceException(ErrorCode.eNotPlantProject);
                        }
                        m_projectFolder = MakeVaultDocFolder(projFolder);
                    }

                    // The file cache and its background builder are created once, on the first
                    // successful resolution, from the project folder found at that time.
                    if (m_fileCache == null)
                    {
                        m_fileCache = new VaultFileCache(this);
                        m_fileCache.StartBackgroundCacheBuilder(m_projectFolder);
                    }
                }
                return m_projectFolder;
            }
            catch (Exception e)
            {
                HandleError(e);
            }

            // Reached when HandleError returns, so any failure inside the try still ends in an
            // exception.
            throw new DocumentServiceException(ErrorCode.eNotFound);
        }

        #endregion IPnPDocumentServer implementation
    }
}
