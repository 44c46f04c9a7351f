using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.InternalUtils;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's own acts the other partial files call: opening drawings, making project parts, the
    /// check-in/undo of one file, syncing the project's settings with its server, the search box, and drawing the nodes.
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        #region Drawings and parts

        /// <summary>
        /// Opens the drawing (bReadOnly: for reading), or makes it current when it is open already. bSilent: no message
        /// when the file is missing. False when nothing was opened.
        /// </summary>
        protected bool OpenDrawing(string fileName, bool bReadOnly, bool bSilent, string sGuid, TreeNode node)
        {
            if (string.IsNullOrEmpty(fileName) && node != null)
                fileName = GetTreeNodeExtendedProperty(node, "fileName");
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                if (!bSilent)
                    MessageBox.Show(this, LocalResources.IDS_ERR_PATH_DOESNOT_EXIST + "\n" + fileName, LocalResources.IDS_ERR_DIALOG_TITLE);
                return false;
            }
            DocumentCollection docs = AcadApp.DocumentManager;
            foreach (Document doc in docs)
            {
                if (string.Compare(doc.Name, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    docs.MdiActiveDocument = doc;
                    return true;
                }
            }
            try
            {
                return docs.Open(fileName, bReadOnly) != null;
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
                return false;
            }
        }

        /// <summary>True (with bShowMessage a message to the owner) while a command runs in the active drawing.</summary>
        internal static bool IsAcadBusy(bool bShowMessage, IWin32Window owner)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            bool bBusy = doc != null && !string.IsNullOrEmpty(doc.CommandInProgress);
            if (bBusy && bShowMessage)
                MessageBox.Show(owner, LocalResources.IDS_ERR_ACAD_BUSY, LocalResources.IDS_ERR_DIALOG_TITLE);
            return bBusy;
        }

        /// <summary>Makes the part of the type in the current project (see CreateProjectPartEx).</summary>
        protected bool CreateProjectPart(ProjectPartType type, bool bSilent)
        {
            Project part;
            return CreateProjectPartEx(out part, PlantApplication.CurrentProject, type, bSilent);
        }

        /// <summary>
        /// Makes the part of the type in the plant project (in its own folder under the project folder, through the
        /// part factory registered for its name). False, with a message unless bSilent, when no factory makes it.
        /// </summary>
        internal static bool CreateProjectPartEx(out Project part, PlantProject plantPrj, ProjectPartType type, bool bSilent)
        {
            part = null;
            if (plantPrj == null)
                return false;
            string name = GetPartName(type);
            part = plantPrj.ProjectParts[name];
            if (part != null)
                return true;
            PnPProjectPartFactory factory = PnPProjectPartFactoryRegistry.GetFactory(name);
            if (factory != null)
            {
                string folder = Path.Combine(plantPrj.ProjectFolderPath, name);
                part = plantPrj.CreateProjectPart(name, factory, new CreateProjectSettings
                {
                    Name = name,
                    ProjectFolder = folder,
                    DrawingFolder = folder
                });
            }
            if (part == null && !bSilent)
                MessageBox.Show(LocalResources.IDS_ERR_LOAD_PROJECT + "\n" + name, LocalResources.IDS_ERR_DIALOG_TITLE);
            return part != null;
        }

        /// <summary>
        /// Makes the project the create-project wizard describes, in a folder of its name at its location: the plant
        /// project and, copied from the template project whose settings it copies, each part of the template that has
        /// a part factory (the 3D drawings and ortho folders as the wizard names them). Gives the new Project.xml.
        /// </summary>
        internal static string CreateProjectFromWizard(Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard wizard)
        {
            string folder = Path.Combine(wizard.ProjectDirectory, wizard.ProjectName);
            PlantProject plantPrj = PlantProject.CreateProject(folder, wizard.ProjectName, string.Empty);
            if (!string.IsNullOrEmpty(wizard.TemplateProjectFile))
            {
                PlantProject template = PlantProject.LoadProject(wizard.TemplateProjectFile, true);
                foreach (Project templatePart in template.ProjectParts)
                {
                    string partFolder = Path.Combine(folder, templatePart.PartName);
                    Directory.CreateDirectory(partFolder);
                    string dwgFolder = templatePart.PartName == "Piping" ? wizard.Dwg3dDirectory : templatePart.PartName == "Ortho" ? wizard.OrthoDirectory : string.Empty;
                    plantPrj.CreateProjectPart(templatePart.PartName, PnPProjectPartFactoryRegistry.GetFactory(templatePart.PartName), new CreateProjectSettings
                    {
                        Name = wizard.ProjectName,
                        ProjectFolder = partFolder,
                        DrawingFolder = string.IsNullOrEmpty(dwgFolder) ? partFolder : dwgFolder,
                        Template = templatePart
                    });
                }
                template.Close();
            }
            // A vault project goes in the vault folder chosen, a cloud project in the root folder of the hub project named.
            if (wizard.DocumentServer != null)
            {
                DocA360Project host = wizard.HostProject;
                wizard.DocumentServer.EnableProject(plantPrj, string.Empty, host == null ? wizard.ServerFolder : null, host, null, System.Threading.CancellationToken.None);
            }
            plantPrj.Close();
            return Path.Combine(folder, PlantProject.ProjectFileName);
        }

        private static string GetPartName(ProjectPartType type)
        {
            switch (type)
            {
                case ProjectPartType.ePnId: return "PnId";
                case ProjectPartType.ePiping: return "Piping";
                case ProjectPartType.eIso: return "Iso";
                case ProjectPartType.eOrtho: return "Ortho";
                default: return "Misc";
            }
        }

        /// <summary>The style synchronization modes (the SYNCSTYLESMODE system variable's bits; 0 when it can't be read).</summary>
        protected static int GetSyncStyleMode()
        {
            try
            {
                object value = AcadApp.GetSystemVariable("SYNCSTYLESMODE");
                return value == null ? 0 : Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>When the project manager closes: the spec files the user has checked out of the server go back in.</summary>
        private void CheckInSpecsOnQuit()
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds) || !ds.SignedIn)
                return;
            Project piping = PlantApplication.ProjectPart("Piping");
            if (piping == null)
                return;
            foreach (PnPProjectSpecItem spec in piping.GetProjectItems().OfType<PnPProjectSpecItem>().Where(s => ds.CheckedOutByMe(s)))
            {
                try
                {
                    checkInP360ProjectFile(spec, false, false);
                }
                catch (Exception ex)
                {
                    Utils.AssertOnException(ex, true, false, false);
                }
            }
        }

        /// <summary>The recycle bin of a server project: its folder under the project's local workspace.</summary>
        private string GetProjectRecycleBinFolderUrl()
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null || project.DocumentService == null)
                return null;
            return Path.Combine(project.ProjectFolderPath, ProjectRecycleBin);
        }

        #endregion

        #region Server: one file, the project's settings

        /// <summary>
        /// Checks one file in (bKeepCheckedOut: it stays checked out), with the default comment; bShowUI shows a failure
        /// to the user (else it is only logged).
        /// </summary>
        internal void checkInP360ProjectFile(PnPProjectFile pfile, bool bShowUI, bool bKeepCheckedOut)
        {
            DocumentServer ds = pfile == null || pfile.OwnerProject == null ? null : pfile.OwnerProject.OwnerPlantProject.DocumentService;
            if (ds == null || !ds.SignedIn)
                return;
            try
            {
                PnPSyncConflicts conflicts;
                DocumentServerUtils.CheckInWithCIP(ds, new PnPProjectItem[] { pfile }, ConstructDefaultSyncUpComments(), bKeepCheckedOut,
                    CheckInFileHandler, null, out conflicts);
                UpdateNodeOfFile(pfile);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, bShowUI, false, false);
            }
        }

        /// <summary>
        /// Undoes the check-out of one file: bForce also another user's check-out; bDownload gets the server's version
        /// back; bInteractive asks first; bRefresh updates its node.
        /// </summary>
        internal void checkOutUndo(PnPProjectFile pfile, bool bForce, bool bDownload, bool bInteractive, bool bRefresh)
        {
            DocumentServer ds = pfile == null || pfile.OwnerProject == null ? null : pfile.OwnerProject.OwnerPlantProject.DocumentService;
            if (ds == null || !ds.SignedIn || (!bForce && !ds.CheckedOutByMe(pfile)))
                return;
            if (bInteractive && MessageBox.Show(this, pfile.Name, LocalResources.IDS_UNDO_CHECKOUT_TITLE, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            try
            {
                PnPSyncConflicts conflicts;
                using (CloseOpenDocumentHelper ch = new CloseOpenDocumentHelper(pfile, this, null))
                    DocumentServerUtils.UndoCheckOutWithCIP(ds, pfile, CheckOutFileHandler, out conflicts, bDownload);
                if (bRefresh)
                    UpdateNodeOfFile(pfile);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, bInteractive, false, false);
            }
        }

        private void UpdateNodeOfFile(PnPProjectFile pfile)
        {
            TreeNode node = FindNodeById(m_treeView.Nodes, pfile.Guid);
            if (node != null)
                UpdateFileIconInTreeView(GetTreeNodeExtendedProperty(node, "fileName"), node, true);
        }

        /// <summary>Attaches each checked-in drawing's visualization file (beside it, .dwfx) unless its option says not to.</summary>
        private void AttachVizualization(Dictionary<PnPProjectFile, DSDIncludeOverride?> options, List<PnPProjectFile> files, frmProgressDialog progress)
        {
            if (files == null)
                return;
            foreach (PnPProjectFile file in files.OfType<PnPProjectDrawing>())
            {
                DSDIncludeOverride? option = null;
                if (options != null)
                    options.TryGetValue(file, out option);
                if (option == DSDIncludeOverride.ForceFalse)
                    continue;
                DocumentServer ds = file.OwnerProject.OwnerPlantProject.DocumentService;
                string viz = Path.ChangeExtension(ds.LocalResolvedFilePath(file), ".dwfx");
                if (!File.Exists(viz))
                    continue;
                if (progress != null)
                    progress.UpdateProgress(string.Format(LocalResources.IDS_PROGRESS_ADD_FORMAT_STRING, viz));
                ds.AttachVisualization(file, viz);
            }
        }

        /// <summary>
        /// Brings a project's settings up to its server's: the parts' settings files (no drawings) are fetched again when
        /// the server is signed in. Projects not kept on a server are left as they are.
        /// </summary>
        public void SyncProjectSettings(PlantProject project)
        {
            if (project == null || !DocumentServerUtils.IsVaultBasedProject(project) || !project.DocumentService.SignedIn)
                return;
            foreach (Project part in project.ProjectParts)
            {
                if (part == null)
                    continue;
                PnPSyncConflicts conflicts;
                project.DocumentService.DownloadHeadRevision(part, true, false, CheckOutFileHandler, out conflicts, System.Threading.CancellationToken.None);
            }
        }

        /// <summary>Sends the project's changed settings (each part's settings and folders) to the server; false when not done.</summary>
        internal bool SyncUp()
        {
            DocumentServer ds;
            PlantProject project = PlantApplication.CurrentProject;
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return false;
            try
            {
                foreach (Project part in project.ProjectParts)
                {
                    if (part == null || !DocumentServerUtils.HasUnSynchedProjectData(DocumentServerUtils.GetToLocalDiffs(part)))
                        continue;
                    PnPSyncConflicts conflicts;
                    ds.CheckIn(part.GetProjectItems().OfType<PnPProjectFolder>().FirstOrDefault() ?? (PnPProjectItem)new PnPProjectFolder { OwnerProject = part },
                        ConstructDefaultCheckInProjectSettingComments(), false, CheckInFileHandler, null, out conflicts);
                }
                return true;
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
                return false;
            }
        }

        /// <summary>
        /// Takes the project from the server: bGetLatest also each part's drawings (else the settings and folders only);
        /// bRefresh rebuilds the tree afterwards.
        /// </summary>
        internal void SyncDown(bool bGetLatest, bool bRefresh)
        {
            DocumentServer ds;
            PlantProject project = PlantApplication.CurrentProject;
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return;
            try
            {
                foreach (Project part in project.ProjectParts)
                {
                    if (part == null)
                        continue;
                    PnPSyncConflicts conflicts;
                    ds.DownloadHeadRevision(part, !bGetLatest, bGetLatest, CheckOutFileHandler, out conflicts, System.Threading.CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
            if (bRefresh)
                RefreshTreeView(true);
        }

        #endregion

        #region Search box

        /// <summary>The button shows the search glass (a click searches).</summary>
        private void ShowSearchImage()
        {
            m_btnSearch.Image = IsDarkTheme() ? LocalResources.searchbox_search_dark : LocalResources.searchbox_search;
            m_searchImageState = SearchBoxStatus.Search;
        }

        /// <summary>The button shows the clear cross (a click ends the search).</summary>
        private void ShowClearImage()
        {
            m_btnSearch.Image = IsDarkTheme() ? LocalResources.searchbox_clear_dark : LocalResources.searchbox_clear;
            m_searchImageState = SearchBoxStatus.Clear;
        }

        /// <summary>The empty box shows the hint, greyed (m_TextBoxSearch_Enter takes it away).</summary>
        private void SetHintText()
        {
            m_bIsTextSearchHide = true;
            m_TextBoxSearch.ForeColor = SystemColors.GrayText;
            m_TextBoxSearch.Text = LocalResources.IDS_SEARCH_HINT;
            m_bIsTextSearchHide = false;
        }

        /// <summary>
        /// Shows the files of this tab's parts whose names match the box's text: their nodes are loaded and made visible
        /// and highlighted (the tree's state before the search is kept to be restored).
        /// </summary>
        private void SearchFiles()
        {
            string text = m_TextBoxSearch.Text.Trim();
            PlantProject project = PlantApplication.CurrentProject;
            if (string.IsNullOrEmpty(text) || project == null || m_treeView.Nodes.Count == 0)
                return;
            if (!m_bSearching)
            {
                m_lastExpandedNodes.Clear();
                SaveTreeviewState(m_treeView.Nodes[0]);
            }
            m_bSearching = true;
            m_listBoxSearchResults.Visible = false;
            m_treeView.BeginUpdate();
            try
            {
                m_treeView.CollapseAll();
                foreach (Project part in project.ProjectParts)
                {
                    if (part == null || !IsPartTypeFromTab(part.PartName))
                        continue;
                    foreach (PnPProjectFile file in part.GetProjectItems().OfType<PnPProjectFile>())
                    {
                        if (DoesMatch(text, Path.GetFileNameWithoutExtension(file.Name ?? string.Empty)))
                            PopulateTreeNodeForFile(file);
                    }
                }
            }
            finally
            {
                m_treeView.EndUpdate();
            }
            m_treeView.Invalidate();
        }

        #endregion

        #region Drawing the nodes (projects not kept on a server)

        /// <summary>The image of a node: its own image key, else the drawing/folder image by its kind.</summary>
        private Image GetNodeIcon(DrawTreeNodeEventArgs e)
        {
            ImageList images = m_treeView.ImageList;
            if (images == null)
                return null;
            string key = e.Node.ImageKey;
            if (string.IsNullOrEmpty(key))
                key = string.CompareOrdinal(GetTypeFromNode(e.Node), "$$Folder") == 0 ? (e.Node.IsExpanded ? "folder_opened_node" : "folder_closed_node") : "acaddwg";
            return images.Images.ContainsKey(key) ? images.Images[key] : null;
        }

        /// <summary>Draws the image left of the node's text (at indent when known, else beside the node's bounds).</summary>
        private static void DrawIcon(DrawTreeNodeEventArgs e, Image icon, int indent)
        {
            if (icon == null)
                return;
            int x = indent >= 0 ? indent : e.Node.Bounds.X - icon.Width - 2;
            e.Graphics.DrawImage(icon, x, e.Bounds.Y + (e.Bounds.Height - icon.Height) / 2, icon.Width, icon.Height);
        }

        /// <summary>Draws the node's image and, for files of a server project, its state image before it; the x the text starts at.</summary>
        private static int DrawNodeIcons(TreeView treeView, DrawTreeNodeEventArgs e)
        {
            int x = e.Node.Level * treeView.Indent + treeView.Indent;
            string state = GetTreeNodeExtendedProperty(e.Node, VaultFileStatusProperty);
            Bitmap stateImage;
            if (!string.IsNullOrEmpty(state) && m_stateImages.TryGetValue(state, out stateImage) && stateImage != null)
            {
                e.Graphics.DrawImage(stateImage, x, e.Bounds.Y + (e.Bounds.Height - stateImage.Height) / 2);
                x += stateImage.Width;
            }
            ImageList images = treeView.ImageList;
            string key = e.Node.ImageKey;
            if (images != null && !string.IsNullOrEmpty(key) && images.Images.ContainsKey(key))
            {
                Image icon = images.Images[key];
                e.Graphics.DrawImage(icon, x, e.Bounds.Y + (e.Bounds.Height - icon.Height) / 2, icon.Width, icon.Height);
                x += icon.Width;
            }
            return x + 2;
        }

        /// <summary>Draws the node's text from x, highlighted when the node is selected.</summary>
        private static void DrawNodeText(TreeView treeView, DrawTreeNodeEventArgs e, int x)
        {
            Font font = GetNodeFont(e) ?? treeView.Font;
            bool bSelected = (e.State & TreeNodeStates.Selected) != 0
                || (treeView is MultiSelectTreeView.MultiSelectTreeview && ((MultiSelectTreeView.MultiSelectTreeview)treeView).SelectedNodes.Contains(e.Node));
            Size size = TextRenderer.MeasureText(e.Node.Text, font);
            Rectangle bounds = new Rectangle(x, e.Bounds.Y, size.Width, e.Bounds.Height);
            Color fore = bSelected ? SystemColors.HighlightText : treeView.ForeColor;
            if (bSelected)
            {
                using (Brush brush = new SolidBrush(SystemColors.Highlight))
                    e.Graphics.FillRectangle(brush, bounds);
            }
            TextRenderer.DrawText(e.Graphics, e.Node.Text, font, bounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }

        /// <summary>The dotted vertical line from the parent down past the node (to its next sibling).</summary>
        private static void DrawNodeLineVertical(TreeView treeView, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Parent == null)
                return;
            int x = e.Node.Level * treeView.Indent + treeView.Indent / 2 - treeView.Indent;
            int bottom = e.Node.NextNode != null ? e.Bounds.Bottom : e.Bounds.Y + e.Bounds.Height / 2;
            using (Pen pen = new Pen(SystemColors.GrayText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
            {
                e.Graphics.DrawLine(pen, x, e.Bounds.Y, x, bottom);
                // The lines of the node's ancestors that go on below it.
                TreeNode parent = e.Node.Parent;
                for (int level = e.Node.Level - 1; parent != null && level > 0; level--, parent = parent.Parent)
                {
                    if (parent.NextNode == null)
                        continue;
                    int px = level * treeView.Indent + treeView.Indent / 2 - treeView.Indent;
                    e.Graphics.DrawLine(pen, px, e.Bounds.Y, px, e.Bounds.Bottom);
                }
            }
        }

        /// <summary>The dotted horizontal line from the vertical line to the node.</summary>
        private static void DrawNodeLineHorizontal(TreeView treeView, DrawTreeNodeEventArgs e)
        {
            if (e.Node.Parent == null)
                return;
            int x = e.Node.Level * treeView.Indent + treeView.Indent / 2 - treeView.Indent;
            int y = e.Bounds.Y + e.Bounds.Height / 2;
            using (Pen pen = new Pen(SystemColors.GrayText) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot })
                e.Graphics.DrawLine(pen, x, y, x + treeView.Indent / 2, y);
        }

        #endregion
    }
}
