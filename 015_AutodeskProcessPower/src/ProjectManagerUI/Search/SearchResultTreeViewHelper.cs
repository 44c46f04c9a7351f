/*
 * Drives the search results shown in a project tree view and the search history list box beside
 * it. A search gathers matching drawings and specs from the loaded parts of the current project,
 * prunes the tree down to those files, and keeps the pruned nodes on a stack so that the next
 * search or LoadResultView can put them back. SaveResultView and LoadResultView record and reapply
 * which nodes were expanded. The history list is owner-drawn with a separator header, and picking
 * an entry reruns the search through the searchable control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using SCG = System.Collections.Generic;
using PPPM = Autodesk.ProcessPower.ProjectManager;
using PPDl = Autodesk.ProcessPower.DataLinks;
using PPP3dProjectParts = Autodesk.ProcessPower.P3dProjectParts;

namespace Autodesk.ProcessPower.ProjectManagerUI.Search
{
    public class SearchResultTreeViewHelper : ISearchResultHelper
    {
        private TreeView TreeView { get; set; }
        private ListBox HistoryList { get; set; }
        private ISearchableControl SearchInstance { get; set; }

        #region ISearchResultHelper Members

        /// <summary>
        /// Stores the controls and hooks the list box's draw and selection events, so each helper
        /// built on the same list box adds its own pair of handlers.
        /// </summary>
        public SearchResultTreeViewHelper(TreeView treeView, ListBox listBox, ISearchableControl searchControl)
        {
            LastExpandedNodes = new List<TreeNode>();
            TreeView = treeView;
            HistoryList = listBox;
            SearchInstance = searchControl;
            AllFilterredNodesParentPath = new SCG.Dictionary<string, SCG.List<bool>>();
            AllFilterredNodesCheckStatus = new SCG.Dictionary<int, bool>();

            HistoryList.DrawItem += new DrawItemEventHandler(HistoryList_DrawItem);
            HistoryList.SelectedIndexChanged += new EventHandler(HistoryList_SelectedIndexChanged);        
        }

        /// <summary>
        /// Reruns the search with the chosen entry's text; selecting the separator header does
        /// nothing.
        /// </summary>
        void HistoryList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ListBox))
            {
                return;
            }
            ListBox historyList = sender as ListBox;

            if (historyList.SelectedItem is SearchHistoryItem historyItem)
            {
                if (historyItem.IsSeperate)
                {
                    return;
                }
                SearchInstance.Search(historyItem.HistoryName);
            }
        }

        /// <summary>
        /// The separator is drawn as a line across the item's top edge, inset 5 pixels on each
        /// side, with its caption in 9-point dark gray text at x+7; ordinary entries use the list
        /// font and fore color at x+8.
        /// </summary>
        void HistoryList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // if selection is empty, return.
            if (e.Index < 0 || !(sender is ListBox))
            {
                return;
            }
            ListBox historyList = sender as ListBox;

            e.DrawBackground();

            // item value is NULL, return.
            object item = historyList.Items[e.Index];
            // A null item keeps the drawn background but gets no focus rectangle.
            if (item == null)
            {
                return;
            }

            if (item is SearchHistoryItem shItem)
            {
                if (shItem.IsSeperate)
                {
                    using (Pen penLine = new Pen(e.ForeColor))
                    {
                        e.Graphics.DrawLine(penLine, new Point(e.Bounds.Left + 5, e.Bounds.Top), new Point(e.Bounds.Right - 5, e.Bounds.Top));
                    }
                    using (Font recentFont = new Font(e.Font.FontFamily, 9.0f))
                    {
                        e.Graphics.DrawString(shItem.HistoryName, recentFont, Brushes.DarkGray, e.Bounds.X + 7, e.Bounds.Y);
                    }
                }
                else
                {
                    using SolidBrush brushTxt = new SolidBrush(e.ForeColor);
                    e.Graphics.DrawString(shItem.HistoryName, e.Font, brushTxt, e.Bounds.X + 8, e.Bounds.Y);
                }
            }

            e.DrawFocusRectangle();
        }

        #region Methods to update treeview UI

        /// <summary>
        /// Starts a fresh record each time and walks only from the first root node; an empty tree
        /// leaves the previous record untouched.
        /// </summary>
        public void SaveResultView()
        {
            if (TreeView == null)
            {
                return;
            }
            if (TreeView.Nodes == null || TreeView.Nodes.Count == 0)
            {
                return;
            }

            if (LastExpandedNodes == null)
            {
                LastExpandedNodes = new List<TreeNode>();
            }
            else
            {
                LastExpandedNodes.Clear();
            }
            SaveTreeviewState(TreeView.Nodes[0]);
        }

        /// <summary>
        /// Pops each (removed node, former parent) pair and reattaches the node only if the parent
        /// does not already hold it. Reattached nodes are appended at the end, so each touched
        /// parent is resorted once afterwards to put them back in order.
        /// </summary>
        private void RestoreRemovedTreeNodes()
        {
            if (RemovedTreeNodes != null)
            {
                HashSet<TreeNode> nodeNeedResort = new HashSet<TreeNode>();
                while (RemovedTreeNodes.Any())
                {
                    var removedNodeData = RemovedTreeNodes.Pop();
                    TreeNode nodeToNodes = removedNodeData.Item1;
                    TreeNode nodeParent = removedNodeData.Item2;
                    if (!nodeParent.Nodes.Contains(nodeToNodes))
                    {
                        nodeParent.Nodes.Add(nodeToNodes);
                        if (!nodeNeedResort.Contains(nodeParent))
                        {
                            nodeNeedResort.Add(nodeParent);
                        }
                    }
                }

                // Every child of a touched parent is resorted, not just the restored ones;
                // IsoNodeComparer orders by text descending and ordinally, so B-1, A-1, B-2 become
                // B-2, B-1, A-1.
                foreach (TreeNode nodeToSort in nodeNeedResort)
                {
                    // Sort removed Iso Dwgs as same as default sort order.
                    TreeNode[] childNodes = new TreeNode[nodeToSort.Nodes.Count];
                    nodeToSort.Nodes.CopyTo(childNodes, 0);
                    Array.Sort(childNodes, new IsoNodeComparer());
                    nodeToSort.Nodes.Clear();
                    nodeToSort.Nodes.AddRange(childNodes);
                }
            }
        }

        /// <summary>
        /// The expansion state is reapplied before the pruned nodes return; popping empties the
        /// stack, so a second call restores nothing more.
        /// </summary>
        public void LoadResultView()
        {
            LoadTreeviewState();

            RestoreRemovedTreeNodes();
        }

        /// <summary>
        /// Collapses everything and re-expands each recorded node; a recorded node that has lost
        /// its children gets a placeholder child before Expand is called.
        /// </summary>
        private void LoadTreeviewState()
        {
            if (TreeView == null)
            {
                return;
            }
            if (LastExpandedNodes == null || !LastExpandedNodes.Any())
            {
                return;
            }

            TreeView.CollapseAll();
            foreach (TreeNode exNode in LastExpandedNodes)
            {
                if (!exNode.IsExpanded)
                {
                    if (exNode.Nodes.Count == 0)
                    {
                        PrjMgrBaseUsrCtrl.AddPlaceholderTreeNode(exNode);
                    }
                    exNode.Expand();
                }
            }

            // Every direct child of the root that is left empty gets a placeholder child so it
            // still shows an expand control.
            TreeNode root = TreeView.Nodes[0];
            if (root.Nodes.Count > 0)
            {
                // PnID Node, PlantPID Node.
                foreach (TreeNode node in root.Nodes)
                {
                    if (node.Nodes.Count == 0)
                    {
                        PrjMgrBaseUsrCtrl.AddPlaceholderTreeNode(node);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk that records a node only when it is expanded and has children, and
        /// stops at any collapsed node, so an expanded node under a collapsed parent is never
        /// recorded. LastExpandedNodes must already exist; SaveResultView ensures this.
        /// </summary>
        protected void SaveTreeviewState(TreeNode root)
        {
            if (root == null || root.Nodes == null || root.Nodes.Count <= 0 || !root.IsExpanded)
            {
                return;
            }

            LastExpandedNodes.Add(root);
            foreach (TreeNode child in root.Nodes)
            {
                SaveTreeviewState(child);
            }
        }
        #endregion

        public IList<TreeNode> LastExpandedNodes { get; set; }

        /// <summary>
        /// Both dictionaries are cleared and handed to PrjMgrBaseUsrCtrl.RemoveUnrelatedNodes on
        /// each search, which fills them for the files that survive filtering.
        /// </summary>
        public SCG.IDictionary<string, SCG.List<bool>> AllFilterredNodesParentPath { get; private set; }
        public SCG.IDictionary<int, bool> AllFilterredNodesCheckStatus { get; private set; }

        /// <summary>
        /// Keeps drawings whose extension is .dwg in any letter case and whose name without that
        /// extension matches the pattern; for example P-101.DWG is tested as P-101, while
        /// P-101.dwg.bak is skipped because its extension is .bak.
        /// </summary>
        private SCG.IEnumerable<PPPM.PnPProjectDrawing> SearchDWGFilesInProject(Regex searchPattern, PPPM.Project proj)
        {
            var results = new List<PPPM.PnPProjectDrawing>();
            var dwgs = proj.GetPnPDrawingFiles();
            if (dwgs != null)
            {
                foreach (PPPM.PnPProjectDrawing dwgFile in dwgs.Where(dwgFile => !string.IsNullOrEmpty(dwgFile.Name)))
                {
                    var filename = dwgFile.Name;
                    var extension = Path.GetExtension(filename);
                    if (!string.IsNullOrEmpty(extension) && string.Compare(extension, ".DWG", System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        var filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
                        if (searchPattern.Match(filenameWithoutExtension).Success)
                        {
                            results.Add(dwgFile);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Keeps SPEC items that are spec items with a non-empty SpecName matching the pattern;
        /// other item types in the collection are ignored.
        /// </summary>
        private SCG.IEnumerable<PPPM.PnPProjectSpecItem> SearchSpecsInProject(Regex searchPattern, 
            PPPM.Project proj)
        {
            var items = new List<PPPM.PnPProjectSpecItem>();
            var specs = proj.GetProjectItemsByType("SPEC");
            foreach (PPPM.PnPProjectItem item in specs)
            {
                if (item is PPPM.PnPProjectSpecItem specItem)
                {
                    var specName = specItem.SpecName;

                    if (!string.IsNullOrEmpty(specName) && searchPattern.Match(specName).Success)
                    {
                        items.Add(specItem);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Builds one entry for each loaded project part with any match. Drawings are searched in
        /// P&amp;ID, piping, iso, ortho and misc parts, and specs only in piping parts. Any
        /// exception ends the search silently and returns whatever was gathered before it, possibly
        /// an empty dictionary.
        /// </summary>
        private SCG.IDictionary<PPPM.Project, SCG.IEnumerable<PPPM.PnPProjectFile>>
            SearchFilesInProject(Regex searchPattern)
        {
            var results = new Dictionary<PPPM.Project, SCG.IEnumerable<PPPM.PnPProjectFile>>();

            try
            {
                var currentProject = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
                if (currentProject != null)
                {
                    var loadedProjects =
                        from PPPM.Project prj in currentProject.ProjectParts
                        where prj != null && prj.Isloaded()
                        select prj;

                    // Search drawings in P&ID and PnP3dPIDProjectPartsMgd(PipingProject/IsoProject/MiscProject/OrhoProject).
                    foreach (PPPM.PnIdProject proj in loadedProjects.OfType<PPPM.PnIdProject>())
                    {
                        var drawingsInP3d = SearchDWGFilesInProject(searchPattern, proj);
                        if (drawingsInP3d.Any())
                        {
                            results.Add(proj, drawingsInP3d);
                        }
                    }

                    foreach (PPP3dProjectParts.PipingProject p3dProj in loadedProjects.OfType<PPP3dProjectParts.PipingProject>())
                    {
                        var drawingsInP3d = SearchDWGFilesInProject(searchPattern, p3dProj);
                        if (drawingsInP3d.Any())
                        {
                            results.Add(p3dProj, drawingsInP3d);
                        }

                        var specsInP3d = SearchSpecsInProject(searchPattern, p3dProj);
                        if (specsInP3d.Any())
                        {
                            // When the piping part already has matching drawings, its specs are
                            // appended after them and the combined sequence is materialized into a
                            // new list.
                            if (results.TryGetValue(p3dProj, out var filesInP3d))
                            {
                                results[p3dProj] = filesInP3d.Concat(specsInP3d).ToList();
                            }
                            else
                            {
                                results.Add(p3dProj, specsInP3d);
                            }
                        }
                    }

                    foreach (PPP3dProjectParts.IsoProject iso3dProj in loadedProjects.OfType<PPP3dProjectParts.IsoProject>())
                    {
                        var drawingsInP3d = SearchDWGFilesInProject(searchPattern, iso3dProj);
                        if (drawingsInP3d.Any())
                        {
                            results.Add(iso3dProj, drawingsInP3d);
                        }
                    }

                    foreach (PPP3dProjectParts.OrthoProject ortho3dProj in loadedProjects.OfType<PPP3dProjectParts.OrthoProject>())
                    {
                        var drawingsInP3d = SearchDWGFilesInProject(searchPattern, ortho3dProj);
                        if (drawingsInP3d.Any())
                        {
                            results.Add(ortho3dProj, drawingsInP3d);
                        }
                    }

                    foreach (PPPM.MiscProject miscProj in loadedProjects.OfType<PPPM.MiscProject>())
                    {
                        var drawingsInP3d = SearchDWGFilesInProject(searchPattern, miscProj);
                        if (drawingsInP3d.Any())
                        {
                            results.Add(miscProj, drawingsInP3d);
                        }
                    }
                }
            }
            catch { }

            return results;
        }

        /// <summary>
        /// Each file is placed into the tree through the base control's population routine.
        /// </summary>
        private void ShowBaseProjectFiles(SCG.IEnumerable<PPPM.PnPProjectFile> files)
        {
            foreach (PPPM.PnPProjectFile file in files)
            {
                PrjMgrBaseUsrCtrl.PopulateTreeNodeInternal(TreeView, file);
            }
        }

        /// <summary>
        /// Iso drawings go through the iso tab's own population routine instead of the base one.
        /// </summary>
        private void ShowIsoProjectDwgs(SCG.IEnumerable<PPPM.PnPProjectDrawing> dwgs)
        {
            foreach (PPPM.PnPProjectDrawing dwg in dwgs)
            {
                PrjMgrIsoTab.PopulateTreeNodeInternal(dwg, TreeView);
            }
        }

        /// <summary>
        /// Order matters: nodes pruned by the previous search return first so the full tree is
        /// available, results are added in one BeginUpdate/EndUpdate batch, placeholders are
        /// stripped from the root's children, and only then are unrelated nodes pruned. The newly
        /// pruned nodes replace the stack and are restored by the next search or by LoadResultView.
        /// </summary>
        private void ShowSearchResult(SCG.IDictionary<PPPM.Project, SCG.IEnumerable<PPPM.PnPProjectFile>> searchResult)
        {
            // Method is called after search (via text-change event or History item clicked event),
            // Restore removed tree-nodes.
            RestoreRemovedTreeNodes();

            TreeView.CollapseAll();

            // Begin loading results.
            TreeView.BeginUpdate();

            foreach (var keyValue in searchResult)
            {
                // For iso parts, OfType keeps only drawings, so any non-drawing item in that
                // part's results is not shown.
                if (keyValue.Key is PPP3dProjectParts.IsoProject)
                {
                    ShowIsoProjectDwgs(keyValue.Value.OfType<PPPM.PnPProjectDrawing>());
                }
                else
                {
                    ShowBaseProjectFiles(keyValue.Value.OfType<PPPM.PnPProjectFile>());
                }
            }

            TreeView.EndUpdate();

            // Assumes the tree has a root node; with no nodes, Nodes[0] throws, and
            // SearchAndShowDrawings catches the exception.
            TreeNode rootNode = TreeView.Nodes[0];
            // Remove placeholder node, otherwise 'CheckNodeAndParent' method will throw error,
            // 'int.MaxValue' while called 'GetCheckNodeStatus()'
            if (rootNode.Nodes.Count > 0)
            {
                foreach (TreeNode node in rootNode.Nodes)
                {
                    PrjMgrBaseUsrCtrl.RemovePlaceholderNode(node);  // PnID Node, PlantPID Node.
                }
            }

            // ResultView refresh will be inside this Method.
            List<PPPM.PnPProjectFile> allFilteredFiles = new List<PPPM.PnPProjectFile>();
            foreach (var filesInP3d in searchResult.Values)
            {
                allFilteredFiles.AddRange(filesInP3d);
            }

            // Cleared before pruning so the dictionaries describe only this search.
            AllFilterredNodesParentPath.Clear();
            AllFilterredNodesCheckStatus.Clear();
            RemovedTreeNodes = PrjMgrBaseUsrCtrl.RemoveUnrelatedNodes(TreeView, allFilteredFiles, AllFilterredNodesParentPath, AllFilterredNodesCheckStatus);

            TreeView.Refresh();
        }

        /// <summary>
        /// Public entry point; any exception from gathering or showing results goes to
        /// Utils.AssertOnException and does not reach the caller.
        /// </summary>
        public void SearchAndShowDrawings(Regex searchPattern)
        {
            try
            {
                var searchResult = SearchFilesInProject(searchPattern);

                ShowSearchResult(searchResult);
            }
            catch (Exception e)
            {
                Utils.AssertOnException(e, true, false, false);
            }
        }

        /// <summary>
        /// Each entry is (removed node, former parent); the last node removed is the first
        /// restored.
        /// </summary>
        private Stack<Tuple<TreeNode, TreeNode>> RemovedTreeNodes { get; set; }

        private class IsoNodeComparer : IComparer<TreeNode>
        {
            // In Descending Order.
            public int Compare(TreeNode x, TreeNode y)
            {
                // Passing y before x reverses the ordinal comparison, giving descending order.
                return String.Compare(y.Text, x.Text, System.StringComparison.Ordinal);
            }
        }

        public void ClearSearchHistory()
        {
            HistoryList.Items.Clear();
        }

        public void FocusOnResultView()
        {
            TreeView?.Select();
        }

        /// <summary>
        /// Rebuilds the list from scratch: the separator header first, then up to five distinct
        /// history entries that match the search text, in the order given. With empty history, only
        /// the header is shown.
        /// </summary>
        public void AddSearchHistory(SCG.IEnumerable<string> history, string searchText)
        {
            // Clear Listbox first we display current reuslts last.
            HistoryList.Items.Clear();

            HistoryList.Items.Add(new SearchHistoryItem(
                LocalResources.IDS_PRJMGR_SEARCH_HISTORY_RECENT, true));

            if (!history.Any())
            {
                return;
            }

            Regex regex = SearchBoxControl.MakePattern(searchText);

            // Display only 5 items in the list.
            foreach (var historyName in history)
            {
                if (regex.Match(historyName).Success)
                {
                    // Filter duplicate item
                    var historyItem = new SearchHistoryItem(historyName, false); 
                    // ListBox.Items.Contains relies on SearchHistoryItem.Equals, which compares
                    // the name ordinally together with the separator flag, so a repeated name is
                    // shown once.
                    if (!HistoryList.Items.Contains(historyItem))
                    {
                        HistoryList.Items.Add(historyItem);
                    }
                }
                // Add first 5 items matches the search text, on UI.
                if (HistoryList.Items.Count == 6)
                {
                    // Six items means the header plus five entries, so once five distinct matches
                    // are listed the rest of the history is not scanned; with eight matches, only
                    // the first five distinct ones appear.
                    return;
                }
            }
        }

        public void MakeResultViewInvisble()
        {
            if (TreeView != null)
            {
                TreeView.Visible = true;
            }            
        }

        public void MakeHistoryListVisble()
        {
            if (HistoryList != null)
            {
                HistoryList.Visible = true;
            }
        }

        public void MakeHistoryListInvisble()
        {
            if (HistoryList != null)
            {
                HistoryList.Visible = false;
            }
        }

        /// <summary>
        /// Only the list box's own colors change; item text uses the fore color from each draw
        /// event, and the separator caption stays dark gray.
        /// </summary>
        public void SyncHistoryListTheme(Color backColor, Color foreColor)
        {
            HistoryList.BackColor = backColor;
            HistoryList.ForeColor = foreColor;
        }

        #endregion
    }
}
