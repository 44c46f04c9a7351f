using System;
using System.Data.Common;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager tab of the palette: the project's P&amp;ID, Plant 3D and related-files parts, and the
    /// project's opening and closing (the commands and the new tab page call them through Commands.GetProjectManager).
    /// </summary>
    public class PrjMgrMainTab : PrjMgrBaseUsrCtrl
    {
        public PrjMgrMainTab(PaletteSet ps)
            : base(ps)
        {
        }

        protected override bool IsPartTypeFromTab(string parttype)
        {
            return string.Compare(parttype, "PnId", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(parttype, "Piping", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(parttype, "Misc", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>The tree of the current project: its P&amp;ID, Plant 3D and related-files parts.</summary>
        public override void RefreshTreeView(bool bForceRefresh)
        {
            RebuildProjectTree(MakePnIdRootNode(), MakePipingRootNode(), MakeRelatedRootNode());
        }

        /// <summary>Shows the current project in this tab and in the palette's orthographic and isometric tabs.</summary>
        public override void RefreshProjectManager(bool bForceRefresh)
        {
            base.RefreshProjectManager(bForceRefresh);
            Commands.s_frmOrtho?.RefreshTreeView(bForceRefresh);
            Commands.s_frmIso?.RefreshTreeView(bForceRefresh);
        }

        internal static TreeNode MakePnIdRootNode()
        {
            return MakeRootNode("PnId", "P&ID Drawings");
        }

        internal static TreeNode MakePipingRootNode()
        {
            return MakeRootNode("Piping", "Plant 3D Drawings");
        }

        internal static TreeNode MakeRelatedRootNode()
        {
            return MakeRootNode("Misc", "Related Files");
        }

        /// <summary>A part's root node: named by the part, showing its title, of the part's root type (IsDocumentsRoot).</summary>
        internal static TreeNode MakeRootNode(string partName, string text)
        {
            TreeNode node = new TreeNode(text) { Name = partName };
            node.ImageKey = node.SelectedImageKey = "folder_closed_node";
            SetTreeNodeExtendedProperty(node, "type", GetDocumentsRootType(partName));
            SetTreeNodeExtendedProperty(node, "projectPartType", partName);
            return node;
        }

        /// <summary>
        /// Loads the plant project of the file (with its parts) without making it the current project. Null when the
        /// file is missing or the project can't be read (the error is shown).
        /// </summary>
        public static PlantProject LoadProject(string projectXmlFile, PrjMgrBaseUsrCtrl projectManager)
        {
            if (string.IsNullOrEmpty(projectXmlFile) || !System.IO.File.Exists(projectXmlFile))
                return null;
            try
            {
                return PlantProject.LoadProject(projectXmlFile, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(projectManager, ex.Message, LocalResources.IDS_ERR_DIALOG_TITLE);
                return null;
            }
        }

        /// <summary>
        /// The project picked from a vault (frmOpenFromVault, signed in first when this session is not), fetched into the
        /// folder the dialog names; its Project.xml there, or null when cancelled.
        /// </summary>
        public static string SelectProjectFromVault(PrjMgrBaseUsrCtrl projectManager, out bool bHasServerSideProject)
        {
            bHasServerSideProject = false;
            if (Commands.VaultLogIn == null || !Commands.VaultLogIn.LoggedIn)
                Commands.PlantVaultLogIn();
            DocLogIn login = Commands.VaultLogIn;
            if (login == null || !login.LoggedIn)
                return null;
            DbConnectionStringBuilder vault = new DbConnectionStringBuilder { ConnectionString = login.ConnectionString };
            using (frmOpenFromVault dlg = new frmOpenFromVault("Vault", login, null, true))
            {
                if (!dlg.SetProperties((string)vault["Server"], (string)vault["Vault"], (string)vault["UserId"], string.Empty, false)
                    || Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(projectManager, dlg) != DialogResult.OK || dlg.Project == null)
                    return null;
                bHasServerSideProject = true;
                return FetchProjectFromVault(login, dlg.Project, dlg.LocalWSPath);
            }
        }

        /// <summary>Fetches the vault's project into the local folder (missing or empty); its Project.xml there.</summary>
        internal static string FetchProjectFromVault(DocLogIn login, DocProject project, string localFolder)
        {
            DocumentServer server = PnPDocumentServerFactoryRegistry.GetFactory("Vault").CreateInstance();
            DbConnectionStringBuilder url = new DbConnectionStringBuilder { { "ProjectFolder", project.ProjectFolder.Path }, { "MasterDbConnect", false } };
            server.SignIn(login, url.ConnectionString);
            try
            {
                PlantProject fetched = server.DownloadProject(project, localFolder, CancellationToken.None);
                fetched.Close();
                return fetched.FileName;
            }
            finally
            {
                server.SignOut();
            }
        }

        /// <summary>
        /// The project picked from the cloud service (frmOpenFromVault, signed in first when this session is not), fetched
        /// by the service into the folder the dialog names: its Project.xml there; null when cancelled.
        /// </summary>
        public static string SelectProjectFromCloud(out bool bHasServerSideProject)
        {
            bHasServerSideProject = false;
            if (Commands.CloudLogIn == null || !Commands.CloudLogIn.LoggedIn)
                Commands.PlantCloudLogin();
            DocLogIn login = Commands.ServiceLogIn(Commands.CloudServiceName);
            if (login == null || !login.LoggedIn)
                return null;
            using (frmOpenFromVault dlg = new frmOpenFromVault(Commands.CloudServiceName, login, null, true))
            {
                if (!dlg.SetProperties(string.Empty, string.Empty, string.Empty, string.Empty, false)
                    || Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(Commands.GetProjectManager(), dlg) != DialogResult.OK || dlg.Project == null)
                    return null;
                bHasServerSideProject = true;
                DocumentServer server = PnPDocumentServerFactoryRegistry.GetFactory(Commands.CloudServiceName).CreateInstance();
                server.SignIn(login);
                server.DownloadProject(dlg.Project, dlg.LocalWSPath).Close();
                return System.IO.Path.Combine(dlg.LocalWSPath, PlantProject.ProjectFileName);
            }
        }

        /// <summary>Closes the current project (the tabs let go of it first). False when there is none to close.</summary>
        public bool CloseProject()
        {
            if (PlantApplication.CurrentProject == null)
                return true;
            OnCloseProject();
            PlantApplication.CloseCurrentProject();
            m_sPlantPrjXmlFileName = null;
            SetEmptyProjectState();
            return PlantApplication.CurrentProject == null;
        }

        /// <summary>Opens the project file again as the current project and shows it.</summary>
        public void RestorePreviousProject(string projectXmlFile)
        {
            if (string.IsNullOrEmpty(projectXmlFile) || !System.IO.File.Exists(projectXmlFile))
                return;
            PlantApplication.OpenProject(projectXmlFile);
            m_sPlantPrjXmlFileName = projectXmlFile;
            AddToMRU(projectXmlFile, PlantApplication.CurrentProject);
            RefreshProjectManager(true);
        }

        /// <summary>Closes the current project and opens it again (after its settings changed on the server).</summary>
        public void ReopenProject()
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null)
                return;
            string file = project.FileName;
            if (CloseProject())
                RestorePreviousProject(file);
        }
    }

    /// <summary>The orthographic drawings tab of the palette (the project's ortho part).</summary>
    public class PrjMgrOrthoTab : PrjMgrBaseUsrCtrl
    {
        public PrjMgrOrthoTab(PaletteSet ps)
            : base(ps)
        {
        }

        protected override bool IsPartTypeFromTab(string parttype)
        {
            return string.Compare(parttype, "Ortho", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>The tree of the current project's orthographic drawings.</summary>
        public override void RefreshTreeView(bool bForceRefresh)
        {
            RebuildProjectTree(MakeOrthoRootNode());
        }

        internal static TreeNode MakeOrthoRootNode()
        {
            return PrjMgrMainTab.MakeRootNode("Ortho", "Orthographic Drawings");
        }
    }

    /// <summary>The isometric drawings tab of the palette (the project's iso part).</summary>
    public class PrjMgrIsoTab : PrjMgrBaseUsrCtrl
    {
        public PrjMgrIsoTab(PaletteSet ps)
            : base(ps)
        {
        }

        protected override bool IsPartTypeFromTab(string parttype)
        {
            return string.Compare(parttype, "Iso", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>The tree of the current project's isometric drawings.</summary>
        public override void RefreshTreeView(bool bForceRefresh)
        {
            RebuildProjectTree(PrjMgrMainTab.MakeRootNode("Iso", "Isometric Drawings"));
        }

        /// <summary>Shows an iso drawing in the tree: under the node of its folder in the iso part's root.</summary>
        internal static void PopulateTreeNodeInternal(PnPProjectDrawing dwg, TreeView treeView)
        {
            if (dwg == null || treeView == null)
                return;
            TreeNode root = FindDocumentRootNode(treeView, dwg.OwnerProject);
            if (root == null)
            {
                root = PrjMgrMainTab.MakeRootNode("Iso", "Isometric Drawings");
                treeView.Nodes.Add(root);
            }
            AddProjectItemTreeNode(dwg, root);
        }
    }
}
