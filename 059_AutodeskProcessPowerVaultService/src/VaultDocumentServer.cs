/*
 * Runs a plant project document server on top of a vault reached through its web services: it
 * holds the sign-in and connection settings, the caches and the property definitions, and it moves
 * plant projects and their databases into the vault. Most operations need a sign-in first, because
 * they throw VaultInvalidLogin while m_login is null and reach the vault through ServiceManager.
 * EnableProject is the main path. It creates the vault location and the project folder, then
 * either builds new SQL Server master databases from a connection string (EnableCreateMasterDb) or
 * promotes each part's existing database to master (EnableReuseMasterDb). It then uploads the
 * gallery and the anchor file, reloads the parts and adds the project XML. If any step fails, it
 * rolls back what it can and passes the error to HandleError. Site master database links are
 * stored as encrypted files in the project folder, with one file per part and server.
 */
using System;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using PnP = Autodesk.ProcessPower;
using Autodesk.ProcessPower.VaultService.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPScripting;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.Vaults.Utilities;

// Vault Web Services API
using WSTools = Autodesk.Connectivity.WebServicesTools;
using WS = Autodesk.Connectivity.WebServices;
using WF = Autodesk.DataManagement.Client.Framework;
using WC = Autodesk.Connectivity.WebServices;

namespace Autodesk.ProcessPower.VaultService
{
    [Serializable]
	public partial class VaultDocumentServer: DocumentServer, IDisposable
	{
		private bool m_ownServiveManager = true;

        #region DB Connection String Parameter Names
        /// <summary>
        /// Keys in SQL Server connection string form; DbConnectionStringBuilder matches them
        /// without regard to case when EnableCreateMasterDb reads the master connection string, and
        /// the same keys are written into database links.
        /// </summary>
        private const string DataSource = "Data Source";
        private const string InitialCatalog = "Initial Catalog";
        private const string IntegratedSecurity = "Integrated Security";
        private const string UserIdParam = "User Id";

        /// <summary>
        /// Optional connection string key that says whether public role permissions are kept on a
        /// new master database; when it is absent, EnableCreateMasterDb uses true.
        /// </summary>
        private const string GrantPublicRole  = "GrantPublicRole";
        private const string MultipleActiveResultSets = "MultipleActiveResultSets";
        #endregion

        #region Vault Metadata

        private const bool RELATION_IS_HIDDEN  = true;
        private const bool DELETED_IS_HIDDEN   = true;

        /// <summary>
        /// Parameter names published by ConnectionParameters, in this order.
        /// </summary>
        private const string ParamServer          = "Server";
        private const string ParamUserId          = "UserId";
        private const string ParamPassword        = "Password";
        private const string ParamVault           = "Vault";
        private const string ParamProject         = "Project";
        private const string ParamProjectFolder   = "ProjectFolder";
        private const string ParamMasterDbConnect = "MasterDbConnect";

        /// <summary>
        /// Each category is named twice: by a fixed system name string and by a display name.
        /// </summary>
        private const string PlantProjectFileCatSysName = "39808a65-dbbb-4C79-937d-2f1d62f0ac7d";
        private const string PlantProjectFileCatName = "PlantProjectFile";

        private const string PlantProjectFolderCatSysName = "bc36279f-a8fd-4467-b035-203cad0361ef";
        private const string PlantProjectFolderCatName = "PlantProject";
        #endregion

        #region Attributes compatibility with PnPFiler engine
        public const string VaultFileMasterId = "VaultFileMasterId";
        public const string VaultFileId       = "VaultFileId";
        public const string VaultCheckedOut   = "VaultCheckedOut";
        public const string VaultCloaked      = "VaultCloaked";
        public const string VaultSyncId       = "VaultSyncId";

        public const string PnPDrawings         = "PnPDrawings";
        public const string PnPProjectVariables = "PnPProjectVariables";
        public const string VarName             = "Name";
        public const string VarValue            = "Value";

        public const string Replicated         = "Replicated";

        public const string MetadataAnchorId = "MetadataAnchorId";
        #endregion

        #region Database link constants
        /// <summary>
        /// Composite format with two slots and the .dlk extension, used to name master database
        /// link files.
        /// </summary>
        private const string MasterDatabaseLink = "MasterDatabase{0}{1}.dlk";
        private const bool MASTER_DBLINK_IS_HIDDEN = true;
        #endregion
        /// <summary>
        /// Name of the anchor file that EnableProject writes into the local project folder and then
        /// adds to the vault project folder.
        /// </summary>
        internal const string MetadataAnchor    = "ProjectAnchor.ank";
        internal const bool ANCHOR_IS_HIDDEN    = true;
        internal const string PLOCK             = "plock.lck";

