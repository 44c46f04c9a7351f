/*
 * Handlers for the Project Manager panel's context menus, tree events, toolbar, search box and
 * project list. Selection helpers turn the selected tree nodes into project files, either only the
 * file nodes or every file under folders, part roots and the project node. The file handlers add,
 * copy, open, rename and remove files through the owning project part and then update the matching
 * tree nodes in place. The collaboration handlers filter those files by their check-out state on
 * the document server before checking in, checking out, downloading or deleting local copies, and
 * then rebuild the tree. Several flags coordinate events: m_bSearching, m_bIsTextSearchHide,
 * m_bIsComboLoading, m_ComboPrevIndex and the tree's LabelEdit switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The handlers the Designer wires to the tree's context menus, the tree, the search box and the project list: each
    /// works on the selected nodes (files, folders, a part's root or the project node).
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        #region Selection

        /// <summary>The selected nodes (the multi-select tree's list, else the one selected node).</summary>
        private List<TreeNode> GetSelectedNodes()
        {
            // If the multi-select list is empty but SelectedNode is set, that one node is used.
            // The result is empty only when neither holds a node, so callers can simply loop over
            // it.
            List<TreeNode> nodes = m_treeView.SelectedNodes.Cast<TreeNode>().ToList();
            if (nodes.Count == 0 && m_treeView.SelectedNode != null)
                nodes.Add(m_treeView.SelectedNode);
            return nodes;
        }

        /// <summary>The project files of the selected file nodes.</summary>
        private List<PnPProjectFile> GetSelectedProjectFiles()
        {
            List<PnPProjectFile> files = new List<PnPProjectFile>();
            foreach (TreeNode node in GetSelectedNodes())
            {
                Project prj;
                PnPProjectFile file;
                // Nodes that do not resolve to a project file, such as folders or part roots, are
                // skipped. The Contains check stops two selected nodes that map to the same file
                // from adding it twice.
                if (TryGetProjectAndProjectFile(node, out prj, out file) && !files.Contains(file))
                    files.Add(file);
            }
            return files;
        }

        /// <summary>The files under the selected nodes: the files themselves, all files of folders, parts and the project node.</summary>
        private List<PnPProjectFile> GetFilesUnderSelectedNodes()
        {
            List<PnPProjectFile> files = new List<PnPProjectFile>();
            foreach (TreeNode node in GetSelectedNodes())
            {
                Project prj;
                PnPProjectFile file;
                // A file node adds just its own file. The project node adds the files of every
                // part that passes IsPartTypeFromTab. Any other node, such as a folder or part
                // root, is resolved through its part type and walked recursively.
                if (TryGetProjectAndProjectFile(node, out prj, out file))
                    files.Add(file);
                else if (IsProjectNode(node) && PlantApplication.CurrentProject != null)
                {
                    foreach (Project part in PlantApplication.CurrentProject.ProjectParts)
                        if (part != null && IsPartTypeFromTab(part.PartName))
                            files.AddRange(part.GetProjectItems().OfType<PnPProjectFile>());
                }
                else
                {
                    prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
                    if (prj != null)
                        CollectFiles(GetItemsForNode(prj, node), files);
                }
            }
            // Distinct matters when a folder and a file inside it are both selected. Without it,
            // the file would appear twice and be checked in or downloaded twice.
            return files.Distinct().ToList();
        }

        /// <summary>
        /// Walks depth-first: files are appended and folders are descended into through Children.
        /// Items of any other kind are ignored.
        /// </summary>
        private static void CollectFiles(List<PnPProjectItem> items, List<PnPProjectFile> files)
        {
            foreach (PnPProjectItem item in items)
            {
                if (item is PnPProjectFile)
                    files.Add((PnPProjectFile)item);
                else if (item is PnPProjectFolder)
                    CollectFiles(((PnPProjectFolder)item).Children, files);
            }
        }

        /// <summary>The selected folder node (or part root) that new files go in: the selected node, or a file's parent.</summary>
        private TreeNode GetTargetFolderNode()
        {
            // Reads only SelectedNode, not the multi-select list. A file node is replaced by its
            // parent, so "add" on a file targets the folder that holds it. Anything that is not a
            // folder or documents root, such as the project node, yields null, and the callers
            // then do nothing.
            TreeNode node = m_treeView.SelectedNode;
            if (node != null && string.CompareOrdinal(GetTypeFromNode(node), "$$File") == 0)
                node = node.Parent;
            return IsFolderOrDocumentsRoot(node) ? node : null;
        }

        /// <summary>Runs a command in the active drawing once the running one is cancelled.</summary>
        private static void RunCommand(string command)
        {
            // A null document means there is nothing to send the command to, so it is dropped. The
            // trailing newline submits the command line. The flags are activate, wrapUpInactiveDoc
            // and echoCommand.
            Document doc = StopCommandInProgress();
            if (doc != null)
                doc.SendStringToExecute(command + "\n", true, false, true);
        }

        #endregion

        #region Files and folders

        private void open_MenuItem_Click(object sender, EventArgs e)
        {
            OpenSelectedFiles(false);
        }

        private void openReadonly_MenuItem_Click(object sender, EventArgs e)
        {
            OpenSelectedFiles(true);
        }

        private void OpenSelectedFiles(bool bReadOnly)
        {
            foreach (TreeNode node in GetSelectedNodes())
            {
                // Only "$$File" nodes are opened; folders in a mixed selection are passed over.
                // The drawing is opened with the node's path, the read-only choice and the node's
                // id.
                if (string.CompareOrdinal(GetTypeFromNode(node), "$$File") == 0)
                    OpenDrawing(GetTreeNodeExtendedProperty(node, "fileName"), bReadOnly, false, GetTreeNodeExtendedProperty(node, "id"), node);
            }
        }

        /// <summary>A related file opens in the program its kind is registered with.</summary>
        private void openMiscFile_MenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in GetSelectedNodes())
            {
                string path = GetTreeNodeExtendedProperty(node, "fileName");
                // A missing path gets a message naming it, and the loop goes on with the remaining
                // selected nodes.
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    MessageBox.Show(this, LocalResources.IDS_ERR_PATH_DOESNOT_EXIST + "\n" + path, LocalResources.IDS_ERR_DIALOG_TITLE);
                    continue;
                }
                // Starting a process on a document path opens it with the program registered for
                // its extension.
                System.Diagnostics.Process.Start(path);
            }
        }

        /// <summary>New drawing in the selected folder, from the folder's template (the new-drawing dialog makes and saves it).</summary>
        private void newDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            TreeNode folderNode = GetTargetFolderNode();
            if (folderNode == null)
                return;
            string partType = GetProjectPartTypeFromNode(folderNode);
            Project prj = PlantApplication.ProjectPart(partType);
            if (prj == null)
                return;
            // The folder node's own template wins; the part's DwtTemplateFile is only the fallback
            // when the node has none.
            string template = GetTreeNodeExtendedProperty(folderNode, "template");
            if (string.IsNullOrEmpty(template))
                template = prj.DwtTemplateFile;
            string folder = GetTreeNodeExtendedProperty(folderNode, "folder");
            // The documents root always uses the part's drawing directory, even when it carries a
            // folder property.
            if (string.IsNullOrEmpty(folder) || IsDocumentsRoot(folderNode))
                folder = prj.ProjectDwgDirectory;
            using (frmNewDWG_Revised dlg = new frmNewDWG_Revised(template, folder, partType))
            {
                if (AcadApp.ShowModalDialog(this, dlg) != DialogResult.OK)
                    return;
                // The drawing is created only after OK. AddFileToProject then checks that the file
                // exists, so a drawing that was never written is not added.
                dlg.CreateAndSaveNewDrawing();
                AddFileToProject(prj, folderNode, dlg.FileName);
            }
        }

        private void linkDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            // The four pick handlers differ only in the dialog filter and in whether the picked
            // file is copied into the project or linked where it lies.
            AddPickedFiles("Drawing (*.dwg)|*.dwg", false);
        }

        private void copyDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            AddPickedFiles("Drawing (*.dwg)|*.dwg", true);
        }

        private void linkToFile_MenuItem_Click(object sender, EventArgs e)
        {
            AddPickedFiles("*.*|*.*", false);
        }

        private void copyFileToProject_MenuItem_Click(object sender, EventArgs e)
        {
            AddPickedFiles("*.*|*.*", true);
        }

        /// <summary>Adds the files the user picks to the selected folder (with bCopy a copy in the folder, else the file where it is).</summary>
        private void AddPickedFiles(string filter, bool bCopy)
        {
            TreeNode folderNode = GetTargetFolderNode();
            if (folderNode == null)
                return;
            Project prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(folderNode));
            if (prj == null)
                return;
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = filter, Multiselect = true })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                string folder = GetTreeNodeExtendedProperty(folderNode, "folder");
                if (string.IsNullOrEmpty(folder) || IsDocumentsRoot(folderNode))
                    folder = prj.ProjectDwgDirectory ?? prj.ProjectDirectory;
                foreach (string picked in dlg.FileNames)
                {
                    string path = picked;
                    if (bCopy)
                    {
                        // In copy mode the target keeps the picked name in the folder, for example
                        // C:\a\Pump.dwg with folder D:\Prj\Dwg gives D:\Prj\Dwg\Pump.dwg. An
                        // existing target is reported and skipped, never overwritten.
                        path = Path.Combine(folder, Path.GetFileName(picked));
                        if (File.Exists(path))
                        {
                            MessageBox.Show(this, LocalResources.IDS_ERR_DWG_ALREADY_EXISTS + "\n" + path, LocalResources.IDS_ERR_DWG_ALREADY_EXISTS_DIALOG_TITLE);
                            continue;
                        }
                        File.Copy(picked, path);
                    }
                    // In link mode the picked path is added as it is, without copying.
                    AddFileToProject(prj, folderNode, path);
                }
            }
        }

        private void AddFileToProject(Project prj, TreeNode folderNode, string path)
        {
            // A missing path returns silently, which covers a cancelled or failed creation
            // upstream.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            try
            {
                bool bIsExisting, bIsDrawing;
                // The file is registered under the folder node's id, with its name without
                // extension as the display name. The two out flags are not used afterwards.
                prj.AddPnPDrawingFile(path, GetTreeNodeExtendedProperty(folderNode, "id"), Path.GetFileNameWithoutExtension(path), out bIsExisting, out bIsDrawing);
                // The new record is looked up again by its absolute path so its Guid can be used
                // to select the new node in the tree.
                PnPProjectFile file = FindDrawingByAbsolutePath(prj, path);
                if (file != null)
                    SelectSingleProjectItem(prj, file.Guid, folderNode);
            }
            catch (Exception ex)
            {
                // Failures are reported and swallowed, so a loop over several picked files carries
                // on with the next one.
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        private void removeDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            // Drawings, related files and specs all share the same removal path.
            RemoveSelectedFiles();
        }

        private void removeMiscFile_MenuItem_Click(object sender, EventArgs e)
        {
            RemoveSelectedFiles();
        }

        private void removeSpec_MenuItem_Click(object sender, EventArgs e)
        {
            RemoveSelectedFiles();
        }

        /// <summary>Takes the selected files out of the project (their files go to the recycle bin) once the user agrees.</summary>
        private void RemoveSelectedFiles()
        {
            // Only selected file nodes count; if none resolve, no dialog is shown.
            List<PnPProjectFile> files = GetSelectedProjectFiles();
            if (files.Count == 0)
                return;
            // The confirmation lists at most MAX_DISPLAYED_FILES names, so a large selection does
            // not produce an oversized message box.
            string names = string.Join(Environment.NewLine, files.Take(MAX_DISPLAYED_FILES).Select(f => f.Name));
            if (MessageBox.Show(this, names, LocalResources.IDS_ERR_REMOVE_DWG_FROM_PROJECT, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            // The files are removed first. Then the file nodes are taken out of the tree directly,
            // without reloading it, and the selection is cleared so it cannot point at removed
            // nodes.
            RemoveFileToRecycleBin(files);
            foreach (TreeNode node in GetSelectedNodes().Where(n => string.CompareOrdinal(GetTypeFromNode(n), "$$File") == 0))
                node.Remove();
            m_treeView.ClearSelectedNodes();
            UpdateBottomPanel(m_iActivePanelIndex);
        }

        private void renameDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            BeginRenameSelectedFile();
        }

        private void renameMiscFile_MenuItem_Click(object sender, EventArgs e)
        {
            BeginRenameSelectedFile();
        }

        private void renameSpec_MenuItem_Click(object sender, EventArgs e)
        {
            BeginRenameSelectedFile();
        }

        /// <summary>Starts editing the selected file node's label (treeView_AfterLabelEdit renames the file).</summary>
        private void BeginRenameSelectedFile()
        {
            TreeNode node = m_treeView.SelectedNode;
            if (node == null || string.CompareOrdinal(GetTypeFromNode(node), "$$File") != 0)
                return;
            // Label editing is switched on only for this one edit. treeView_AfterLabelEdit
            // switches it off again as its first step.
            m_treeView.LabelEdit = true;
            node.BeginEdit();
        }

        /// <summary>Renames the file of an edited file node (same folder and extension), or a folder through RenameFolder.</summary>
        private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            m_treeView.LabelEdit = false;
            // Label is null when the edit is cancelled. A blank or unchanged name also cancels,
            // which leaves the node text as it was.
            string name = e.Label == null ? null : e.Label.Trim();
            if (string.IsNullOrEmpty(name) || name == e.Node.Text)
            {
                e.CancelEdit = true;
                return;
            }
            Project prj;
            PnPProjectFile file;
            // Any node that does not resolve to a project file cancels the edit here, so its label
            // reverts.
            if (!TryGetProjectAndProjectFile(e.Node, out prj, out file))
            {
                e.CancelEdit = true;
                return;
            }
            string oldPath = prj.GetLocalResolvedFilePath(file);
            // The directory and extension of the old path are kept. For example,
            // D:\Prj\Dwg\P-101.dwg renamed to "P-102" becomes D:\Prj\Dwg\P-102.dwg.
            string newPath = Path.Combine(Path.GetDirectoryName(oldPath), name + Path.GetExtension(oldPath));
            // Both an existing target and a source that is open in AutoCAD stop the rename with
            // the same message. Moving a drawing that is open in the editor is never attempted.
            if (File.Exists(newPath) || IsFileOpen(oldPath))
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_RENAME_FILENAME_ALREADY_EXIST + "\n" + newPath, LocalResources.IDS_ERR_DIALOG_TITLE);
                e.CancelEdit = true;
                return;
            }
            // The file on disk is moved before the project record is changed. The record then gets
            // the new name and a relative name that keeps its old directory.
            File.Move(oldPath, newPath);
            file.Name = Path.GetFileName(newPath);
            // For example, "Dwg\P-101.dwg" becomes "Dwg\P-102.dwg". A null relative name leaves
            // just the file name.
            file.RelativeFileName = Path.Combine(Path.GetDirectoryName(file.RelativeFileName ?? string.Empty), file.Name);
            prj.UpdateProjectItem(file, true);
            // The node's stored path and its Name key are updated so later lookups by path find
            // it.
            SetTreeNodeExtendedProperty(e.Node, "fileName", newPath);
            e.Node.Name = newPath.ToLower();
        }

        private static bool IsFileOpen(string path)
        {
            foreach (Document doc in AcadApp.DocumentManager)
            {
                // Document names are compared case-insensitively with the full path. A drawing
                // opened under a differently cased path still counts as open.
                if (string.Compare(doc.Name, path, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>Opens the folder that holds the selected file.</summary>
        private void locateDrawing_MenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = m_treeView.SelectedNode;
            string path = node == null ? null : GetTreeNodeExtendedProperty(node, "fileName");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + path + "\"");
        }

        private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only left double clicks on file nodes act; folder double clicks keep the default
            // expand and collapse.
            if (e.Button != MouseButtons.Left || e.Node == null || string.CompareOrdinal(GetTypeFromNode(e.Node), "$$File") != 0)
                return;
            // Files in the related-files subtree are opened through the shell handler, which works
            // on the current selection. Other files are opened as drawings from the clicked node.
            if (isUnderMiscFiles(e.Node))
                openMiscFile_MenuItem_Click(sender, e);
            else
                OpenDrawing(GetTreeNodeExtendedProperty(e.Node, "fileName"), false, false, GetTreeNodeExtendedProperty(e.Node, "id"), e.Node);
        }

        /// <summary>A right click selects the node under the mouse (unless it is among the selected ones already).</summary>
        private void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode node = m_treeView.GetNodeAt(e.X, e.Y);
            // A right click on a node that is already selected keeps the whole multi-selection, so
            // the context menu applies to all of it.
            if (e.Button != MouseButtons.Right || node == null || m_treeView.SelectedNodes.Contains(node))
                return;
            m_treeView.ClearSelectedNodes();
            m_treeView.SelectNode(node, false);
            // The vault-related menu entries are set up for the newly selected node.
            SetVaultContextMenuItem(node);
        }

        /// <summary>A folder's nodes are made when it first opens (its placeholder is replaced).</summary>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // While a search is shown, the tree holds search results, so nodes are not loaded on
            // expand.
            if (m_bSearching)
                return;
            LoadChildNodes(e.Node);
            // For vault-based projects, the freshly created file nodes get their check-out status
            // icons right away.
            if (IsProjectVaultBased())
            {
                foreach (TreeNode child in e.Node.Nodes)
                {
                    if (string.CompareOrdinal(GetTypeFromNode(child), "$$File") == 0)
                        UpdateFileIconInTreeView(GetTreeNodeExtendedProperty(child, "fileName"), child, false);
                }
            }
        }

        private void treeView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Opening a folder shows the open-folder icon. The documents root keeps its own icon;
            // the collapse handler below mirrors this.
            if (string.CompareOrdinal(GetTypeFromNode(e.Node), "$$Folder") == 0 && !IsDocumentsRoot(e.Node))
                e.Node.ImageKey = e.Node.SelectedImageKey = "folder_opened_node";
        }

        private void treeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (string.CompareOrdinal(GetTypeFromNode(e.Node), "$$Folder") == 0 && !IsDocumentsRoot(e.Node))
                e.Node.ImageKey = e.Node.SelectedImageKey = "folder_closed_node";
        }

        #endregion

        #region Properties, history, xrefs

        /// <summary>The project's settings: the project setup command.</summary>
        private void projectProperties_MenuItem_Click(object sender, EventArgs e)
        {
            // RunCommand cancels any running command before sending the project setup command.
            RunCommand("_.PROJECTSETUP");
        }

        private void drawingProperties_MenuItem_Click(object sender, EventArgs e)
        {
            // Drawing properties and generated-drawing properties both go to the shared properties
            // handler.
            properties_MenuItem_Click(sender, e);
        }

        private void DrawingAutogenProperties_MenuItem_Click(object sender, EventArgs e)
        {
            properties_MenuItem_Click(sender, e);
        }

        /// <summary>The selected file's or folder's properties, shown in the panel below the tree.</summary>
        private void properties_MenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = m_treeView.SelectedNode;
            if (node == null)
                return;
            // The title falls back to the node text. The detail line is the file path, else the
            // folder path, else empty.
            ShowToolTip(node, GetTreeNodeExtendedProperty(node, "Title") ?? node.Text,
                GetTreeNodeExtendedProperty(node, "fileName") ?? GetTreeNodeExtendedProperty(node, "folder") ?? string.Empty);
        }

        /// <summary>The work history panel opens for the selected drawing.</summary>
        private void addWorkHistory_MenuItem_Click(object sender, EventArgs e)
        {
            // The panel and its control are made visible before the grid is filled, with the true
            // flag.
            m_collapsiblePanelAdditionalInfo.Visible = true;
            m_AdditionalInfoUserCtrl.Visible = true;
            m_AdditionalInfoUserCtrl.PopulateWorkHistoryGrid(true);
        }

        private void RefreshXrefList_MenuItem_Click(object sender, EventArgs e)
        {
            // Refreshing and showing xrefs both rebuild the xref nodes.
            AddXrefNodes();
        }

        private void ShowXrefsInUse_MenuItem_Click(object sender, EventArgs e)
        {
            AddXrefNodes();
        }

        /// <summary>Attaches the selected drawings to the active drawing as external references.</summary>
        private void XrefToCurDWG_MenuItem_Click(object sender, EventArgs e)
        {
            foreach (TreeNode node in GetSelectedNodes())
            {
                string path = GetTreeNodeExtendedProperty(node, "fileName");
                if (!string.IsNullOrEmpty(path))
                    RunCommand("_.-XREF _A \"" + path + "\" 0,0,0 1 1 0");
            }
        }

        /// <summary>Copies the external reference file of the selected xref node into the part's drawing folder and adds it.</summary>
        private void CopyXrefFile_MenuItem_Click(object sender, EventArgs e)
        {
            TreeNode node = m_treeView.SelectedNode;
            Project prj = node == null ? null : PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
            string path = node == null ? null : GetTreeNodeExtendedProperty(node, "fileName");
            if (prj == null || string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            // The copy goes to the part's drawing directory, or the project directory when that is
            // null. An existing file there is not overwritten, and that file is the one added.
            string target = Path.Combine(prj.ProjectDwgDirectory ?? prj.ProjectDirectory, Path.GetFileName(path));
            if (!File.Exists(target))
                File.Copy(path, target);
            // The copied file is added under the part's documents root. If no root node is found,
            // the file stays on disk but is not added.
            TreeNode root = FindDocumentRootNode(m_treeView, prj);
            if (root != null)
                AddFileToProject(prj, root, target);
        }

        private void m_linkInfoIcon_Click(object sender, EventArgs e)
        {
            // The info icon opens the same work history view as the menu entry.
            addWorkHistory_MenuItem_Click(sender, e);
        }

        #endregion

        #region Specs

        private void newSpec_MenuItem_Click(object sender, EventArgs e)
        {
            // The "Piping" part is cast to PipingProject. If it is missing or of another type,
            // nothing is shown.
            Autodesk.ProcessPower.P3dProjectParts.PipingProject piping = PlantApplication.ProjectPart("Piping") as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (piping == null)
                return;
            NewSpecDialog dlg = new NewSpecDialog { DataContext = new NewSpecDialogVM(piping) };
            AcadApp.ShowModalWindow(dlg);
        }

        /// <summary>Copies spec files the user picks into the part's spec folder and adds them.</summary>
        private void copySpecs_MenuItem_Click(object sender, EventArgs e)
        {
            // Uses the same pick-and-copy flow as other files, so the destination comes from the
            // target folder node as in AddPickedFiles.
            AddPickedFiles("Spec (*.pspx)|*.pspx", true);
        }

        private void editSpec_MenuItem_Click(object sender, EventArgs e)
        {
            foreach (PnPProjectFile file in GetSelectedProjectFiles())
                System.Diagnostics.Process.Start(file.OwnerProject.GetLocalResolvedFilePath(file));
        }

        private void showInSpecViewer_MenuItem_Click(object sender, EventArgs e)
        {
            // The spec viewer entry uses the same shell open as editing.
            editSpec_MenuItem_Click(sender, e);
        }

        /// <summary>The selected spec becomes the piping part's current spec (the SPEC system variable).</summary>
        private void setAsCurrentSpec_MenuItem_Click(object sender, EventArgs e)
        {
            // Only the first selected file is checked. With no file selected, the command is not
            // sent.
            PnPProjectFile file = GetSelectedProjectFiles().FirstOrDefault();
            if (file != null)
                RunCommand("_.PLANTSPECNOTIFY");
        }

        private void checkForSpeccUpdates_MenuItem_Click(object sender, EventArgs e)
        {
            RunCommand("_.PLANTSPECNOTIFY");
        }

        private void specUpdateSettings_MenuItem_Click(object sender, EventArgs e)
        {
            RunCommand("_.PLANTSPECNOTIFYTIME");
        }

        #endregion

        #region Collaboration (vault / cloud)

        private void enableVaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Enabling collaboration shares the project to the server.
            ShareProjectToP360();
        }

        private void disableVaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null || !IsProjectVaultBased())
                return;
            // The project is worked on locally from here (its server stays as it is).
            project.DocumentService = null;
            // The tree is rebuilt so nodes lose their server status icons.
            RefreshTreeView(true);
        }

        /// <summary>The collaboration options: the cloud service's options window, else the vault's.</summary>
        private void CollaborationOptionsMenuItem_Click(object sender, EventArgs e)
        {
            DocumentServer ds;
            // The server comes back through the out parameter, and a cloud service is recognised
            // by its name. Any other case, including a project with no server, gets the vault
            // options dialog.
            if (IsProjectVaultBased(out ds) && Commands.IsCloudService(ds.Name))
            {
                AcadApp.ShowModalWindow(new P360OptionsDialog());
                return;
            }
            using (frmVaultOptions dlg = new frmVaultOptions())
                AcadApp.ShowModalDialog(this, dlg);
        }

        private void checkOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Files are checked out one by one, and the icons are refreshed once at the end.
            foreach (PnPProjectFile file in GetSelectedProjectFiles())
                checkOutFile(file);
            RefreshSelectedFileIcons();
        }

        private void getCheckOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag is set only around the shared check-out path. The finally block resets it
            // even when check-out throws, so later plain check-outs are unaffected.
            m_bGetCheckOutDialog = true;
            try
            {
                checkOutToolStripMenuItem_Click(sender, e);
            }
            finally
            {
                m_bGetCheckOutDialog = false;
            }
        }

        private void CheckInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (PnPProjectFile file in GetSelectedProjectFiles())
                checkInFile(file);
            RefreshSelectedFileIcons();
        }

        private void checkOutUndotoolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (PnPProjectFile file in GetSelectedProjectFiles())
                checkOutUndo(file, false, true, true, true);
            RefreshSelectedFileIcons();
        }

        /// <summary>Undoes another user's check-out of the selected files (an administrator's act; asked first).</summary>
        private void forceUndoCheckOutMenuItem_Click(object sender, EventArgs e)
        {
            List<PnPProjectFile> files = GetSelectedProjectFiles();
            // An empty selection returns without a dialog. Otherwise the warning lists up to
            // MAX_DISPLAYED_FILES names, and anything but OK cancels.
            if (files.Count == 0 || MessageBox.Show(this, string.Join(Environment.NewLine, files.Take(MAX_DISPLAYED_FILES).Select(f => f.Name)),
                    LocalResources.IDS_UNDO_CHECKOUT_TITLE, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;
            foreach (PnPProjectFile file in files)
                checkOutUndo(file, true, true, false, true);
            RefreshSelectedFileIcons();
        }

        /// <summary>Checks out every file under the selected folders/parts that is not checked out by the user yet.</summary>
        private void getCheckOutFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DocumentServer ds;
            // Every bulk server action first requires a vault-based project and a successful
            // LogInRequired check. Otherwise it returns silently.
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return;
            // Files not yet under document control, and files already checked out by this user,
            // are left out.
            foreach (PnPProjectFile file in GetFilesUnderSelectedNodes().Where(f => ds.IsUnderDocumentControl(f) && !ds.CheckedOutByMe(f)))
                checkOutFile(file, false);
            // A full rebuild is used because files far beyond the selected nodes may have changed
            // state.
            RefreshTreeView(true);
        }

        /// <summary>Undoes the user's check-out of every file under the selected folders/parts.</summary>
        private void getUndoCheckOutProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return;
            // Only this user's own check-outs are undone.
            foreach (PnPProjectFile file in GetFilesUnderSelectedNodes().Where(f => ds.CheckedOutByMe(f)))
                checkOutUndo(file, false, false, false, false);
            RefreshTreeView(true);
        }

        /// <summary>Checks in every file under the selected nodes that the user has checked out or that is new.</summary>
        private void submitToVaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return;
            // New files not yet under document control are included, so submitting also adds them
            // to the server.
            List<PnPProjectFile> files = GetFilesUnderSelectedNodes().Where(f => ds.CheckedOutByMe(f) || !ds.IsUnderDocumentControl(f)).ToList();
            if (files.Count == 0)
            {
                MessageBox.Show(this, LocalResources.IDS_VAULT_CHECKIN_NOFILE_SELECTED, LocalResources.IDS_VAULT_CHECKIN_TITLE);
                return;
            }
            List<Document> openDocs = new List<Document>();
            // Open drawings among the files are gathered first. A false result aborts the whole
            // submit before any file is checked in.
            if (!CollectOpenedDocsToBeSubmitted(files, true, openDocs))
                return;
            foreach (PnPProjectFile file in files)
                checkInP360ProjectFile(file, true, false);
            RefreshTreeView(true);
        }

        /// <summary>Gets the server's latest version of the selected files.</summary>
        private void refreshFromVaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DownloadLatest(GetSelectedProjectFiles());
        }

        /// <summary>Gets the server's latest version of every file under the selected folders/parts.</summary>
        private void refreshAllFromVaultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DownloadLatest(GetFilesUnderSelectedNodes());
        }

        private void DownloadLatest(List<PnPProjectFile> files)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds) || !DocumentServerUtils.LogInRequired(ds))
                return;
            // Files checked out by this user are skipped so local edits are not replaced. The rest
            // are grouped by owning part because the download call takes one part: three piping
            // files and two P&ID files make two calls.
            foreach (IGrouping<Project, PnPProjectFile> part in files.Where(f => !ds.CheckedOutByMe(f)).GroupBy(f => f.OwnerProject))
            {
                StringCollection guids = new StringCollection();
                guids.AddRange(part.Select(f => f.Guid).ToArray());
                PnPSyncConflicts conflicts;
                // The conflicts reported by the download are not used here.
                DocumentServerUtils.DownloadHeadRevisionWithCIP(ds, part.Key, guids, true, CheckOutFileHandler, out conflicts);
            }
            RefreshTreeView(true);
        }

        /// <summary>Removes the local copies of the selected files that are not checked out (the server keeps them).</summary>
        private void removeFromWorkspaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveFromWorkspace(GetSelectedProjectFiles());
        }

        /// <summary>Removes the local copies of every file under the selected nodes that is checked in.</summary>
        private void removeAllFromWorkspaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveFromWorkspace(GetFilesUnderSelectedNodes());
        }

        private void RemoveFromWorkspace(List<PnPProjectFile> files)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds))
                return;
            // Only checked-in files that are not open in AutoCAD lose their local copies.
            // Checked-out, new or open files stay on disk.
            List<PnPProjectFile> checkedIn = files.Where(f => ds.IsUnderDocumentControl(f) && !ds.CheckedOutByMe(f)
                && !IsFileOpen(ds.LocalResolvedFilePath(f))).ToList();
            DeleteWorkingCopies(checkedIn, ds);
            RefreshTreeView(true);
        }

        private void checkInSettings_Click(object sender, EventArgs e)
        {
            // Checking in and submitting settings both send them up; checking them out takes them
            // down.
            ProjectSettingsToServer(true);
        }

        private void toolStripSubmitSettings_Click(object sender, EventArgs e)
        {
            ProjectSettingsToServer(true);
        }

        private void checkOutSettings_Click(object sender, EventArgs e)
        {
            ProjectSettingsToServer(false);
        }

        private void toolStripDownloadSettings_Click(object sender, EventArgs e)
        {
            // Downloading settings syncs the current project directly and then rebuilds the tree.
            SyncProjectSettings(PlantApplication.CurrentProject);
            RefreshTreeView(true);
        }

        /// <summary>Sends the project's settings to the server (SyncUp), or takes them from it (SyncDown).</summary>
        private void ProjectSettingsToServer(bool bUp)
        {
            if (bUp)
            {
                // The tree is rebuilt only when SyncUp reports success.
                if (SyncUp())
                    RefreshTreeView(true);
            }
            else
                SyncDown(false, true);
        }

        private void RefreshSelectedFileIcons()
        {
            foreach (TreeNode node in GetSelectedNodes())
            {
                if (string.CompareOrdinal(GetTypeFromNode(node), "$$File") == 0)
                    UpdateFileIconInTreeView(GetTreeNodeExtendedProperty(node, "fileName"), node, true);
            }
            // Invalidate repaints the tree so the changed icons show at once.
            m_treeView.Invalidate();
        }

        #endregion

        #region Project node, toolbar, search box, project list

        private void ProjectNodeCompareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The comparison runs as a command in the active drawing.
            RunCommand("_.PlantProjectCompare");
        }

        /// <summary>The project backup window (the administrator's copy of the whole project).</summary>
        private void ProjectCreateBackupMenuItem_Click(object sender, EventArgs e)
        {
            if (PlantApplication.CurrentProject == null)
                return;
            // The backup control is hosted in a WPF window sized to its content and titled with
            // the project name.
            System.Windows.Window wnd = new System.Windows.Window
            {
                Content = new AdminPrjBackup_Create(),
                SizeToContent = System.Windows.SizeToContent.WidthAndHeight,
                Title = ProjectName
            };
            AcadApp.ShowModalWindow(wnd);
        }

        /// <summary>The publish box is shown when the timer set by the publish menu fires (once the menu has closed).</summary>
        private void timerPublish_Tick(object sender, EventArgs e)
        {
            // The timer is disabled first so the publish command is sent only once per arming.
            timerPublish.Enabled = false;
            RunCommand("_.PUBLISH");
        }

        private void ReportDropDownBtn_DropDownOpening(object sender, EventArgs e)
        {
            // Report entries are enabled only while a project is loaded, checked again each time
            // the drop-down opens.
            bool bLoaded = ProjectLoaded;
            foreach (ToolStripItem item in m_DropDownBtn_Report.DropDownItems)
                item.Enabled = bLoaded;
        }

        private void ReportDropDownBtn_DropDownClosed(object sender, EventArgs e)
        {
            UpdateBottomPanel(m_iActivePanelIndex);
        }

        private void collapsiblePanelTreeView_Collapsed(object sender, EventArgs e)
        {
            m_treeView.Visible = false;
        }

        private void collapsiblePanelTreeView_HdBtnClicked(object sender, FireEventArgs e)
        {
            m_treeView.Visible = true;
            AdjustTextBoxSearchSize();
        }

        private void m_TextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            // The flag marks text changes made by the code, such as clearing the hint, so they are
            // not taken as a search.
            if (m_bIsTextSearchHide)
                return;
            // Blank text ends an active search, and the tree state is reloaded. Blank text with no
            // search does nothing.
            if (string.IsNullOrEmpty(m_TextBoxSearch.Text.Trim()))
            {
                if (m_bSearching)
                {
                    ClearSearch();
                    LoadTreeviewState();
                }
                return;
            }
            AddSearchHistory();
        }

        /// <summary>Entering the box takes the hint text away (the box is empty for typing).</summary>
        private void m_TextBoxSearch_Enter(object sender, EventArgs e)
        {
            // The hint is recognised by its GrayText colour, so typed text is never cleared on
            // entering.
            if (m_TextBoxSearch.ForeColor == System.Drawing.SystemColors.GrayText)
            {
                // The flag is held during the programmatic clear so TextChanged ignores it.
                m_bIsTextSearchHide = true;
                m_TextBoxSearch.Text = string.Empty;
                m_TextBoxSearch.ForeColor = m_treeView.ForeColor;
                m_bIsTextSearchHide = false;
            }
        }

        private void m_TextBoxSearch_Leave(object sender, EventArgs e)
        {
            // Leaving the box hides the result list, and the hint returns when the box is blank.
            m_listBoxSearchResults.Visible = false;
            if (string.IsNullOrEmpty(m_TextBoxSearch.Text.Trim()))
                SetHintText();
        }

        private void comboBoxPrjFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            m_comboPrjFiles_DrawItem(sender, e);
        }

        private void comboBoxPrjFiles_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt on every opening, and the current index is remembered so a
            // cancelled pick can be reverted.
            PopulateComboBox();
            m_ComboPrevIndex = m_comboPrjFiles.SelectedIndex;
        }

        private void comboBoxPrjFiles_DropDownClosed(object sender, EventArgs e)
        {
            // Focus goes back to the tree once the list closes.
            m_treeView.Focus();
        }

        /// <summary>
        /// A pick in the project list: a recent project, or one of the four rows above them (open a project file, open
        /// one from the cloud or a vault, make a new one). The project found becomes the current project; when nothing
        /// is opened the earlier pick stays.
        /// </summary>
        private void comboBoxPrjFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Data.DataRowView row = m_comboPrjFiles.SelectedItem as System.Data.DataRowView;
            // Selection changes made while the list is being populated are ignored, as are rows
            // that are not DataRowView.
            if (m_bIsComboLoading || row == null)
                return;
            // The four action rows are told apart from recent projects by comparing the Path
            // column with the localized row texts.
            string path = row["Path"] as string;
            bool bServerSide;
            DocumentServer newProjectServer = null;
            if (path == LocalResources.IDS_OpenProject)
            {
                using (OpenFileDialog dlg = new OpenFileDialog { Filter = "Project.xml|Project.xml" })
                    path = dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : null;
            }
            else if (path == LocalResources.IDS_OPEN_FROM_A360)
                path = PrjMgrMainTab.SelectProjectFromCloud(out bServerSide);
            else if (path == LocalResources.IDS_OpenFromVault)
                path = PrjMgrMainTab.SelectProjectFromVault(this, out bServerSide);
            else if (path == LocalResources.IDS_NewProject)
            {
                using (Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard wizard = new Autodesk.ProcessPower.PnPProjectSetup.CreateProjectWizard())
                {
                    // The wizard's server is kept only when a project path came back, so
                    // cancelling leaves no server to assign.
                    path = AcadApp.ShowModalDialog(this, wizard) == DialogResult.OK ? CreateProjectFromWizard(wizard) : null;
                    newProjectServer = path == null ? null : wizard.DocumentServer;
                }
            }

            // A cancelled dialog or a path that does not exist restores the previous selection.
            // The open project stays as it was.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                m_comboPrjFiles.SelectedIndex = m_ComboPrevIndex;
                return;
            }
            // The current project is notified and closed before the new one opens.
            if (PlantApplication.CurrentProject != null)
            {
                OnCloseProject();
                PlantApplication.CloseCurrentProject();
            }
            PlantApplication.OpenProject(path);
            // A project made by the wizard gets its server attached after opening.
            if (newProjectServer != null && PlantApplication.CurrentProject != null)
                PlantApplication.CurrentProject.DocumentService = newProjectServer;
            m_sPlantPrjXmlFileName = path;
            // The path is added to the recent list and the list is rebuilt so the new entry shows.
            // The index is then stored before the panel is refreshed.
            AddToMRU(path, PlantApplication.CurrentProject);
            PopulateComboBox();
            m_ComboPrevIndex = m_comboPrjFiles.SelectedIndex;
            RefreshProjectManager(true);
        }

        #endregion
    }
}
