using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project tree's own helpers: finding a node's project item, loading a folder's nodes, showing a file found by
    /// the search, and the questions the menus ask of the selected nodes.
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl
    {
        // Marks the file nodes the search found (property and value); DrawSearchResultNode highlights them.
        internal const string DwgForSearch = "DwgForSearch";

        // The folder under the project folder that removed files go to (GetLocalRecycleBin).
        internal const string ProjectRecycleBin = "RecycleBin";

        // While false the document event handlers let the event pass (the project manager itself is opening,
        // saving or closing drawings and does its own check-in); PrjMgrMiscClasses and ProjectEventHandlers switch them.
        internal static bool m_DocDestroyedCheckinEnabled = true;
        internal static bool m_DocCreatedHandlerEnabled = true;
        internal static bool m_DocSaveCheckinEnabled = true;
        internal static bool m_DocBecameCurrentHandlerEnabled = true;

        // Set while the get-and-check-out dialog is up (.9 keeps its own colours then).
        internal static bool m_bGetCheckOutDialog;

        /// <summary>
        /// The project part and file of a file node (its "projectPartType" and "id", else its "rid"). False when the node
        /// is no file node of a loaded part.
        /// </summary>
        internal static bool TryGetProjectAndProjectFile(TreeNode node, out Project project, out PnPProjectFile file)
        {
            project = null;
            file = null;
            if (node == null || PlantApplication.CurrentProject == null)
                return false;
            project = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
            if (project == null)
                return false;
            string guid = GetTreeNodeExtendedProperty(node, "id");
            if (!string.IsNullOrEmpty(guid))
                file = project.GetProjectItem(guid) as PnPProjectFile;
            if (file == null)
            {
                int rid = GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1);
                if (rid > 0)
                    file = project.FindProjectItem(rid) as PnPProjectFile;
            }
            return file != null;
        }

        /// <summary>The root node of a project part in the tree (searched in the top two levels).</summary>
        internal static TreeNode FindDocumentRootNode(TreeView treeView, Project projectPart)
        {
            if (treeView == null || projectPart == null)
                return null;
            foreach (TreeNode top in treeView.Nodes)
            {
                foreach (TreeNode node in new[] { top }.Concat(top.Nodes.Cast<TreeNode>()))
                {
                    if (IsDocumentsRoot(node) &&
                        string.Compare(GetTreeNodeExtendedProperty(node, "projectPartType"), projectPart.PartName, StringComparison.OrdinalIgnoreCase) == 0)
                        return node;
                }
            }
            return null;
        }

        // The node types of the parts' root nodes, by part name.
        private static readonly Dictionary<string, string> s_documentsRootTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "PnId", "$$PnID_Drawings" },
            { "Piping", "$$Piping_Drawings" },
            { "Misc", "$$Misc_Files" },
            { "Ortho", "$$Ortho_Drawings" },
            { "Iso", "$$ISO_Drawings" }
        };

        /// <summary>The node type of a part's root node.</summary>
        internal static string GetDocumentsRootType(string partName)
        {
            string type;
            return s_documentsRootTypes.TryGetValue(partName ?? string.Empty, out type) ? type : "$$Folder";
        }

        /// <summary>True for a part's root node (the node of the part's drawings or related files).</summary>
        internal static bool IsDocumentsRoot(TreeNode node)
        {
            return node != null && s_documentsRootTypes.ContainsValue(GetTypeFromNode(node) ?? string.Empty);
        }

        /// <summary>True for a folder node or a part's root node (nodes that hold items).</summary>
        internal static bool IsFolderOrDocumentsRoot(TreeNode node)
        {
            return node != null && (string.CompareOrdinal(GetTypeFromNode(node), "$$Folder") == 0 || IsDocumentsRoot(node));
        }

        /// <summary>The items directly under a node: a folder's children, or the part's top items for its root node.</summary>
        internal static List<PnPProjectItem> GetItemsForNode(Project prj, TreeNode node)
        {
            if (prj == null)
                return new List<PnPProjectItem>();
            if (node == null || IsDocumentsRoot(node))
                return prj.GetProjectItems().Where(i => string.IsNullOrEmpty(i.Folder)).ToList();
            int rid = GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1);
            PnPProjectFolder folder = rid > 0 ? prj.GetFolder(rid) : prj.GetFolder(GetTreeNodeExtendedProperty(node, "id"));
            if (folder != null)
                return folder.Children;
            PnPProjectItem item = rid > 0 ? prj.FindProjectItem(rid) : null;
            return item == null ? new List<PnPProjectItem>() : new List<PnPProjectItem> { item };
        }

        /// <summary>Replaces a node's placeholder by the nodes of the items under it (once: later calls find no placeholder).</summary>
        internal static void LoadChildNodes(TreeNode node)
        {
            if (node == null || node.Nodes.Count != 1 || !IsPlaceholderNode(node.Nodes[0]))
                return;
            node.Nodes.Clear();
            Project prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
            foreach (PnPProjectItem item in GetItemsForNode(prj, node))
                AddProjectItemTreeNode(item, node, null);
        }

        /// <summary>
        /// Shows a file in the tree: loads the folder nodes on the way from its part's root to it, marks it as found
        /// by the search and makes it visible. Files of parts the tree doesn't show are left out.
        /// </summary>
        internal static void PopulateTreeNodeInternal(TreeView treeView, PnPProjectFile file)
        {
            if (treeView == null || file == null || file.OwnerProject == null)
                return;
            TreeNode node = FindDocumentRootNode(treeView, file.OwnerProject);
            if (node == null)
                return;

            // The folders from the part's top down to the file's own.
            List<PnPProjectFolder> folders = new List<PnPProjectFolder>();
            for (PnPProjectFolder folder = string.IsNullOrEmpty(file.Folder) ? null : file.OwnerProject.GetFolder(file.Folder);
                 folder != null;
                 folder = string.IsNullOrEmpty(folder.Folder) ? null : file.OwnerProject.GetFolder(folder.Folder))
                folders.Insert(0, folder);

            foreach (PnPProjectFolder folder in folders)
            {
                LoadChildNodes(node);
                TreeNode[] found = node.Nodes.Find(folder.Name.ToLower(), false);
                node = found.Length > 0 ? found[0] : AddProjectItemTreeNode(folder, node, null);
            }
            LoadChildNodes(node);
            TreeNode fileNode = FindProjectItemTreeNode(file, node) ?? AddProjectItemTreeNode(file, node, null);
            if (fileNode == null)
                return;
            SetTreeNodeExtendedProperty(fileNode, DwgForSearch, DwgForSearch);
            fileNode.EnsureVisible();
        }

        /// <summary>
        /// Takes out of the tree every file node that is not one of the files, and every folder left empty by it (the
        /// part roots stay). Returns the taken nodes with their parents, last taken on top, to be put back in that
        /// order. parentPath gets, for each file kept, the expanded state of its parents (by the node's path);
        /// checkStatus its checked state (by its row id).
        /// </summary>
        internal static Stack<Tuple<TreeNode, TreeNode>> RemoveUnrelatedNodes(TreeView treeView, IEnumerable<PnPProjectFile> files,
            IDictionary<string, List<bool>> parentPath, IDictionary<int, bool> checkStatus)
        {
            Stack<Tuple<TreeNode, TreeNode>> removed = new Stack<Tuple<TreeNode, TreeNode>>();
            if (treeView == null)
                return removed;
            HashSet<string> keep = new HashSet<string>(files.Where(f => f != null).Select(f => f.Guid), StringComparer.OrdinalIgnoreCase);
            foreach (TreeNode root in treeView.Nodes)
                RemoveUnrelatedNodes(root, keep, removed, parentPath, checkStatus);
            return removed;
        }

        // True when the node stays (a kept file, or a folder holding one).
        private static bool RemoveUnrelatedNodes(TreeNode node, HashSet<string> keep, Stack<Tuple<TreeNode, TreeNode>> removed,
            IDictionary<string, List<bool>> parentPath, IDictionary<int, bool> checkStatus)
        {
            string type = GetTypeFromNode(node);
            if (string.CompareOrdinal(type, "$$File") == 0)
            {
                if (!keep.Contains(GetTreeNodeExtendedProperty(node, "id") ?? string.Empty))
                    return false;
                if (parentPath != null)
                {
                    List<bool> expanded = new List<bool>();
                    for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                        expanded.Insert(0, parent.IsExpanded);
                    parentPath[node.FullPath] = expanded;
                }
                if (checkStatus != null)
                    checkStatus[GetTreeNodeExtendedPropertyAsInt32(node, "rid", -1)] = node.Checked;
                return true;
            }

            bool bKeepAny = false;
            foreach (TreeNode child in node.Nodes.Cast<TreeNode>().ToList())
            {
                if (RemoveUnrelatedNodes(child, keep, removed, parentPath, checkStatus))
                {
                    bKeepAny = true;
                    continue;
                }
                removed.Push(Tuple.Create(child, node));
                node.Nodes.Remove(child);
            }
            return bKeepAny || node.Parent == null || IsDocumentsRoot(node);
        }

        /// <summary>The node of the item with the guid ("id"), searched through all the nodes.</summary>
        internal static TreeNode FindNodeById(TreeNodeCollection nodes, string sGuid)
        {
            if (nodes == null || string.IsNullOrEmpty(sGuid))
                return null;
            foreach (TreeNode node in nodes)
            {
                if (string.Compare(GetTreeNodeExtendedProperty(node, "id"), sGuid, StringComparison.OrdinalIgnoreCase) == 0)
                    return node;
                TreeNode found = FindNodeById(node.Nodes, sGuid);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The guid of the project drawing the document is (of this tab's parts); empty when none.</summary>
        protected string FindDocGuid(Document doc)
        {
            string parttype;
            if (doc == null || !IsDocFromCurrentTab(doc, out parttype))
                return string.Empty;
            Project prj = PlantApplication.ProjectPart(parttype);
            PnPProjectFile file = prj == null ? null : FindDrawingByAbsolutePath(prj, doc.Name);
            return file == null ? string.Empty : file.Guid;
        }

        /// <summary>The part's file whose local path is the path (compared without case); null when none.</summary>
        internal static PnPProjectFile FindDrawingByAbsolutePath(Project project, string path)
        {
            if (project == null || string.IsNullOrEmpty(path))
                return null;
            string full = Path.GetFullPath(path);
            foreach (PnPProjectFile file in project.GetProjectItems().OfType<PnPProjectFile>())
            {
                string local = project.GetLocalResolvedFilePath(file);
                if (!string.IsNullOrEmpty(local) && string.Compare(Path.GetFullPath(local), full, StringComparison.OrdinalIgnoreCase) == 0)
                    return file;
            }
            return null;
        }

        /// <summary>How many files a node holds: 1 for a file node, a folder's files (all levels) for a folder or part root.</summary>
        protected int GetFilesCount(TreeNode node)
        {
            if (node == null)
                return 0;
            string type = GetTypeFromNode(node);
            if (string.CompareOrdinal(type, "$$File") == 0)
                return 1;
            if (!IsFolderOrDocumentsRoot(node))
                return 0;
            Project prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
            int count = 0;
            foreach (PnPProjectItem item in GetItemsForNode(prj, node))
            {
                PnPProjectFolder folder = item as PnPProjectFolder;
                count += folder == null ? 1 : folder.GetChildrenCount(true, false);
            }
            return count;
        }

        /// <summary>True when a folder or part root holds a drawing (at any level).</summary>
        protected bool HasDrawingFile(TreeNode node)
        {
            if (!IsFolderOrDocumentsRoot(node))
                return false;
            Project prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
            return HasDrawingFile(GetItemsForNode(prj, node));
        }

        private static bool HasDrawingFile(List<PnPProjectItem> items)
        {
            foreach (PnPProjectItem item in items)
            {
                if (item is PnPProjectDrawing)
                    return true;
                PnPProjectFolder folder = item as PnPProjectFolder;
                if (folder != null && HasDrawingFile(folder.Children))
                    return true;
            }
            return false;
        }

        /// <summary>True for nodes of the related-files part.</summary>
        internal static bool isUnderMiscFiles(TreeNode node)
        {
            return string.Compare(GetProjectPartTypeFromNode(node), "Misc", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>True for nodes of the orthographic drawings part.</summary>
        internal static bool isUnderOrthoDwgs(TreeNode node)
        {
            return string.Compare(GetProjectPartTypeFromNode(node), "Ortho", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>True when the project node (type $$ProjectMgr) is among the selected nodes.</summary>
        protected bool Project_RootNode_Selected()
        {
            return m_treeView.SelectedNodes.Cast<TreeNode>().Any(IsProjectNode);
        }

        internal static bool IsProjectNode(TreeNode node)
        {
            return node != null && string.CompareOrdinal(GetTypeFromNode(node), "$$ProjectMgr") == 0;
        }

        /// <summary>The local paths of the drawings under the nodes (file nodes, and all drawings of folders and part roots).</summary>
        protected StringCollection CollectDrawingsForValidation(IEnumerable nodes)
        {
            StringCollection paths = new StringCollection();
            foreach (TreeNode node in nodes)
            {
                Project prj = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(node));
                if (prj == null)
                    continue;
                List<PnPProjectDrawing> dwgs = new List<PnPProjectDrawing>();
                PnPProjectFile file;
                if (string.CompareOrdinal(GetTypeFromNode(node), "$$File") == 0)
                {
                    if (TryGetProjectAndProjectFile(node, out prj, out file) && file is PnPProjectDrawing)
                        dwgs.Add((PnPProjectDrawing)file);
                }
                else
                    CollectDrawings(GetItemsForNode(prj, node), dwgs);
                foreach (PnPProjectDrawing dwg in dwgs)
                {
                    string path = prj.GetLocalResolvedFilePath(dwg);
                    if (!string.IsNullOrEmpty(path) && !paths.Contains(path))
                        paths.Add(path);
                }
            }
            return paths;
        }

        private static void CollectDrawings(List<PnPProjectItem> items, List<PnPProjectDrawing> dwgs)
        {
            foreach (PnPProjectItem item in items)
            {
                if (item is PnPProjectDrawing)
                    dwgs.Add((PnPProjectDrawing)item);
                else if (item is PnPProjectFolder)
                    CollectDrawings(((PnPProjectFolder)item).Children, dwgs);
            }
        }

        /// <summary>
        /// Fills a file node's file properties (path, folder, title) from its project file, once (its "resolve" flag is
        /// cleared first, so a failed lookup is not tried again).
        /// </summary>
        private static void ResolveFilePathForNode(TreeNode node)
        {
            if (string.CompareOrdinal(GetTreeNodeExtendedProperty(node, "resolve"), "1") != 0 ||
                string.CompareOrdinal(GetTypeFromNode(node), "$$File") != 0)
                return;
            SetTreeNodeExtendedProperty(node, "resolve", "0");
            Project prj;
            PnPProjectFile file;
            if (!TryGetProjectAndProjectFile(node, out prj, out file))
                return;
            string path = prj.GetLocalResolvedFilePath(file);
            if (string.IsNullOrEmpty(path))
                return;
            SetTreeNodeExtendedProperty(node, "fileName", path);
            SetTreeNodeExtendedProperty(node, "Location", Path.GetDirectoryName(path));
            if (string.IsNullOrEmpty(GetTreeNodeExtendedProperty(node, "Title")))
                SetTreeNodeExtendedProperty(node, "Title", Path.GetFileNameWithoutExtension(path));
        }

        /// <summary>Fills the tooltip of a node marked "to be set": its file's path, or its folder's.</summary>
        private void updateTreeNodeTooltip(TreeNode node)
        {
            string path = GetTreeNodeExtendedProperty(node, "fileName");
            if (string.IsNullOrEmpty(path))
                path = GetTreeNodeExtendedProperty(node, "folder");
            node.ToolTipText = path ?? string.Empty;
            if (string.IsNullOrEmpty(GetTreeNodeExtendedProperty(node, "ToolTipTitle")))
                SetTreeNodeExtendedProperty(node, "ToolTipTitle", node.Text);
        }

        /// <summary>Selects the node of the active drawing when it is one of this tab's files (else leaves the selection).</summary>
        protected void UpdateProjectTreeSelectedNode()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            string sGuid = FindDocGuid(doc);
            if (string.IsNullOrEmpty(sGuid))
                return;
            TreeNode node = FindNodeById(m_treeView.Nodes, sGuid);
            if (node == null || m_treeView.SelectedNodes.Contains(node))
                return;
            m_treeView.ClearSelectedNodes();
            m_treeView.SelectNode(node, false);
        }

        /// <summary>Updates the project node's vault lock icon and every part root's.</summary>
        internal static void UpdateProjectNodeIcon(TreeView treeView)
        {
            if (treeView == null)
                return;
            foreach (TreeNode root in treeView.Nodes)
            {
                foreach (TreeNode node in root.Nodes)
                {
                    if (IsDocumentsRoot(node))
                        UpdateProjectPartIconInTreeView(node);
                }
            }
        }

        /// <summary>
        /// Sets a file node's vault state (its VaultFileStatusProperty, read when drawing the node) from the server's
        /// file: missing locally, checked out by the user or another, or newer on the server.
        /// </summary>
        internal static bool UpdateFileIconInTreeView(TreeView treeView, string sFileName, TreeNode oNode, DocumentServer docServer, DocFile docFile, bool bFullCheck)
        {
            if (treeView == null || oNode == null)
                return false;
            bool bExists = !string.IsNullOrEmpty(sFileName) && File.Exists(sFileName);
            if (docServer == null || !docServer.SignedIn)
            {
                if (docServer == null)
                    RemoveTreeNodeExtendedProperty(oNode, VaultFileStatusProperty);
                else
                    SetTreeNodeExtendedProperty(oNode, VaultFileStatusProperty, VaultFileStatus.Offline.ToString());
                return bExists;
            }

            Project prj;
            PnPProjectFile file;
            TryGetProjectAndProjectFile(oNode, out prj, out file);
            VaultFileStatus status;
            if (docFile == null)
                status = file != null && !docServer.IsUnderDocumentControl(file) ? VaultFileStatus.NoDocControl : VaultFileStatus.DeletedByServer;
            else if (file != null && docServer.CheckedOutByMe(file))
                status = bExists ? VaultFileStatus.CheckoutByUserSameVersion : VaultFileStatus.VaultCheckOutLocalMissing;
            else if (docFile.CheckedOut)
                status = VaultFileStatus.CheckoutByOther;
            else if (bFullCheck && file != null && !docServer.HaveHeadRevision(file))
                status = VaultFileStatus.NotCheckoutNotSameVersion;
            else
                status = VaultFileStatus.NotCheckoutSameVersion;
            SetTreeNodeExtendedProperty(oNode, VaultFileStatusProperty, status.ToString());
            return bExists;
        }

        /// <summary>Under a drawing node from the server: a node for each file the drawing references (its server associations).</summary>
        private void AddXRefFileNodesFromServer(TreeNode oNode, PnPProjectFile file, string ownerFile, string sProjectPartType, string sGuid)
        {
            foreach (RelatedCheckOutFile related in FindRelatedXrefsToDownload(file, new StringCollection { sGuid }))
            {
                PnPProjectFile xref = related.File;
                if (xref == null || string.Compare(xref.Guid, sGuid, StringComparison.OrdinalIgnoreCase) == 0)
                    continue;
                string path = xref.OwnerProject.GetLocalResolvedFilePath(xref);
                TreeNode xrefNode = CreateXrefFileNode(xref.OwnerProject, ownerFile ?? file.OwnerProject.GetLocalResolvedFilePath(file), Path.GetFileName(path), path);
                SetTreeNodeExtendedProperty(xrefNode, "projectPartType", sProjectPartType);
                oNode.Nodes.Add(xrefNode);
            }
        }
        /// <summary>The node of the project file in this tab's tree (null when it isn't shown).</summary>
        internal TreeNode FindNodeById(PnPProjectFile file)
        {
            return file == null ? null : FindNodeById(m_treeView.Nodes, file.Guid);
        }

        /// <summary>Reads a file node's state from the server again and redraws it.</summary>
        internal void UpdateVaultFileStatusAndUpdateFileIconInTreeView(TreeNode node)
        {
            if (node == null)
                return;
            UpdateFileIconInTreeView(GetTreeNodeExtendedProperty(node, "fileName"), node, true);
            m_treeView.Invalidate();
        }

        /// <summary>
        /// Renames the folder (in the project, its files' paths and on disk). False, with a message, when the name is
        /// taken by another folder of the same parent or the rename fails.
        /// </summary>
        protected bool RenameFolder(PnPProjectFolder folder, string name)
        {
            Project prj = folder == null ? null : folder.OwnerProject;
            if (prj == null || string.IsNullOrEmpty(name))
                return false;
            if (string.Compare(folder.Name, name, StringComparison.OrdinalIgnoreCase) != 0 && prj.GetChildFolder(folder.Folder, name) != null)
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_RENAME_FOLDER_ALREDY_EXISTS, LocalResources.IDS_ERR_DIALOG_TITLE);
                return false;
            }
            try
            {
                return prj.RenameFolder(folder.Id, name, true, true, true);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
                return false;
            }
        }
        /// <summary>
        /// Builds the tree of the current project afresh: the project node ($$ProjectMgr) and under it the given root
        /// nodes of the tab's parts that the project holds, each with its top items (folders load when opened).
        /// </summary>
        protected void RebuildProjectTree(params TreeNode[] partRoots)
        {
            PlantProject project = PlantApplication.CurrentProject;
            m_treeView.BeginUpdate();
            try
            {
                m_treeView.Nodes.Clear();
                m_bProjectHasDrawings = m_bProjectHasPnidDrawings = m_bProjectHasPipingDrawings = false;
                if (project == null)
                    return;
                TreeNode projectNode = new TreeNode(project.Name);
                SetTreeNodeExtendedProperty(projectNode, "type", "$$ProjectMgr");
                projectNode.ImageKey = projectNode.SelectedImageKey = "projectMgr_node";
                m_treeView.Nodes.Add(projectNode);
                foreach (TreeNode root in partRoots)
                {
                    Project part = PlantApplication.ProjectPart(GetProjectPartTypeFromNode(root));
                    if (part == null)
                        continue;
                    projectNode.Nodes.Add(root);
                    foreach (PnPProjectItem item in GetItemsForNode(part, root))
                        AddProjectItemTreeNode(item, root);
                    if (part.GetProjectItems().OfType<PnPProjectDrawing>().Any())
                    {
                        m_bProjectHasDrawings = true;
                        m_bProjectHasPnidDrawings |= string.Compare(part.PartName, "PnId", StringComparison.OrdinalIgnoreCase) == 0;
                        m_bProjectHasPipingDrawings |= string.Compare(part.PartName, "Piping", StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                projectNode.Expand();
            }
            finally
            {
                m_treeView.EndUpdate();
            }
        }
    }
}