        #region Private Vars
        /// <summary>
        /// Null until a sign-in sets it; IsWorkingFolderEnforced, RequiredWorkingFolder and
        /// EnableProject throw VaultInvalidLogin while it is null.
        /// </summary>
        private WSTools.UserPasswordCredentials m_login;
        /// <summary>
        /// Exposed as ServiceManager; every web service call in this code goes through it, and
        /// AdminService is taken from it on first use.
        /// </summary>
        private WSTools.WebServiceManager       m_serviceManager;
        private WS.AdminService                 m_adminService;
        private VaultDocLogIn                   m_doclogin;
        private WS.Wkgrp                        m_wkgrp;
        private Dictionary<VaultPermissions, bool> m_userPermissions;
        private bool                            m_bAdmin;

        private VaultFileCache m_fileCache;

        /// <summary>
        /// Lookup caches keyed by a long id, created empty with each instance.
        /// </summary>
        private Dictionary<long, WS.User> m_usersCache = new Dictionary<long, WS.User>();
        private Dictionary<long, WS.ACL> m_stateACLCache = new Dictionary<long, WS.ACL>();
        private Dictionary<long, WS.Group> m_userGroupCache = new Dictionary<long, WS.Group>();
        private Dictionary<long, WS.GroupInfo> m_userGroupInfoCache = new Dictionary<long, WS.GroupInfo>();
        /// <summary>
        /// Starts at -1, the same value ReadyForUse treats as "no category".
        /// </summary>
        private long m_fileCatId = -1;
        /// <summary>
        /// Keys use invariant culture and ignore case, so names that differ only in case share one
        /// project and database pair.
        /// </summary>
        private Dictionary<string, Tuple<Project, PnPDatabase>> m_masterdlms = new Dictionary<string, Tuple<Project, PnPDatabase>>(StringComparer.InvariantCultureIgnoreCase);
        #endregion

        #region Events
        public override event NotifyDocumentActivityProgressEventHandler DocProgressEventHandler;
        public event UnableToSignInEventHandler UnableToSignIn;
        public event FileTransferEventHandler FileTransferHandler;
        #endregion

        #region Custom GUIDs

        /// <summary>
        /// Stays -1 until it is set through Uid.
        /// </summary>
        long m_userSystemId          = -1;
        private const string PlantProjectPartSystemName = "dd745194-9afe-429d-9c54-adbb82b982a6";
        private const string PlantProjectPart           = "PlantProjectPart";


        private const string PlantFileGuidSystemName    = "afaa4965-569c-4d3f-8297-bfc62b7ef8bb";
        private const string PlantFileGuid              = "PlantFileGuid";


        private const string PlantSyncGuidSystemName    = "e336a2d4-2e65-412d-9a9f-961ef428be62";
        private const string PlantSyncGuid              = "PlantSyncGuid";

        /// <summary>
        /// Property definitions for the custom plant properties whose system names appear above.
        /// </summary>
        private WS.PropDef      m_plantPartDef;
        private WS.PropDef      m_plantFileGuid;
        private WS.PropDef      m_plantSyncGuid;
        #endregion

        #region Replacing old VA metadata for new vaults
        private const string PlantAnchorTagSystemName   = "3FF76BCC-0B38-4321-861C-1980572278CF";
        private const string PlantAnchorTag             = "PlantAnchorTag";

        private const string PlantAnchorTagValue        = "PlantProject";

        private const string PlantProjectDescSystemName = "C64D6A40-18E1-4CC0-AFFD-2569CEC9B865";
        private const string PlantProjectDesc           = "PlantProjectDesc";
        #endregion

        private WS.PropDef      m_anchorTagDef;
        private WS.PropDef      m_projectDescDef;

        #region Login Member Vars
        private string m_server;
		private string m_userid;
		private string m_password;
		private bool   m_bIsWindowsAuthneticaton;
        private string m_vault;
        private string m_project;
        private string m_projectPath;  // If this is not empty the project folder will be used directly
        private string m_path;
        private string m_vaultLocation;
        /// <summary>
        /// Cached vault folder of the project. The ProjectName and ProjectFolderPath setters clear
        /// it, so a folder found for one project is never reused for another.
        /// </summary>
        private VaultDocFolder m_projectFolder;
        #endregion

        #region Collaboration Properties
        /// <summary>
        /// XmlIgnore keeps these collaboration values out of XML serialization of the server
        /// object.
        /// </summary>
        [XmlIgnore]
        public string Region
        {
            get { return m_region; }
            set { m_region = value; }
        }
        string m_region;


