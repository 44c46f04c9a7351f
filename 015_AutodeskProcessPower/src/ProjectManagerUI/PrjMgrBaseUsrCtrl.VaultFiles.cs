/*
 * Supports the Project Manager tree for projects kept on a document server. It reads a file's
 * server state from its tree node, chooses the project node's icon, and refreshes the tree after a
 * node is removed. It gathers project files for sync down, sync up, check-in and related-file
 * download. It saves or closes open drawings and deletes local working copies. Most helpers read
 * PlantApplication.CurrentProject and its DocumentService, and the sync-down count shares the
 * m_bConflictDlgShowed flag with its caller, which resets it before each run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Data.Common;
using System.Windows.Forms;
using System.Collections.Specialized;
using Microsoft.Win32;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ManagerObject;
using Autodesk.ProcessPower.P3dMain;
using Autodesk.AutoCAD.Runtime.Popups;
using Autodesk.ProcessPower.PnP3dProjectParts;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.DataGrid;

using Autodesk.ProcessPower.IsometricCore;
using Autodesk.ProcessPower.PnIDProjectParts;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using static Autodesk.ProcessPower.HelpHookup;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// we created a class to identify all user controls in Project Manager
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl : System.Windows.Forms.UserControl
    {
        #region Normal methods.

        /// <summary>
        /// Sets the project node's icon and tooltip from the sync state. The project node is taken
        /// to be the first root node, so an empty tree or a null tree leaves nothing changed. The
        /// out-of-sync icon is chosen by IsP360Project, while the online icon is chosen by the
        /// document service's name, so two different tests pick the two families of icons.
        /// </summary>
        internal static void UpdateProjectNodeSysnStateIcon(System.Windows.Forms.TreeView treeView, PlantProject plantProj, bool bOutOfSync)
        {
            if (null == treeView)
                return;

            System.Windows.Forms.TreeNode projNode = null;
            if (treeView.Nodes.Count > 0)
            {
                projNode = treeView.Nodes[0];
            }

            if (null == projNode) //project was not available.
                return;

            // ImageKey and SelectedImageKey are set together, so the icon stays the same whether
            // or not the node is selected.
            if (bOutOfSync)
            {
                if (DocumentServerUtils.IsP360Project(plantProj))
                {
                    projNode.ImageKey = projNode.SelectedImageKey = "a360_project_settings_changed";
                }
                else
                {
                    projNode.ImageKey = projNode.SelectedImageKey = "vault_project_settings_changed";
                }
                projNode.ToolTipText = string.Format(CultureInfo.CurrentCulture, "{0}\n{1}", LocalResources.IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP, LocalResources.IDS_VAULT_PROJECT_NODE_SETTING_CHANGED_TOOLTIP_SECONDARY);
            }
            else
            {
                // In the online branch a null DocumentService falls through to the vault icon
                // instead of throwing; the tooltip is cleared so no stale out-of-sync text stays
                // on the node.
                if (plantProj.DocumentService != null && Commands.IsCloudService(plantProj.DocumentService.Name))
                {
                    projNode.ImageKey = projNode.SelectedImageKey = "a360_project_online";
                }
                else
                {
                    projNode.ImageKey = projNode.SelectedImageKey = "vault_project_online";
                }
                projNode.ToolTipText = null;
            }
        }

        /// <summary>
        /// Instance form that applies the static update to this control's own tree.
        /// </summary>
        internal virtual void UpdateProjectNodeSysnStateIcon(PlantProject plantProj, bool bOutOfSync)
        {
            UpdateProjectNodeSysnStateIcon(this.m_treeView, plantProj, bOutOfSync);
        }

        /// <summary>
        /// Restores selection and panels after a tree node is removed: the parent node is selected,
        /// or the first root node when there is no parent.
        /// </summary>
        void RefreshUI_AfterRemoveTreeNode(TreeNode node)
        {
            // update treeview
            TreeNode parentNode = node.Parent;
            m_treeView.ClearSelectedNodes();
            if (parentNode != null)
            {
                // Collapsing and then expanding an expanded parent makes it redraw its remaining
                // children; a collapsed parent is left collapsed.
                if (parentNode.IsExpanded)
                {
                    parentNode.Collapse();
                    parentNode.Expand();
                }
                m_treeView.SelectNode(parentNode, false);
            }
            else
            {
                TreeNode tn = m_treeView.Nodes[0];
                m_treeView.SelectNode(tn, false);
            }

            // Only the exact PrjMgrIsoTab type rebuilds the whole tree; subclasses of it do not
            // match this test.
            if (this.GetType() == typeof(PrjMgrIsoTab))
                this.RefreshTreeView(true);

            // The bottom panel and the shared data grid are refreshed last, after selection has
            // moved to the surviving node.
            UpdateBottomPanel(m_iActivePanelIndex);

            AcPpDataGrid.RefreshPnPDataManager();
        }

        /// <summary>
        /// Server state stored as text on a tree node. FileDeleted and FileNotSynced are single
        /// bits that callers test with a mask. The values from 0x100 upward are plain codes in the
        /// higher bits, not independent flags: OutOfSync (0x1500) shares bits with CheckoutByOther
        /// (0x100) and Offline (0x1400), so only the two low bits are read by masking.
        /// </summary>
        [Flags]
        enum VaultFileStatus : short
        {
            Online = 0,

            FileDeleted = 0x0002,

            FileNotSynced = 0x0080,

            // The states the tree shows (UpdateStateImages, UpdateVaultFolderStatus); none holds the two bits above.
            CheckoutByOther = 0x100,
            CheckoutByOtherNotSameVersion = 0x200,
            CheckoutByOtherSameVersion = 0x300,
            CheckoutByUserNotSameVersion = 0x400,
            CheckoutByUserOffline = 0x500,
            CheckoutByUserSameVersion = 0x600,
            DeletedByServer = 0x700,
            DeletedByServerOffline = 0x800,
            FileStorageRemoved = 0x900,
            HistoryItem = 0xA00,
            LifeCycleLocked = 0xB00,
            LocalCheckOutSameAsVault = 0xC00,
            Locked = 0xD00,
            NoDocControl = 0xE00,
            NoDocControlOffline = 0xF00,
            NotCheckout = 0x1000,
            NotCheckoutNewerVersion = 0x1100,
            NotCheckoutNotSameVersion = 0x1200,
            NotCheckoutSameVersion = 0x1300,
            Offline = 0x1400,
            OutOfSync = 0x1500,
            OutOfSyncOffline = 0x1600,
            SpecFileOutsideProject = 0x1700,
            VaultCheckInLocalNewer = 0x1800,
            VaultCheckOutButLocalDifferent = 0x1900,
            VaultCheckOutLocalMissing = 0x1A00,
            VaultCheckedIn = 0x1B00
        }


        static
        private VaultFileStatus GetVaultFileStatus(TreeNode node)
        {
            // Reads the node's status property and parses it by name or number. A missing or
            // unparsable value yields Online, so a node with no recorded status counts as neither
            // deleted nor out of sync.
            VaultFileStatus vfs = VaultFileStatus.Online;
            if (!Enum.TryParse(GetTreeNodeExtendedProperty(node, VaultFileStatusProperty), out vfs))
                return VaultFileStatus.Online;

            return vfs;
        }

        /// <summary>
        /// True when the FileDeleted bit is set. For example, 0x1502 &amp; 0x0002 = 2, which is
        /// true, while OutOfSync alone gives 0x1500 &amp; 0x0002 = 0, which is false.
        /// </summary>
        private bool IsFileDeletedByServer(TreeNode node)
        {
            return (GetVaultFileStatus(node) & VaultFileStatus.FileDeleted) > 0;
        }

        /// <summary>
        /// True when either the FileDeleted bit (0x2) or the FileNotSynced bit (0x80) is present in
        /// the node's parsed status.
        /// </summary>
        private bool IsFileDeletedByServerOrOutOfSync(TreeNode node)
        {
            VaultFileStatus vfs = VaultFileStatus.Online;
            VaultFileStatus vfs1 = GetVaultFileStatus(node);
            vfs = vfs1;
            if ((vfs1 & VaultFileStatus.FileDeleted) > 0
                || (vfs & VaultFileStatus.FileNotSynced) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the UserId part of the current server login's connection string, or an empty
        /// string when nobody is logged in. The string is parsed with DbConnectionStringBuilder, so
        /// keys are looked up by name rather than by position.
        /// </summary>
        private string GetUserLogin()
        {
            DocLogIn login = null;
            string userName = string.Empty;
            string server = string.Empty;

            if (Commands.VaultLogIn != null && Commands.VaultLogIn.LoggedIn)
            {
                login = Commands.VaultLogIn;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = login.ConnectionString;
                server = (string)builder["Server"];
                userName = (string)builder["UserId"];
            }

            return userName;
        }

        /// <summary>
        /// Builds the default sync-up comment from a localized format string, with the login name
        /// as argument 0 and the current local time as argument 1, formatted with the current
        /// culture.
        /// </summary>
        private string ConstructDefaultSyncUpComments()
        {
            string userName = GetUserLogin();

            return string.Format(CultureInfo.CurrentCulture, LocalResources.IDS_VAULT_SYNC_UP_DEFAULT_COMMENT, userName, DateTime.Now);
        }

        /// <summary>
        /// Same pattern as the sync-up comment, but uses the project-settings check-in format
        /// string.
        /// </summary>
        private string ConstructDefaultCheckInProjectSettingComments()
        {
            string userName = GetUserLogin();

            return string.Format(CultureInfo.CurrentCulture, LocalResources.IDS_VAULT_PRJ_CHECK_IN_DEFAULT_COMMENT, userName, DateTime.Now);
        }

        /// <summary>
        /// Counts and collects files that should be pulled from the server, walking folders
        /// recursively. A drawing or misc file qualifies when it is under document control, not
        /// checked out by the current user, and its server entry is not cloaked. Other item types
        /// add nothing. A return of -1 means the user cancelled, and the recursion passes it
        /// straight up.
        /// </summary>
        private int CountFilesNeedSyncDown(PnPProjectItem pitem, List<PnPProjectFile> pfiles)
        {
            int nFileCount = 0;
            PnPProjectFile pfile;
            if (null == pitem)
                return 0;
            if (pitem is PnPProjectDrawing || pitem is PnPProjectMiscItem)
            {
                DocumentServer ds = PlantApplication.CurrentProject.DocumentService;
                pfile = (pitem as PnPProjectFile);
                // Only child files of VWS projects
                if (pfile != null && !ds.CheckedOutByMe(pfile) && ds.IsUnderDocumentControl(pfile)
                    && !ds.GetDocFile(pfile).IsCloaked)
                {
                    // The file is added before the conflict check, so a cancel leaves the files
                    // gathered so far in pfiles.
                    pfiles.Add(pfile);

                    // A newer local copy triggers the conflict dialog at most once per run,
                    // because m_bConflictDlgShowed stays set for later files. Continuing past the
                    // dialog still counts the file as 1.
                    if (IsLocalFileNewer(pfile))
                    {
                        //first time ask, rest time return true;
                        if (!m_bConflictDlgShowed)
                        {
                            if (TaskDialogs.DialogButton.Cancel == TaskDialogs.ShowVaultFileConflictDlg(this))
                                return -1;
                            m_bConflictDlgShowed = true;
                        }
                    }
                    return 1;
                }
                return 0;
            }
            else
            {
                PnPProjectFolder folder = pitem as PnPProjectFolder;
                if (null != folder)
                {
                    foreach (PnPProjectItem pi in folder.Children)
                    {
                        // A -1 from any child stops the folder walk at once instead of being added
                        // into the sum.
                        int nCount = CountFilesNeedSyncDown(pi, pfiles);
                        if (nCount < 0)
                            return -1;
                        nFileCount += nCount;
                    }
                }
            }

            return nFileCount;
        }

        /// <summary>
        /// Counts and collects files to push to the server: files checked out by the current user,
        /// or files not under document control at all. Folders are walked recursively, and other
        /// item types count 0.
        /// </summary>
        private int CountFilesNeedSyncUp(PnPProjectItem pitem, List<PnPProjectFile> pfiles)
        {
            int nFileCount = 0;
            PnPProjectFile pfile;
            if (null == pitem)
                return 0;
            if (pitem is PnPProjectFile)
            {
                pfile = pitem as PnPProjectFile;
                if (pfile != null)
                {
                    if (PlantApplication.CurrentProject.DocumentService.CheckedOutByMe(pfile)
                        || !PlantApplication.CurrentProject.DocumentService.IsUnderDocumentControl(pfile))
                    {
                        pfiles.Add(pfile);
                        return 1;
                    }
                }
                return 0;
            }
            else
            {
                PnPProjectFolder folder = pitem  as PnPProjectFolder;
                if (null != folder)
                {
                    foreach (PnPProjectItem pi in folder.Children)
                    {
                        nFileCount += CountFilesNeedSyncUp(pi, pfiles);
                    }
                }

            }

            return nFileCount;
        }

        /// <summary>
        /// Counts and collects a file when its server entry reports CheckedOut, whoever holds the
        /// checkout. Folders and other non-file items are not descended into and count 0.
        /// </summary>
        private int CountAllCheckoutFiles(PnPProjectItem pitem, List<PnPProjectFile> pfiles)
        {
            int nFileCount = 0;
            PnPProjectFile pfile;
            if (null == pitem)
                return 0;
            if (pitem is PnPProjectFile)
            {
                pfile = pitem as PnPProjectFile;
                DocFile df = PlantApplication.CurrentProject.DocumentService.GetDocFile(pfile);

                if (df != null && df.CheckedOut)
                {
                    pfiles.Add(pfile);
                    return 1;
                }
                return 0;
            }
            return nFileCount;
        }

        /// <summary>
        /// Gathers checked-out files across all project parts and returns how many were collected;
        /// it returns 0 with no current project.
        /// </summary>
        private int GetAllCheckoutFiles(List<PnPProjectFile> pfiles)
        {
            PlantProject pproj = PlantApplication.CurrentProject;
            if (pproj == null)
                return 0;

            int nFileCount = 0;
            List<PnPProjectItem> lpitems = null;

            foreach (Project prj in pproj.ProjectParts)
            {
                // Each part supplies its DWG items. The Piping part, matched case-insensitively,
                // also adds SPEC items. A MiscProject part replaces the list with its MISC items.
                lpitems = prj.GetProjectItemsByType("DWG");
                if (string.Compare(prj.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    //for Spec files
                    lpitems.AddRange(prj.GetProjectItemsByType("SPEC"));
                }
                if (prj is MiscProject)
                {
                    lpitems = prj.GetProjectItemsByType("MISC");
                }
                if(lpitems != null)
                {
                    foreach (PnPProjectItem pnpi in lpitems)
                        nFileCount += CountAllCheckoutFiles(pnpi, pfiles);
                }
            }

            return nFileCount;
        }

        /// <summary>
        /// Same part walk as the checkout collector, but each item goes through the sync-up test.
        /// </summary>
        private int GetFilesNeedSyncUp(List<PnPProjectFile> pfiles)
        {
            PlantProject pproj = PlantApplication.CurrentProject;
            if (pproj == null)
                return 0;

            int nFileCount = 0;
            List<PnPProjectItem> lpitems = null;

            foreach (Project prj in pproj.ProjectParts)
            {
                lpitems = prj.GetProjectItemsByType("DWG");
                if (string.Compare(prj.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    //for Spec files
                    lpitems.AddRange(prj.GetProjectItemsByType("SPEC"));
                }
                if (prj is MiscProject)
                {
                    lpitems = prj.GetProjectItemsByType("MISC");
                }
                if(lpitems != null)
                {
                    foreach (PnPProjectItem pnpi in lpitems)
                        nFileCount += CountFilesNeedSyncUp(pnpi, pfiles);
                }
            }

            return nFileCount;
        }

        /// <summary>
        /// Gathers the files to pull down across all parts, taking DWG items or, for misc parts,
        /// MISC items. SPEC items are not included here. It returns -1 as soon as the user cancels
        /// the conflict dialog.
        /// </summary>
        private int GetFilesNeedSyncDown(List<PnPProjectFile> pfiles)
        {
            PlantProject pproj = PlantApplication.CurrentProject;
            if (pproj == null)
                return 0;

            int nFileCount = 0;
            List<PnPProjectItem> lpitems = null;

            int iTotalNum = 0;

            // The conflict-dialog flag is reset here, once per run, so that each new sync-down
            // asks again. A direct call to CountFilesNeedSyncDown keeps whatever value an earlier
            // run left.
            m_bConflictDlgShowed = false;

            foreach (Project prj in pproj.ProjectParts)
            {
                lpitems = prj.GetProjectItemsByType("DWG");
                if (prj is MiscProject)
                {
                    lpitems = prj.GetProjectItemsByType("MISC");
                }
                if (lpitems != null)
                {
                    foreach (PnPProjectItem pnpi in lpitems)
                    {
                        iTotalNum = CountFilesNeedSyncDown(pnpi, pfiles);

                        //user clicked Cancel, always return -1.
                        if (iTotalNum < 0)
                            return -1;
                        nFileCount += iTotalNum;
                    }
                }
            }

            return nFileCount;
        }

        /// <summary>
        /// Try get the default Vault revision definition
        /// </summary>
        public DocRevDef TryGetDefaultRevisionDefinition()
        {
            DocumentServer docServer = null;
            // Returns null when the project is not server-based; otherwise it looks for a default
            // definition on that server.
            if (!IsProjectVaultBased(out docServer))
                return null;

            return TryGetDefaultRevisionDefinition(docServer);
        }

        /// <summary>
        /// Scans every revision definition and keeps the last one marked IsDefault. It returns null
        /// when the server returns no array or none is marked as default.
        /// </summary>
        public DocRevDef TryGetDefaultRevisionDefinition(DocumentServer ds)
        {
            DocRevDef[] defs = ds.GetRevisionDefinitions();
            DocRevDef def = null;
            if (defs == null)
                return null;

            foreach (DocRevDef df in defs)
            {
                if (df.IsDefault)
                {
                    def = df;
                }
            }

            return def;
        }


        /// <summary>
        /// Downloads the file itself, when the local copy differs, along with its XREF and OPC
        /// associations.
        /// </summary>
        internal void DownloadFileWithXrefs(PnPProjectFile pfile)
        {
            DownloadRelatedFiles(pfile, true, new string[] { "XREF", "OPC" });
        }

        /// <summary>
        /// Finds only the XREF associations that need downloading; guids is handed on to the
        /// collector.
        /// </summary>
        internal List<RelatedCheckOutFile> FindRelatedXrefsToDownload(PnPProjectFile pfile, StringCollection guids)
        {
            return FindRelatedFilesToDownload(pfile, guids, new string[] { "XREF" });
        }

        /// <summary>
        /// Keeps the checkout associations whose AssocType matches any requested type, ignoring
        /// case. For example, with { "XREF", "OPC" } an association of type "xref" is kept and one
        /// of type "IMAGE" is dropped. The filtered list and the guids collection are then passed
        /// to CollectRelatedFilesNeedDownload.
        /// </summary>
        internal List<RelatedCheckOutFile> FindRelatedFilesToDownload(PnPProjectFile pfile, StringCollection guids, string[] assoctypes)
        {
            List<ProjectFileAssociation> files = new List<ProjectFileAssociation>(Autodesk.ProcessPower.ProjectManager.DocumentManagementUtils.CollectFilesForCheckOut(pfile));
            List<ProjectFileAssociation> xrefs = new List<ProjectFileAssociation>();
            foreach (ProjectFileAssociation fa in files)
            {
                if (assoctypes.FirstOrDefault((p) => { return string.Compare(fa.AssocType, p, StringComparison.OrdinalIgnoreCase) == 0; }) != null)
                    xrefs.Add(fa);
            }
            return DocumentManagementUtils.CollectRelatedFilesNeedDownload(pfile, xrefs, guids, true, true);
        }

        /// <summary>
        /// Downloads the XREF associations, and the file itself only when bIncludeParent is true.
        /// </summary>
        internal void DownloadRelatedXrefs(PnPProjectFile pfile, bool bIncludeParent)
        {
            DownloadRelatedFiles(pfile, bIncludeParent, new string[] { "XREF" });
        }

        /// <summary>
        /// Downloads the needed related files, and optionally the file itself, as head revisions in
        /// one call. Nothing is downloaded when guids ends up empty.
        /// </summary>
        internal void DownloadRelatedFiles(PnPProjectFile pfile, bool bIncludeParent, string []assoctypes)
        {
            Project targetProject = pfile.OwnerProject;
            PlantProject plantProject = targetProject.OwnerPlantProject;

            StringCollection guids = new StringCollection();
            List<RelatedCheckOutFile> xrefs = FindRelatedFilesToDownload(pfile, guids, assoctypes);

            // The parent is added only when asked for and when its local copy differs from the
            // server.
            if (bIncludeParent && !plantProject.DocumentService.IsLocalFileTheSame(pfile))
            {
                guids.Add(pfile.Guid);
            }

            if (guids.Count > 0)
            {
                // The progress range is (xrefs.Count + 1) * 2, so 3 related files give 8 steps.
                // The dialog is disposed once the download call returns, and the conflicts output
                // is not read afterwards.
                using (frmProgressDialog prgDlg = new frmProgressDialog(plantProject.DocumentService, LocalResources.IDS_VAULT_XREF_RELOAD_PROGRESS_TITLE, LocalResources.IDS_VAULT_XREF_RELOAD_PROGRESS_TEXT, (xrefs.Count + 1) * 2))
                {
                    prgDlg.ShowAsModeless(IntPtr.Zero);

                    DataObjects.Synchronization.PnPSyncConflicts conflicts = null;
                    DocumentServerUtils.DownloadHeadRevisionWithCIP(plantProject.DocumentService, targetProject, guids, true, CheckOutFileHandler, out conflicts);
                }

                // The tree is rebuilt only when related files were found; a download of the parent
                // alone skips the refresh.
                if (xrefs.Count > 0)
                {
                    RefreshTreeView(true);
                }
            }
        }
        /// <summary>
        /// GET ALL THE FILES IN THE FOLDER
        /// </summary>
        private List<PnPProjectFile> GetAllFilesinFolder(PnPProjectFolder folder)
        {
            // Depth-first: files are listed in child order, and a subfolder's files are inserted
            // where that subfolder stands.
            List<PnPProjectFile> listFiles = new List<PnPProjectFile>();
            foreach (PnPProjectItem pnpprojitem in folder.Children)
            {
                if (pnpprojitem is PnPProjectFile)
                {
                    PnPProjectFile pffile = pnpprojitem as PnPProjectFile;
                    listFiles.Add(pffile);
                }
                else if (pnpprojitem is PnPProjectFolder)
                {
                    PnPProjectFolder PFolder = pnpprojitem as PnPProjectFolder;
                    List<PnPProjectFile> tmplistFiles = new List<PnPProjectFile>();
                    tmplistFiles.Clear();
                    tmplistFiles = GetAllFilesinFolder(PFolder);

                    if (tmplistFiles != null && tmplistFiles.Count > 0)
                    {
                        listFiles.AddRange(tmplistFiles);
                    }
                }
            }
            return listFiles;
        }
        /// <summary>
        /// GET ALL THE CHECKED OUT BY USER AND NEW FILES IN THE PROJECT
        /// </summary>
        private List<PnPProjectFile> GetCheckedoutbyMeOrNewFilesinProject(Project prj, TreeNode node = null)
        {
            List<PnPProjectFile> listFiles = new List<PnPProjectFile>();
            DocumentServer doc = prj.OwnerPlantProject.DocumentService;
            if (doc == null)
                return null;

            foreach (PnPProjectItem item in GetItemsForNode(prj, node))
            {
                if (item is PnPProjectFile)
                {
                    PnPProjectFile pfile2 = item as PnPProjectFile;
                    if (doc.CheckedOutByMe(pfile2))
                    {
                        listFiles.Add(pfile2);
                    }
                    else if (!doc.IsUnderDocumentControl(pfile2))
                    {
                        // At this level an uncontrolled file is kept only when its absolute path
                        // starts with the project folder path, compared ordinally and so
                        // case-sensitively. Files inside subfolders are handled by the folder
                        // helper, which does not apply this path test.
                        string projDir = pfile2.OwnerProject.OwnerPlantProject.ProjectFolderPath;
                        if (pfile2.AbsoluteFileName.StartsWith(projDir, StringComparison.Ordinal))
                            listFiles.Add(pfile2);
                    }
                }
                else if (item is PnPProjectFolder)
                {
                    PnPProjectFolder folder_ = item as PnPProjectFolder;
                    List<PnPProjectFile> tmplistFiles = new List<PnPProjectFile>();
                    tmplistFiles = GetCheckedoutbyMeOrNewFilesinFolder(folder_);
                    if (tmplistFiles != null && tmplistFiles.Count > 0)
                    {
                        listFiles.AddRange(tmplistFiles);
                    }
                }
            }


            return listFiles;
        }


        /// <summary>
        /// get all the checked out files in project
        /// </summary>
        private List<PnPProjectFile> GetAllCheckedoutFilesinProject(Project prj, TreeNode node = null)
        {
            List<PnPProjectFile> listFiles = new List<PnPProjectFile>();
            DocumentServer doc = prj.OwnerPlantProject.DocumentService;
            if (doc == null)
                return null;

            foreach (PnPProjectItem item in GetItemsForNode(prj, node))
            {
                if (item is PnPProjectFile)
                {
                    PnPProjectFile pfile2 = item as PnPProjectFile;
                    DocFile docFile = doc.GetDocFile(pfile2);

                    if (docFile != null && docFile.CheckedOut)
                    {
                        listFiles.Add(pfile2);
                    }
                }
                else if (item is PnPProjectFolder)
                {
                    PnPProjectFolder folder_ = item as PnPProjectFolder;
                    List<PnPProjectFile> tmplistFiles = new List<PnPProjectFile>();
                    tmplistFiles = GetAllCheckedoutbyinFolder(folder_);
                    if (tmplistFiles != null && tmplistFiles.Count > 0)
                    {
                        listFiles.AddRange(tmplistFiles);
                    }
                }
            }
            return listFiles;
        }

        /// <summary>
        /// GET ALL THE CHECKED OUT FILES IN THE FOLDER
        /// </summary>
        private List<PnPProjectFile> GetAllCheckedoutbyinFolder(PnPProjectFolder folder)
        {
            List<PnPProjectFile> listFiles = new List<PnPProjectFile>();
            DocumentServer doc = PlantApplication.CurrentProject.DocumentService;
            if (doc == null)
                return null;

            foreach (PnPProjectItem pnpprojitem in folder.Children)
            {
                if (pnpprojitem is PnPProjectFile)
                {
                    PnPProjectFile pffile = pnpprojitem as PnPProjectFile;
                    DocFile docFile = doc.GetDocFile(pffile);

                    if (docFile != null && docFile.CheckedOut)
                    {
                        listFiles.Add(pffile);
                    }

                }
                else if (pnpprojitem is PnPProjectFolder)
                {
                    PnPProjectFolder PFolder = pnpprojitem as PnPProjectFolder;
                    List<PnPProjectFile> tmplistFiles = new List<PnPProjectFile>();
                    tmplistFiles.Clear();
                    tmplistFiles = GetAllCheckedoutbyinFolder(PFolder);

                    if (tmplistFiles != null && tmplistFiles.Count > 0)
                    {
                        listFiles.AddRange(tmplistFiles);
                    }
                }
            }
            return listFiles;
        }

        /// <summary>
        /// GET ALL THE CHECKED OUT BY USER AND NEW FILES IN THE FOLDER
        /// </summary>
        private List<PnPProjectFile> GetCheckedoutbyMeOrNewFilesinFolder(PnPProjectFolder folder)
        {
            List<PnPProjectFile> listFiles = new List<PnPProjectFile>();
            DocumentServer doc = PlantApplication.CurrentProject.DocumentService;
            if (doc == null)
                return null;

            foreach (PnPProjectItem pnpprojitem in folder.Children)
            {
                if (pnpprojitem is PnPProjectFile)
                {
                    PnPProjectFile pffile = pnpprojitem as PnPProjectFile;
                    if (doc.CheckedOutByMe(pffile))
                    {
                        listFiles.Add(pffile);
                    }
                    else if (!doc.IsUnderDocumentControl(pffile))
                    {
                        listFiles.Add(pffile);
                    }

                }
                else if (pnpprojitem is PnPProjectFolder)
                {
                    PnPProjectFolder PFolder = pnpprojitem as PnPProjectFolder;
                    List<PnPProjectFile> tmplistFiles = new List<PnPProjectFile>();
                    tmplistFiles.Clear();
                    tmplistFiles = GetCheckedoutbyMeOrNewFilesinFolder(PFolder);

                    if (tmplistFiles != null && tmplistFiles.Count > 0)
                    {
                        listFiles.AddRange(tmplistFiles);
                    }
                }
            }
            return listFiles;

        }

        /// <summary>
        /// Loop through all opened documents to find out the ones to be submitted back to server
        /// </summary>
        /// <param name="items">A list of selected files</param>
        /// <param name="bAskCancelIfNotSaved">Ask user to cancel the operation if there is document to be saved</param>
        /// <param name="openDocList">Collection for open document</param>
        private bool CollectOpenedDocsToBeSubmitted(List<PnPProjectFile> items, bool bAskCancelIfNotSaved, List<Document> openDocList)
        {
            bool bAsk = bAskCancelIfNotSaved;
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                foreach (PnPProjectFile item in items)
                {
                    if (string.Compare(doc.Name, item.ResolvedFilePath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        var acadDoc = doc.GetAcadDocument() as Autodesk.AutoCAD.Interop.AcadDocument;

                        // An unsaved match is saved through the COM document. After the first save
                        // the prompt is turned off, so later unsaved documents are saved without
                        // asking.
                        if (!acadDoc.Saved)
                        {
                            if (bAsk)
                            {
                                //remind user to save the document
                                if (MessageBox.Show(LocalResources.IDS_WRN_VAULT_SAVE_FILE, LocalResources.IDS_VAULT_CHECKIN_ALL_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                                {
                                    return false;
                                }
                            }

                            acadDoc.Save();
                            bAsk = false;
                        }

                        // A document is added once for each item it matches, so duplicate items
                        // give duplicate entries.
                        openDocList.Add(doc);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Closes each collected document and drops any unsaved changes. An exception ends the loop
        /// without reporting, so documents after the failing one stay open.
        /// </summary>
        private void CloseAllOpenDocs(List<Document> openDocList)
        {
            try
            {
                foreach (Document doc in openDocList)
                {
                    doc.CloseAndDiscard();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Deletes the local copy of each given file when its path resolves and the file is found.
        /// Attributes are reset to Normal first, because File.Delete throws on a read-only file.
        /// </summary>
        private void DeleteWorkingCopies(List<PnPProjectFile> CheckedinFiles, DocumentServer ds)
        {
            foreach (PnPProjectFile f in CheckedinFiles)
            {
                string cFile = ds.LocalResolvedFilePath(f);
                if (!string.IsNullOrEmpty(cFile) && FileExistsChecker.FileExists(cFile, 3000))
                {
                    try
                    {
                        // Spec items also have a sibling file with the .pspc extension, for
                        // example X.abc gives X.pspc. That sibling is deleted first, and a failure
                        // there also skips deleting the main file, since both are in the same try
                        // block.
                        if (f.ItemType == PnPProjectItemType.ProjectWorkWithSPECS)
                        {
                            var pspcFile = System.IO.Path.ChangeExtension(cFile, ".pspc");
                            System.IO.File.SetAttributes(pspcFile, System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(pspcFile);
                        }
                        System.IO.File.SetAttributes(cFile, System.IO.FileAttributes.Normal);
                        System.IO.File.Delete(cFile);
                    }
                    catch
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Decides the database engine from the P&amp;ID part's database by comparing the engine
        /// object's runtime type name with PnPDatabase.SQLiteEngineClass. With no current project
        /// or no "PnId" part it returns false.
        /// </summary>
        protected internal bool isSQLiteProject()
        {
            PlantProject pp = PlantApplication.CurrentProject;
            if (pp == null)
                return false;

            Project prj = pp.ProjectParts["PnId"];
            if (prj == null)
                return false;

            object dbEngine = prj.DataLinksManager.GetPnPDatabase().DBEngine;
            if (dbEngine.GetType().ToString() == PnPDatabase.SQLiteEngineClass)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