        [XmlIgnore]
        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }
        string m_projectId;


        [XmlIgnore]
        public string A360BimProjectType
        {
            get { return m_a360bimProjectType; }
            set { m_a360bimProjectType = value; }
        }
        string m_a360bimProjectType;

        [XmlIgnore]
        public string SessionId
        {
            get { return m_sessionId; }
            set { m_sessionId = value; }
        }
        string m_sessionId;
        #endregion

        internal static string[] MetadataTables(Project prj)
        {
            return prj.MetadataTables;
        }

        #region Public Constructor/Destructor
        /// <summary>
        /// Starts every login and project field empty. m_projectPath is not set here, so it stays
        /// null.
        /// </summary>
        public VaultDocumentServer()
		{
			m_server = string.Empty;
			m_userid = string.Empty;
			m_password = string.Empty;
			m_vault = string.Empty;
			m_project = string.Empty;
			m_bIsWindowsAuthneticaton = false;
			m_login = null;
			m_serviceManager = null;
            m_adminService = null;
            m_path = string.Empty;
			// ServicePointManager is process wide. After this line, HTTP requests from the whole
			// process send their request bodies without first waiting for a 100-Continue reply.
			ServicePointManager.Expect100Continue = false;
            m_projectFolder = null;
            m_vaultLocation = string.Empty;
        }

		public override void Dispose()
		{
           // Disposing the server signs it out of the vault.
           this.SignOut();
        }
		#endregion


		#region DocumentServer Implementation
		public override string Name
		{ get { return ParamVault; } }

		[XmlIgnore]
		public StringCollection ConnectionParameters
		{
			get
			{
				// Each read builds a new collection, so a caller may change it without affecting
				// other callers.
				return new StringCollection() { ParamServer, ParamUserId, ParamPassword, ParamVault, ParamProject, ParamProjectFolder, ParamMasterDbConnect };
			}
		}

		public object GetParameter(string parname)
		{
			// Returns null whatever name is passed.
			return null;
		}


		[XmlIgnore]
		public override bool IsWorkingFolderEnforced
		{
			get
			{
                // Checked before any service call so that a missing sign-in gives a clear error
                // code.
                if (m_login == null)
                    throw new DocumentServiceException(ErrorCode.VaultInvalidLogin, null);
                try
                {
                    return ServiceManager.DocumentService.GetEnforceWorkingFolder();
                }
                catch (Exception ex) { HandleError(ex); }
                // Reached only when HandleError returns instead of throwing; the property then
                // reports false.
                return false;
			}
		}
		public override string RequiredWorkingFolder
		{
			get
			{
                if (m_login == null)
                    throw new DocumentServiceException(ErrorCode.VaultInvalidLogin, null);
                try
                {
                    // The configured location may contain environment variables such as
                    // %USERPROFILE%, which are expanded. The result is empty when no folder is
                    // configured or an error was handled.
                    string dir = ServiceManager.DocumentService.GetRequiredWorkingFolderLocation();
					if (!string.IsNullOrEmpty(dir))
						return Environment.ExpandEnvironmentVariables(dir);
                }
                catch (Exception ex) { HandleError(ex); }
                return string.Empty;
			}
		}

        public override bool ReadyForUse
        {
            get
            {
                // True only when both the default file category and the default folder category
                // resolve to something other than -1.
                return GetDefaultFileCategory(true) != -1 && GetDefaultFolderCategory(true) != -1;
            }
        }
		#endregion

		#region Members
		public string Server
		{
			set { m_server = value; }
			get { return m_server; }
		}
		public string UserId
		{
			set { m_userid = value; }
			get { return m_userid; }
		}
        public long Uid
        {
            get { return m_userSystemId; }
            set { m_userSystemId = value; }
        }
        public string Password
		{
			set { m_password = value; }
			get { return m_password; }
		}
		public string Vault
		{
			set { m_vault = value; }
			get { return m_vault; }
		}
		/// <summary>
		/// Setting a new project name drops the cached project folder so the next lookup finds the
		/// new project's folder.
		/// </summary>
		public string ProjectName
		{
			set { m_project = value; m_projectFolder = null; }
			get { return m_project; }
		}

        /// <summary>
        /// If this is not empty the folder path will be used directly and no combination will occur with ProjectName
        /// </summary>
        public string ProjectFolderPath
        {
            set { m_projectPath = value; m_projectFolder = null; }
            get { return m_projectPath; }
        }

        /// <summary>
        /// Vault path under which EnableProject creates the project folder; "$" stands for the root
        /// folder itself.
        /// </summary>
        public string VaultLocation
        {
            get
            {
                return m_vaultLocation;
            }
            set
            {
                m_vaultLocation = value;
            }
        }

        public WS.Wkgrp Workgroup
		{ get { return m_wkgrp; } }

        [XmlIgnore]
		internal WSTools.WebServiceManager ServiceManager
		{ get { return m_serviceManager; } }

        [XmlIgnore]
		internal WS.AdminService AdminService
		{
			get
			{
                // Fetched once from ServiceManager on the first read and reused after that, so
                // ServiceManager must already be set by then.
                if (m_adminService == null)
                    m_adminService = ServiceManager.AdminService;
				return m_adminService;
			}
		}

        [XmlIgnore]
		internal string LocalPath
        {
			get { return m_path; }
			set { m_path = value; }
		}
		#endregion

        #region Document server serialization/deserialization
        public override void Serialize(string fname)
        {
            ToXmlFile(fname);
        }
        #endregion

        #region Master Database Link
        /// <summary>
        /// Adds or updates, in the project folder, an encrypted link to a site specific master database.
        /// </summary>
        public void AddSiteMasterDatabaseLink(PnP.ProjectManager.DocProject project, string projectpart, string Server, string sitemasterdb)
        {
            // Only users allowed to create projects may change the site links.
            ThrowIfNoPermissions(PermissionsToCreateProject);

            VaultDocProject vprj = project as VaultDocProject;
            // The is test is also false for null, so a null project is rejected here with
            // ArgNotVaultDocProject.
            if (!(project is VaultDocProject))
                throw new DocumentServiceException(ErrorCode.ArgNotVaultDocProject, null);

            VaultDocFolder prjfolder = vprj.ProjectFolder as VaultDocFolder;
            if (prjfolder == null)
                throw new DocumentServiceException(ErrorCode.NoLocalProjectFolder, null);
            try
            {


                // The link is encrypted into memory and uploaded as the file's content, so no
                // plain copy of the connection string is written to local disk.
                PnPDatabaseLink lk = ConnectionStringToDbLink(sitemasterdb);
                WS.ByteArray encryptedConStr = new WS.ByteArray();
                using (MemoryStream stream = new MemoryStream())
                {
                    lk.ToEncryptedXmlStream(stream);
                    encryptedConStr.Bytes = stream.ToArray();
                }
                // The file name depends on both the project part and the server, so each site
                // keeps its own link file for a part.
                string dblinkDocFileName = GetMasterDatabaseLinkFileName(projectpart, Server);
                DocFile dblinkDocFile = null;
                try
                {
                    dblinkDocFile = GetDocFile(prjfolder, dblinkDocFileName);
                }
                catch {}
                if (dblinkDocFile == null)
                {
                    // New link files are added to the project folder and then given the default
                    // plant project file category.
                    WS.File file = AddFile(prjfolder.Folder.Id, dblinkDocFileName, "Link to site specific master database", DateTime.Now, null, null, WS.FileClassification.None, true, encryptedConStr, null);

                    // Assign the default plant project file category
                    file = UpdateDefaultFileCategory(file, "Link to site specific master database");
                }
                else
                {
                    // The content returned by checkout is discarded; the checkin below replaces it
                    // with the newly encrypted link.
                    WS.ByteArray sitelesscondstr = null;
                    // Checkout the existing file using the file id
                    VaultDocFile vdf = dblinkDocFile as VaultDocFile;
                    // Checkout uses the file's version Id, while the checkin on the next line uses
                    // its MasterId.
                    CheckoutFile(vdf.File.Id, WS.CheckoutFileOptions.None, Environment.MachineName, string.Empty, "Modify site specific master database reference", false, out sitelesscondstr, null);
                    // Check the updated master link file back into the vault
                    CheckinFile(vdf.File.MasterId, "Modify site specific master database reference", false, DateTime.Now, null, null, false, null, WS.FileClassification.None, true, encryptedConStr, null);
                }
            }
            catch (Exception ex) { HandleError(ex); }
        }
        /// <summary>
        /// Mirrors AddSiteMasterDatabaseLink: it needs the same permission and argument checks, and
        /// it deletes the part and server link file when the file exists. A missing file is not an
        /// error.
        /// </summary>
        public void RemoveSiteMasterDatabaseLink(PnP.ProjectManager.DocProject project, string projectpart, string Server)
        {
            ThrowIfNoPermissions(PermissionsToCreateProject);

            VaultDocProject vprj = project as VaultDocProject;
            if (!(project is VaultDocProject))
                throw new DocumentServiceException(ErrorCode.ArgNotVaultDocProject, null);

            VaultDocFolder prjfolder = vprj.ProjectFolder as VaultDocFolder;
            if (prjfolder == null)
                throw new DocumentServiceException(ErrorCode.NoLocalProjectFolder, null);
            try
            {
                string dblinkDocFileName = GetMasterDatabaseLinkFileName(projectpart, Server);
                DocFile dblinkDocFile = null;
                try
                {
                    dblinkDocFile = GetDocFile(prjfolder, dblinkDocFileName);
                }
                catch {}
                if (dblinkDocFile != null)
                {
                    RemoveFile(project.ProjectFolder, dblinkDocFile);
                }
            }
            catch (Exception ex) { HandleError(ex); }
        }
        #endregion

        public override DocFolder EnableProject(PlantProject project, string masterdb, string docFolder, object data, Dictionary<PnPProjectFile, List<ProjectFileAssociation>> assoc, CancellationToken ct)
        {
            if (m_login == null)
                throw new DocumentServiceException(ErrorCode.VaultInvalidLogin, null);


            // A null project fails here, before the permission check.
            if (project == null)
                throw new NullReferenceException();
            ThrowIfNoPermissions(PermissionsToCreateProject);

            DocFolder prjfolder = null;
            StringCollection partDbs = new StringCollection();
            // The whole operation runs inside the using scope, so the ExpireCache object is
            // disposed on success, on return and on failure.
            using (new ExpireCache(this))
            {
                 // A null or empty masterdb means the part databases already present are reused as
                 // masters; otherwise masterdb is a connection string for creating new SQL Server
                 // masters.
                 bool bneedMasterDb = string.IsNullOrEmpty(masterdb);
                 try
                {
                    string projectname = project.Name;
                    #region Setting Default Values
                    VaultLocation = docFolder;
                    #endregion


                    // create vaultlocation only if other than "$" which means top level root folder
                    if (string.Compare(VaultLocation, "$", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        WC.Folder rootfldr = ServiceManager.DocumentService.GetFolderRoot();
                        if (rootfldr != null)
                        {
                            VaultDocFolder vdfrootfld = MakeVaultDocFolder(rootfldr);

                            // Vault paths may be given with forward slashes. For example,
                            // "Projects/Plant" becomes "Projects\Plant" before the folders are
                            // created under the root.
                            string defaultVaultLocation = VaultLocation.Replace("/", "\\");
                            CreateFolderWithCheck(vdfrootfld, defaultVaultLocation);
                        }
                    }

                    prjfolder = CreateProjectFolder(projectname);

                    #region Setting Defaults on Local VaultDocServer object
                    // The name and local path are set before GetProjectFolder because the
                    // ProjectName setter clears the cached folder, which GetProjectFolder then
                    // resolves again.
                    string path = Path.GetDirectoryName(project.FileName);
                    ProjectName = projectname;
                    LocalPath = path;
                    GetProjectFolder();
                    #endregion

                    if (!bneedMasterDb)
                    {
                        // create the master databases and add their links to the vault
                        EnableCreateMasterDb(project, prjfolder, masterdb, partDbs);
                    }
                    else
                    {
                        // reuse the existing master databases of the project
                        EnableReuseMasterDb(project, prjfolder);

                    }

                    #region Upload the project gallery
                    project.UploadFilesContentToDocumentServer(this);
                    #endregion

                    // The anchor file holds the creation time as text. It is uploaded to the
                    // project folder, and the project description goes into its vault properties.
                    string anchor = Path.Combine(project.ProjectFolderPath, MetadataAnchor);
                    // Write creation date to anchor file
                    File.WriteAllText(anchor, DateTime.Now.ToString());
                    DocFile anchor_df = AddFile(prjfolder, MetadataAnchor, anchor, "Initial project creation", true);
                    anchor_df = SetAnchorProperties(prjfolder, anchor_df, anchor, project.Description);

                    SetAnchorVariableForPlantProject(project, anchor_df);

                    // On the reuse path, EnableReuseMasterDb has replaced each part's cache file
                    // with a new SQLite copy. Closing and reloading the parts makes them open
                    // those copies. When the project is the current one, the to-be-closed, closed
                    // and opened events are fired around this in that order.
                    if (bneedMasterDb)
                    {
                        bool isCurrentProject = project == PlantApplication.CurrentProject;
                        if (isCurrentProject)
                            PlantApplication.FireCurrentProjectToBeClosed();
                        foreach (Project prj in project.ProjectParts)
                        {
                            prj.Close();
                        }

                        if (isCurrentProject)
                            PlantApplication.FireCurrentProjectClosed();

                        // Reload the project parts
                        foreach (Project prj in project.ProjectParts)
                        {

                            prj.Load(prj.ProjectXmlFile, true);

                        }

                        if (isCurrentProject)
                            PlantApplication.FireCurrentProjectOpened();
                    }

                    // The project XML file is added last, after the parts have been enabled.
                    string xml = Path.GetFileName(project.FileName);
                    AddFile(prjfolder, xml, project.FileName, string.Empty);

                    return prjfolder;
                }
                 catch (Exception ex)
                 {
                     // Only the create path made server databases, so only that path drops the
                     // databases listed in partDbs and disables the project. The reuse path undoes
                     // its own changes inside EnableReuseMasterDb before rethrowing.
                     if (!bneedMasterDb)
                    {
                        DropMasterDbForProject(project, partDbs);
                        DisableProjectUnconditional(project);
                    }
                    RemoveFolder(prjfolder); // the folder may already have been created, so it must be removed now
                    // Clearing the name also clears the cached project folder.
                    ProjectName = string.Empty;
                    HandleError(ex);
                }
                // Reached only when HandleError returns without throwing; the caller then receives
                // null.
                return null;
            }
        }


        private void EnableReuseMasterDb(PlantProject project, DocFolder prjfolder)
        {
            string projectname = project.Name;

            // restoreParts lists the parts whose cache files have been replaced by a new copy.
            // modifiedParts lists the parts whose live database received the lock table. The catch
            // block undoes only what these lists record.
            StringCollection restoreParts = new StringCollection();
            StringCollection modifiedParts = new StringCollection();

            try
            {
                #region Create database cache files for each document in the gallery and collect them for trigger actions

                foreach (Project prj in project.ProjectParts)
                {
                    PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();

                    // Copy master database link and database cache files prior to database eabling
                    if (db != null)
                    {
                        // Vault columns go into the live database before its tables are enlisted
                        // and before it is copied into the new cache file.
                        AddVaultColumns(db, false);

                        db.AcceptChanges();

                        EnlistTablesToTombstoneManagement(prj);

                        string partname = prj.PartName;
                        string cachedb = prj.DataCacheFile;

                        string mlkfname = GetMasterDatabaseLinkFileName(partname, false);
                        string mlkpath = GetMasterDatabaseLinkPath(partname, false);
                        // An old link file is deleted first because File.Move throws when the
                        // destination already exists.
                        if (File.Exists(mlkpath))
                            File.Delete(mlkpath);
                        // A part whose cache file is its SQLite database itself (no link to a server database): that
                        // database becomes the master, kept beside the master link, and the cache file the link to it.
                        if (!PnPDatabaseLink.IsLinkFile(cachedb))
                        {
                            // The SQLite master sits at the link path with a .sqlite extension,
                            // and a link pointing to it is written at the cache path. The move on
                            // the next line then turns that link into the master link file.
                            string masterdbpath = Path.ChangeExtension(mlkpath, ".sqlite");
                            File.Move(cachedb, masterdbpath);
                            PnPDatabaseLink sqlitelk = new PnPDatabaseLink() { DatabaseEngine = PnPDatabase.SQLiteEngineClass };
                            sqlitelk.Add(DataSource, masterdbpath);
                            sqlitelk.Add(IntegratedSecurity, true);
                            sqlitelk.ToXmlFile(cachedb);
                        }
                        // After this move, the master link path always holds a link file, whether
                        // the cache file was a link or a database.
                        File.Move(cachedb, mlkpath);
                        PnPDatabaseLink mlk = PnPDatabaseLink.FromXmlFile(mlkpath);
                        // For links that do not use integrated security, the project's stored user
                        // name and password are written into the master link.
                        if (!(bool)mlk.GetParameter(IntegratedSecurity))
                        {
                            string uname = project.Username;
                            string pswd = project.Password;
                            mlk.Add(UserIdParam, uname);
                            mlk.Add(ParamPassword, pswd);
                        }
                        mlk.Add(MultipleActiveResultSets, false);
                        mlk.ToXmlFile(mlkpath);
                        // The finished master link is uploaded to the project folder before the
                        // part is enabled.
                        AddFile(prjfolder, mlkfname, mlkpath, "Link to master database", true);

                        prj.EnableDocumentManagement(this, prjfolder);

                        // The new cache is a SQLite copy of the live database, written at the
                        // part's cache file path.
                        PnPDatabaseLink lk = new PnPDatabaseLink()
                        {
                            DatabaseEngine = PnPDatabase.SQLiteEngineClass
                        };
                        lk.Add(DataSource, prj.DataCacheFile);
                        NotifyDocOperationProgessAdded(prj.DataCacheFile);
                        using (PnPDatabase reddb = PnPDatabase.CreateCopy(lk, db))
                        {
                            // track the parts whose cache files have been written
                            restoreParts.Add(partname);

                            // The checkout state column is added only to the cache copy, not to
                            // the database that now serves as master.
                            AddCheckOutStateColumn(reddb);
                            reddb.AcceptChanges();
                            reddb.Close();
                        }
                    }
                }
                #endregion

                #region Attempt to enable trigger actions for current project session if possible

                // Second pass: each part's live database gets the lock table, and the part is
                // recorded so that its vault columns can be removed on failure.
                foreach (Project prj in project.ProjectParts)
                {
                    PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();

                    if (db != null)
                    {
                        // create the table which will keep track of row changes made at the designer
                        TransactionLock.AddLockTable(db);

                        db.AcceptChanges();

                        modifiedParts.Add(prj.PartName);
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                // for those already written the cache files simply restore them
                foreach (string part in restoreParts)
                {
                    // Deletes the new cache copy and moves the master link back, so the part again
                    // opens its original link or database file.
                    Project prj = project.ProjectParts[part];
                    DeleteFileForced(prj.DataCacheFile);
                    File.Move(GetMasterDatabaseLinkPath(part, false), prj.DataCacheFile);
                }

                // File.Copy without overwrite fails wherever a cache file still exists, and that
                // failure is ignored. So only parts whose cache was moved away and never recreated
                // get the link copied back.
                foreach (Project prj in project.ProjectParts)
                {
                    // copy any remaining master database link file back to the cache file
                    string mdblkpath = GetMasterDatabaseLinkPath(prj.PartName, false);
                    try
                    {
                        if (File.Exists(mdblkpath))
                            File.Copy(mdblkpath, prj.DataCacheFile);
                    }
                    catch (Exception) { ; }
                }

                // Vault columns are removed only from the parts recorded in modifiedParts.
                foreach (string part in modifiedParts)
                {
                    PnPDatabase edb = project.ProjectParts[part].DataLinksManager.GetPnPDatabase();

                    // Remove the vault columns
                    if (edb != null)
                    {
                        RemoveVaultColumns(edb);
                        edb.AcceptChanges();
                    }
                }

                // The error is rethrown unchanged so that EnableProject's own catch block still
                // runs.
                throw;
            }
        }

        /// <summary>
        /// Reads an Integrated Security value as SQL Server does: true, yes and SSPI turn it on,
        /// false and no turn it off, in any case.
        /// </summary>
        private static bool IsIntegratedSecurityOn(object value)
        {
            // For example, "SSPI", "Yes" and "true" give true, while "no" and "False" give false.
            // Any other text goes to Convert.ToBoolean, which throws FormatException.
            string isec = Convert.ToString(value).Trim();
            return string.Equals(isec, "SSPI", StringComparison.OrdinalIgnoreCase)
                || string.Equals(isec, "yes", StringComparison.OrdinalIgnoreCase)
                || (!string.Equals(isec, "no", StringComparison.OrdinalIgnoreCase) && Convert.ToBoolean(isec));
        }

        /// <summary>
        /// Enable project for a new project with new master database
        /// </summary>
        private void EnableCreateMasterDb(PlantProject project, DocFolder prjfolder, string masterdb, StringCollection partDbs)
        {
            string projectname = project.Name;

            // For example, "Data Source=srv;Initial Catalog=Plant;Integrated Security=false" gives
            // server "srv" and base name "Plant", and user id and password are then read as well.
            // Without Initial Catalog, the project name is the base name. Without Integrated
            // Security, integrated security is assumed.
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
            csb.ConnectionString = masterdb;
            object temp = null;
            string server = string.Empty;
            string dbname = projectname;
            bool bIsIntegratedSecurity = true;
            string userid = string.Empty;
            string password = string.Empty;
            bool bretainPublicPermissions = true;

            // Master database connection parameters are read from the connection string
            if (csb.TryGetValue(DataSource, out temp))
                server = Convert.ToString(temp);
            if (csb.TryGetValue(InitialCatalog, out temp))
                dbname = Convert.ToString(temp);

            if (csb.TryGetValue(IntegratedSecurity, out temp))
                bIsIntegratedSecurity = IsIntegratedSecurityOn(temp);
            // Credentials are read only for SQL authentication, so under integrated security
            // userid and password stay empty and are never put into the links.
            if (!bIsIntegratedSecurity)
            {
                if (csb.TryGetValue(PnPDatabaseLink.UserIDParam, out temp))
                    userid = Convert.ToString(temp);
                if (csb.TryGetValue(PnPDatabaseLink.PasswordParam, out temp))
                    password = Convert.ToString(temp);
            }

            // Whether the public role permissions are retained on the database
            if (csb.TryGetValue(GrantPublicRole, out temp))
            {
                bretainPublicPermissions = Convert.ToBoolean(temp);
            }

            #region Create database cache files for each document in the gallery and collect them for trigger actions
            // First pass: one link file is written per part that has a database. The file points
            // to a database named from the base name and the part name, so parts never share a
            // master database. Each link is uploaded to the vault.
            foreach (Project prj in project.ProjectParts)
            {
                PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();

                // Copy master database link and database cache files prior to database eabling
                if (db != null)
                {
                    // columns must go in before the copy
                    AddVaultColumns(db, false);

                    EnlistTablesToTombstoneManagement(prj);

                    string partname = prj.PartName;
                    // New master database will be created one by one for each part of the project, named after project name and part
                    PnPDatabaseLink dblink = new PnPDatabaseLink();
                        dblink.DatabaseEngine = PnPDatabase.MsSQLEngineClass;
                        dblink.Add(DataSource, server);
                        dblink.Add(InitialCatalog, PlantProject.MakeSQLServerDatabaseName(dbname, partname));

                    // sql server username and password will not be included to the link if [Integrated Security = true] but { "User Id", "Password" } if [ Integrated Security = false ]
                    dblink.Add(IntegratedSecurity, bIsIntegratedSecurity);

                    dblink.Add(MultipleActiveResultSets, false);

                    // if not integrated, attach the user and password
                    if (!string.IsNullOrEmpty(userid))
                        dblink.Add(PnPDatabaseLink.UserIDParam, userid);
                    if (!string.IsNullOrEmpty(password))
                        dblink.Add(PnPDatabaseLink.PasswordParam, password);

                    string dblinkFileName = GetMasterDatabaseLinkFileName(partname, false);
                    string dblinkPath = GetMasterDatabaseLinkPath(partname, false);
                    dblink.ToXmlFile(dblinkPath);
                    AddFile(prjfolder, dblinkFileName, dblinkPath, "Link to master database", true);
                }
            }
            #endregion

            #region Project Enable and Copy
            // Enable the project afterwards so that it can establish any transactions after
            foreach (Project prj in project.ProjectParts)
            {
                prj.EnableDocumentManagement(this, prjfolder);

                PnPDatabase db = prj.DataLinksManager.GetPnPDatabase();
                if (db != null)
                {
                    db.AcceptChanges();

                    // Open existing database link
                    PnPDatabaseLink dblink = GetMasterDatabaseLink(prj.PartName);
                    // The public role flag is added only to the link object in memory here; the
                    // link file is not rewritten.
                    if (!dblink.Contains(GrantPublicRole))
                    {
                        dblink.Add(GrantPublicRole, bretainPublicPermissions);
                    }
                    NotifyDocOperationProgessAdded(string.Format("{0}.dcf", prj.PartName));

                    try
                    {
                        // Create copy of database to master database location
                        using (PnPDatabase newMasterDb = PnPDatabase.CreateCopy(dblink, db))
                        {
                            newMasterDb.AcceptChanges();

                            // Add lock tables to track data changes in design
                            TransactionLock.AddLockTable(newMasterDb);

                            newMasterDb.Close();

                            // Add this to the list of created databases
                            partDbs.Add(prj.PartName);
                        }
                    }
                    catch (PnPException ex)
                    {
                        // the part's database is tracked for dropping unless its tables already existed or dropping failed
                        if (ex.ErrorCode != PnPCompletionStatus.TableExists && ex.ErrorCode != PnPCompletionStatus.DropFailed)
                            partDbs.Add(prj.PartName);
                        throw;
                    }

                    // The checkout state column is added after the copy, so only the local
                    // database gets it, and the master does not.
                    AddCheckOutStateColumn(db);
                    db.AcceptChanges();

                    NotifyDocOperationProgessAdded(GetMasterDatabaseLinkFileName(prj.PartName, false));
                }
            }
            #endregion
        }
        #region Project
        /// <summary>
        /// Downloads the latest version of the project to the local path
        /// </summary>
        /// <param name="docprj"></param>
        /// <param name="localpath"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public override PlantProject DownloadProject(DocProject docprj, string localpath, CancellationToken ct = default(CancellationToken))
        {
            // Calls the fuller overload with false for its flag argument and passes the
            // cancellation token through.
            return DownloadProject(docprj, localpath, false, ct);
        }

        #endregion
    }
}
