/*
 * Implements the search box for the project tree, along with helpers for building tree nodes,
 * moving files to a recycle bin, renaming the project and disposal. Pressing Enter or the search
 * button calls RunSearch. RunSearch switches the button to clear mode, calls SearchFiles and
 * records the query in a history of up to five entries, newest first. The results list shows a
 * separator row followed by the stored queries that match the current text. GetMatch turns a query
 * into a case-insensitive regex in which '*' is a wildcard and '#' a digit. DoesMatch uses it to
 * filter the history and to decide which file nodes get owner-drawn highlights. SaveTreeviewState
 * records expanded nodes and placeholder marks in m_lastExpandedNodes, and LoadTreeviewState and
 * RestorePlaceholder use them to rebuild the tree when a search is cleared or cancelled with
 * Escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using SearchHistoryListBoxItem = Autodesk.ProcessPower.ProjectManagerUI.Search.SearchHistoryItem;
using System.Windows.Forms;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnPCommon;
using Autodesk.ProcessPower.PnPUtils;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectWbsConnectionRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Data;
using System.Text.RegularExpressions;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnP3dDataLinkManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dPartsRepository;
using Autodesk.ProcessPower.P3dPlantContentUpgrade;
using Autodesk.ProcessPower.Drawing2dUtil;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.DwfUtil;
using Autodesk.ProcessPower.Oleo;
using Autodesk.ProcessPower.IsoCore;
using Autodesk.ProcessPower.PnPCommon.MethodResult;
using Environment = System.Environment;
using Autodesk.ProcessPower.PnIDUtilities;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.P3dHelpHookup.P3dQueryManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// This is the general control for all kinds of tree view
    /// All the common operations share inside this class
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        #region Populate methods

        /// <summary>
        /// Sends one project file to the tree builder that suits its owning project; a null file is
        /// ignored.
        /// </summary>
        private void PopulateTreeNodeForFile(PnPProjectFile file)
        {
            if (file == null) return;

            // Files owned by an IsoProject go to PrjMgrIsoTab's static builder; the 'as' cast
            // passes null when the file is not a PnPProjectDrawing.
            if (file.OwnerProject is IsoProject)
            {
                PrjMgrIsoTab.PopulateTreeNodeInternal(file as PnPProjectDrawing, m_treeView);
            }
            else
            {
                PopulateTreeNodeInternal(m_treeView, file);
            }
        }

        /// <summary>
        /// Virtual so a derived tab can change how a drawing node is built; the base version uses
        /// the same shared builder as other files.
        /// </summary>
        protected virtual void PopulateTreeNode(PnPProjectDrawing dwg)
        {
            PopulateTreeNodeInternal(m_treeView, dwg);
        }
        #endregion

        #region Remove and Create Drawing file nodes

        /// <summary>
        /// Runs the full removal against this control's own tree, passing null for the two
        /// remaining arguments.
        /// </summary>
        private void RemoveUnrelatedNodes(List<PnPProjectDrawing> dwgs)
        {
            RemoveUnrelatedNodes(m_treeView, dwgs, null, null);
        }

        private TreeNode FindDocumentRootNode(Project projectPart)
        {
            return FindDocumentRootNode(m_treeView, projectPart);
        }

        #endregion

        #region Search logic

        /// <summary>
        /// Fill the search list with the recent searches matching the search box text
        /// </summary>
        private void AddSearchHistory()
        {
            // The first row is a separator header (IsSeperate true), which the DrawItem handler
            // paints as a rule with a gray caption; it is added even when no history entry
            // matches.
            m_listBoxSearchResults.Items.Add(new SearchHistoryListBoxItem(LocalResources.IDS_PRJMGR_SEARCH_HISTORY_RECENT, true));
            //Change recent searches.
            if (m_searchHistorys != null && m_searchHistorys.Count > 0)
            {
                // The history is stored newest first, so matches appear in that order; each entry
                // is tested against the current box text with the same wildcard rules used for
                // file nodes.
                foreach (string sMRU in m_searchHistorys)
                {
                    if (PrjMgrBaseUsrCtrl.DoesMatch(m_TextBoxSearch.Text, sMRU))
                    {
                        SearchHistoryListBoxItem item = new SearchHistoryListBoxItem(sMRU, false);

                        // The history can hold the same query twice; this check keeps each text,
                        // compared case-insensitively, to a single row.
                        if (!ListBoxSearchResultsContains(item))
                        {
                            m_listBoxSearchResults.Items.Add(item);
                        }
                    }
                }
            }
        }

        private bool ListBoxSearchResultsContains(SearchHistoryListBoxItem item)
        {
            bool result = false;
            // Scans the rows one by one and skips separator rows, so a query whose text equals the
            // header caption is still listed.
            foreach (Object obj in m_listBoxSearchResults.Items)
            {
                if (obj is SearchHistoryListBoxItem)
                {
                    SearchHistoryListBoxItem searchHistoryListBoxItem = obj as SearchHistoryListBoxItem;
                    if (!searchHistoryListBoxItem.IsSeperate)
                    {
                        if (string.Compare(searchHistoryListBoxItem.HistoryName, item.HistoryName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Returns false for null, empty or all-blank search text, so a blank box never filters
        /// history or highlights nodes; otherwise it reports whether GetMatch found a hit.
        /// </summary>
        public static bool DoesMatch(string searchText, string nodeText)
        {
            if (string.IsNullOrEmpty(searchText)) return false;

            if (string.IsNullOrEmpty(searchText.Trim())) return false;

            bool result = false;

            if (GetMatch(searchText, nodeText).Success)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Without '*', the escaped text matches anywhere in the node text, so "pump" matches "Main
        /// Pump 1". With '*', the text is split at each star: "ab*cd" becomes "^ab(.*?)cd$", "*cd"
        /// becomes "(.*?)cd$" and "ab*" becomes "^ab". A leading or trailing star therefore drops
        /// that anchor.
        /// </summary>
        static Match GetMatch(string searchText, string nodeText)
        {
            StringBuilder searchPattern = new StringBuilder();
            // Escaping makes every regex metacharacter literal; the next line turns the escaped
            // star back into a bare '*' so it can act as the wildcard split point.
            searchText = Regex.Escape(searchText);
            searchText = searchText.Replace(@"\*", @"*");

            if (searchText.Contains(@"*"))
            {
                string[] tokens = searchText.Split('*');

                // A lone "*" splits into two empty tokens, which leaves an empty pattern that
                // matches any node text with a zero-length match.
                if (tokens.Length != 0)
                {
                    for (int i = 0; i < tokens.Length; i++)
                    {
                        // Empty tokens from leading, trailing or doubled stars are skipped. The
                        // first token anchors the start and the last anchors the end, and each
                        // later token may follow any gap.
                        if (!string.IsNullOrEmpty(tokens[i]))
                        {
                            if (i == 0)
                            {
                                searchPattern.Append(string.Format("^{0}", tokens[i]));
                            }
                            else if (i == tokens.Length - 1)
                            {
                                searchPattern.Append(string.Format("(.*?){0}$", tokens[i]));
                            }
                            else
                            {
                                searchPattern.Append(string.Format("(.*?){0}", tokens[i]));
                            }
                        }
                    }
                }
            }
            else
            {
                searchPattern.Append(searchText);
            }

            // Regex.Escape writes '#' as "\#", so replacing '#' with 'd' yields "\d": a '#' in the
            // query matches any single digit, and "P-#" matches "P-7".
            Regex regexSearch = new Regex((searchPattern.ToString()).Replace("#", "d"), RegexOptions.IgnoreCase);
            return regexSearch.Match(nodeText);
        }

        /// <summary>
        /// The button acts as both search and clear; m_searchImageState, set by ShowSearchImage and
        /// ShowClearImage, tells which action the current image stands for.
        /// </summary>
        private void m_btnSearch_Click(object sender, EventArgs e)
        {
            if (m_searchImageState == SearchBoxStatus.Search)
            {
                RunSearch();
            }
            else if (m_searchImageState == SearchBoxStatus.Clear)
            {
                // Resets the box and the searching flag first, then re-expands the nodes that were
                // remembered before the search.
                ClearSearch();
                LoadTreeviewState();
            }
        }

        /// <summary>
        /// Returns the box to its idle state with the search image, an empty result list, the hint
        /// text and m_bSearching false; the tree is left as it is.
        /// </summary>
        private void ClearSearch()
        {
            ShowSearchImage();
            m_listBoxSearchResults.Items.Clear();
            SetHintText();
            m_bSearching = false;
        }

        /// <summary>
        /// Owner-draw handler for the results list; a negative index arrives when there is nothing
        /// to draw and is ignored.
        /// </summary>
        private void m_listBoxSearchResults_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }
            ListBox listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }

            e.DrawBackground();

            Object obj = listBox.Items[e.Index];
            if (obj == null) return;

            if (obj is SearchHistoryListBoxItem)
            {
                SearchHistoryListBoxItem searchHistoryListBoxItem = listBox.Items[e.Index] as SearchHistoryListBoxItem;

                if (searchHistoryListBoxItem == null) return;

                // A separator row gets a rule along the item's top edge, inset 5 pixels on each
                // side, and a 9-point dark gray caption; a normal row is drawn 8 pixels in, in the
                // item's fore color.
                if (searchHistoryListBoxItem.IsSeperate)
                {
                    int tagHeight = e.Bounds.Height;
                    e.Graphics.DrawLine(new System.Drawing.Pen(e.ForeColor), new Point(e.Bounds.Left + 5, e.Bounds.Top), new Point(e.Bounds.Right - 5, e.Bounds.Top));
                    Font tagFont = new Font(e.Font.FontFamily, 9);
                    e.Graphics.DrawString(searchHistoryListBoxItem.HistoryName, tagFont, Brushes.DarkGray, e.Bounds.X + 7, e.Bounds.Y);
                }
                else
                {
                    e.Graphics.DrawString(searchHistoryListBoxItem.HistoryName, e.Font, new SolidBrush(e.ForeColor), e.Bounds.X + 8, e.Bounds.Y);
                }

            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// KeyPress fires before the text box applies the key, so the text read here is the text as
        /// it was before this edit.
        /// </summary>
        private void m_TextBoxSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            //Trigger search Enter
            if (e.KeyChar == '\r')
            {
                // Enter runs the full search, including the history recording.
                RunSearch();
                return;
            }
            else if (e.KeyChar == '\b')
            {
                if (string.IsNullOrEmpty(m_TextBoxSearch.Text))
                {
                    return;
                }

                if (m_searchImageState == SearchBoxStatus.Clear)
                {
                    // Editing the query after a search turns the button back into a search button,
                    // so a click re-runs the search instead of clearing it.
                    ShowSearchImage();
                }
                // Leading blanks are ignored, so "a" or "  a" becomes empty or blank after this
                // backspace, and the tree is then restored to its saved state.
                if (1 == m_TextBoxSearch.Text.TrimStart().Length)
                {
                    LoadTreeviewState();
                }
            }
        }

        private void RunSearch()
        {
            ShowClearImage();
            SearchFiles();

            //History recording
            if (string.IsNullOrEmpty(m_TextBoxSearch.Text.Trim())) return;

            // Caps the history at five entries. When it is full, the oldest entry at the end is
            // dropped before the new one is inserted at index 0. The text is not compared with
            // existing entries, so a repeated search is stored again.
            if (m_searchHistorys.Count == 5)
            {
                if (m_searchHistorys.Count - 1 >= 0)
                {
                    m_searchHistorys.RemoveAt(m_searchHistorys.Count - 1);
                }
            }
            m_searchHistorys.Insert(0, m_TextBoxSearch.Text);
        }
        /// <summary>
        /// Save tree state before search
        /// </summary>
        /// <param name="root">The root node to begin with</param>
        private void SaveTreeviewState(TreeNode root)
        {
            // Walks the tree depth first and adds each expanded node that has children to
            // m_lastExpandedNodes. It also stores marks in the HasPlaceHolder extended property,
            // which the loaders later use to recreate placeholders.
            if (root == null || root.Nodes == null)
            {
                return;
            }

            // A childless "$$Folder" node is marked "0", so no placeholder is added back to it.
            if (root.Nodes.Count == 0 && (string.Compare(GetTypeFromNode(root), "$$Folder", StringComparison.Ordinal) == 0))
            {
                SetTreeNodeExtendedProperty(root, PrjMgrBaseUsrCtrl.HasPlaceHolder, "0");
            }

            if (root.Nodes.Count > 0)
            {
                //remember whether the node holds a placeholder
                if (IsPlaceholderNode(root.Nodes[0]))
                {
                    // A node whose first child is a placeholder is marked "1"; the loaders add a
                    // placeholder back to a childless node only when it carries this mark.
                    SetTreeNodeExtendedProperty(root, PrjMgrBaseUsrCtrl.HasPlaceHolder, "1");
                }

                if (root.IsExpanded)
                {
                    // Entries are only appended here and never cleared, so the list grows with
                    // every call.
                    m_lastExpandedNodes.Add(root);
                }

                foreach (TreeNode childNode in root.Nodes)
                {
                    SaveTreeviewState(childNode);
                }
            }

        }

        /// <summary>
        ///Load directory state of project manager from the history list
        /// </summary>
        private void LoadTreeviewState()
        {
            // Collapses the tree and then re-expands each node recorded by SaveTreeviewState. With
            // nothing recorded it returns before collapsing, so the tree and m_bSearching stay as
            // they are.
            if (m_treeView == null) return;

            if (m_lastExpandedNodes == null || m_lastExpandedNodes.Count <= 0)
            {
                return;
            }

            m_treeView.CollapseAll();
            m_bSearching = false;
            foreach (TreeNode node in m_lastExpandedNodes)
            {
                if (!node.IsExpanded)
                {
                    //restore placeholder
                    if (node.Nodes.Count == 0) //No child nodes
                    {
                        // A recorded node that has lost its children gets its placeholder back
                        // before Expand, because a node without children has nothing to expand.
                        if (string.Compare(GetTreeNodeExtendedProperty(node, PrjMgrBaseUsrCtrl.HasPlaceHolder), "1", StringComparison.Ordinal) == 0)
                        {
                            AddPlaceholderTreeNode(node);
                        }
                    }

                    node.Expand();
                }
            }

            // After expanding, a walk from the first root node restores placeholders on childless
            // descendants marked "1", so they show an expand glyph again.
            RestorePlaceholder(m_treeView.Nodes[0]);
        }

        /// <summary>
        /// Recurses only into expanded nodes, so collapsed branches keep whatever children they
        /// currently have.
        /// </summary>
        private void RestorePlaceholder(TreeNode root)
        {
            if (root == null || root.Nodes == null || root.Nodes.Count <= 0)
            {
                return;
            }

            if (root.Nodes.Count > 0)
            {
                foreach (TreeNode node in root.Nodes)
                {
                    if (node.Nodes.Count == 0) //No child nodes
                    {
                        if (string.Compare(GetTreeNodeExtendedProperty(node, PrjMgrBaseUsrCtrl.HasPlaceHolder), "1", StringComparison.Ordinal) == 0)
                        {
                            AddPlaceholderTreeNode(node);
                        }
                    }

                    if (node.IsExpanded)
                    {
                        RestorePlaceholder(node);
                    }
                }
            }
        }

        protected internal static void RemovePlaceholderNode(TreeNode node)
        {
            // The node is cleared only when a placeholder is its sole child, so real children are
            // never removed.
            if (node.Nodes.Count == 1 && IsPlaceholderNode(node.Nodes[0]))
            {
                node.Nodes.Clear();
            }
        }

        /// <summary>
        /// A node is custom-painted only when four things hold: the tree is visible, the button is
        /// in clear mode, the node is a "$$File" node, and its text matches the box text.
        /// </summary>
        private bool DoesNeedRedrawNode(DrawTreeNodeEventArgs e)
        {
            bool result = false;

            if (!e.Node.TreeView.Visible) return result;

            if (GetSearchBoxStatus() == SearchBoxStatus.Clear && string.CompareOrdinal(GetTypeFromNode(e.Node), "$$File") == 0 &&
                PrjMgrBaseUsrCtrl.DoesMatch(m_TextBoxSearch.Text, e.Node.Text))
            {
                result = true;
            }
            return result;
        }

        private void DrawSearchResultNode(DrawTreeNodeEventArgs e)
        {
            // A focused tree draws selected nodes with the system highlight colors. An unfocused
            // tree draws them in ActiveCaptionText on ControlLightLight. Unselected nodes keep the
            // tree's own colors.
            bool isSelect = m_treeView.SelectedNodes.Contains(e.Node);

            Color foreColor = SystemColors.InactiveCaptionText;
            Color backColor = m_treeView.BackColor;

            if (m_treeView.Focused)
            {
                foreColor = isSelect ? SystemColors.HighlightText : m_treeView.ForeColor;
                backColor = isSelect ? SystemColors.Highlight : m_treeView.BackColor;
            }
            else
            {
                foreColor = isSelect ? SystemColors.ActiveCaptionText : m_treeView.ForeColor;
                backColor = isSelect ? SystemColors.ControlLightLight : m_treeView.BackColor;
            }

            Font font = e.Node.TreeView.Font;
            //set flags
            TextFormatFlags flags = TextFormatFlags.NoPadding;
            //get node text size - normal font size
            Size stringSize = new Size(e.Node.Bounds.Width, e.Node.Bounds.Height - 1);

            Size textSize = TextRenderer.MeasureText(e.Node.Text, font, stringSize, flags);
            // The background is filled only as wide as the measured text and one pixel short of
            // the node height.
            Rectangle itemBounds = new Rectangle(e.Node.Bounds.X, e.Node.Bounds.Y, textSize.Width, e.Node.Bounds.Height - 1);

            using (Brush brush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(brush, itemBounds);
            }

            string matchResult = GetTreeNodeExtendedProperty(e.Node, DwgForSearch);

            // Only a node whose DwgForSearch extended property holds the DwgForSearch value gets
            // the highlight, and default drawing is turned off for it. For any other node,
            // DrawDefault keeps the value the caller set.
            if (!string.IsNullOrEmpty(matchResult) && string.Compare(matchResult, DwgForSearch, StringComparison.OrdinalIgnoreCase) == 0)
            {
                HighlightSearchItem(e.Node.Text, e.Graphics, e.Node.TreeView.Font, new SolidBrush(foreColor), e.Node.Bounds.Left, e.Node.Bounds.Top);
                e.DrawDefault = false;
            }
        }

        /// <summary>
        /// Draws the node text in three pieces: the part before the match, the matched part in
        /// black on a white fill, and the rest. Each piece is placed where its character range
        /// measured, so together they line up as one string.
        /// </summary>
        private void HighlightSearchItem(string nodeText, Graphics graphics, Font font, Brush foreColor, int dwgNameX, int dwgNameY)
        {
            // Uses the trimmed box text, so leading or trailing spaces in the query do not change
            // the highlight.
            string pattern = m_TextBoxSearch.Text.Trim();
            Match match = GetMatch(pattern, nodeText);

            if (!match.Success)
            {
                graphics.DrawString(nodeText, font, foreColor, dwgNameX, dwgNameY);
                return;
            }
            string value = match.Value;

            // A zero-length match, such as one from the query "*", leaves nothing to highlight, so
            // the whole text is drawn plainly.
            if (string.IsNullOrEmpty(value))
            {
                graphics.DrawString(nodeText, font, foreColor, dwgNameX, dwgNameY);
                return;
            }
            else
            {
                // Finds the match text again with a lowercase ordinal search and uses its first
                // occurrence. For "ab*cd" against "abxcd" the match is the whole string, so the
                // prefix and postfix are empty.
                int valueStart = nodeText.ToLower().IndexOf(value.ToLower(), StringComparison.Ordinal);

                if (valueStart < 0) return; //not occured

                string prefix = nodeText.Substring(0, valueStart);
                string searchedValue = nodeText.Substring(valueStart, value.Length);
                string postfix = nodeText.Substring(valueStart + value.Length);

                SizeF stringSize = graphics.MeasureString(nodeText, font);
                RectangleF layoutRect = new RectangleF(dwgNameX, dwgNameY, stringSize.Width, stringSize.Height);

                //Measure each of the ranges and change the i variable values
                //to do the highlight drawing in different locations.
                CharacterRange[] characterRanges =
                      { new CharacterRange(0, valueStart), 
                        new CharacterRange(valueStart, value.Length), 
                        new CharacterRange(valueStart + value.Length, nodeText.Length - valueStart- value.Length)};

                // All three ranges are measured in one call against the whole string in
                // typographic format, so each piece's offset matches how the full text would be
                // laid out.
                StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
                stringFormat.SetMeasurableCharacterRanges(characterRanges);

                Region[] stringRegions = graphics.MeasureCharacterRanges(nodeText, font, layoutRect, stringFormat);
                RectangleF measureRect = stringRegions[0].GetBounds(graphics);

                graphics.DrawString(prefix, font, foreColor, dwgNameX, dwgNameY, stringFormat);

                measureRect = stringRegions[1].GetBounds(graphics);
                graphics.FillRegion(Brushes.White, stringRegions[1]);
                graphics.DrawString(searchedValue, font, Brushes.Black, measureRect.Left, measureRect.Top, stringFormat);

                measureRect = stringRegions[2].GetBounds(graphics);
                graphics.DrawString(postfix, font, foreColor, measureRect.Left, measureRect.Top, stringFormat);
            }
        }
        #endregion

        /// <summary>
        /// Picking a history row puts its text in the box and calls SearchFiles directly instead of
        /// RunSearch, so the history order and the button image stay unchanged; picking the
        /// separator row does nothing.
        /// </summary>
        private void m_listBoxSearchResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_listBoxSearchResults.SelectedItem == null) return;

            if (m_listBoxSearchResults.SelectedItem is SearchHistoryListBoxItem)
            {
                SearchHistoryListBoxItem searchHistoryListBoxItem = m_listBoxSearchResults.SelectedItem as SearchHistoryListBoxItem;
                if (searchHistoryListBoxItem == null) return;

                //Disable selecting the seperate line
                if(searchHistoryListBoxItem.IsSeperate) return;

                m_TextBoxSearch.Text = searchHistoryListBoxItem.HistoryName;
                SearchFiles();
            }
        }

        private void m_TextBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape restores the saved tree first and then resets the box; suppressing the key
            // keeps the text box from handling it further.
            if (e.KeyCode == Keys.Escape)
            {
                LoadTreeviewState();
                ClearSearch();
                e.SuppressKeyPress = true;
            }
        }

        #region Delte methods
        /// <summary>
        /// When the vault is enabled the bin is the project's recycle-bin folder URL; otherwise it
        /// is the local folder.
        /// </summary>
        internal string GetRecycleBinPath(bool bVaultEnabled)
        {
            if (bVaultEnabled)
            {
                return GetProjectRecycleBinFolderUrl();
            }
            else
            {
                return GetLocalRecycleBin();
            }
        }

        /// <summary>
        /// Returns null when the current project has no folder path or its folder is missing.
        /// Otherwise it returns the ProjectRecycleBin subfolder and creates it on first use.
        /// </summary>
        internal string GetLocalRecycleBin()
        {
            string projectLocalDataFolder = PlantInstance.PlantApplication.CurrentProject.ProjectFolderPath;
            if ( string.IsNullOrEmpty(projectLocalDataFolder) || !Directory.Exists(projectLocalDataFolder))
            {
                return null;
            }

            string localRecycleBin = Path.Combine(projectLocalDataFolder, ProjectRecycleBin);

            if (!Directory.Exists(localRecycleBin))
            {
                Directory.CreateDirectory(localRecycleBin);
            }
            return localRecycleBin;
        }

        private void RemoveLocalCache(PnPProjectFile[] pfiles)
        {
            foreach (PnPProjectFile pfile in pfiles)
            {
                // Each file is handled on its own, and any failure is swallowed so the remaining
                // files are still deleted. Attributes are reset to Normal first, since a read-only
                // file cannot be deleted. For PidDrawing items the sibling ".pspc" file with the
                // same base name is deleted too.
                try
                {
                    string sfile = pfile.ResolvedFilePath;
                    if (System.IO.File.Exists(sfile))
                    {
                        System.IO.File.SetAttributes(sfile, FileAttributes.Normal);
                        System.IO.File.Delete(sfile);
                    }
                    if (pfile.ItemType == PnPProjectItemType.PidDrawing)
                    {
                        string sNoteCloud = Path.Combine(Path.GetDirectoryName(sfile),
                                                        Path.GetFileNameWithoutExtension(sfile) + ".pspc");
                        if (System.IO.File.Exists(sNoteCloud))
                        {
                            System.IO.File.SetAttributes(sNoteCloud, FileAttributes.Normal);
                            System.IO.File.Delete(sNoteCloud);
                        }
                    }
                }
                catch { }
            }
        }

        public void RemoveFileToRecycleBin(List<PnPProjectFile> pfiles)
        {
            if (pfiles == null || pfiles.Count <= 0) return;

            string recycleBinPath = string.Empty;
            using (CursorOverride cur = new CursorOverride(this, Cursors.WaitCursor))
            {

                // The path starts out empty, so every batch goes to the local bin. When that
                // lookup returns null, the per-file overload rejects the path and every file stays
                // where it is.
                if (string.IsNullOrEmpty(recycleBinPath))
                {
                    recycleBinPath = GetLocalRecycleBin();
                }

                foreach (PnPProjectFile pfile in pfiles)
                {
                    RemoveFileToRecycleBin(pfile, recycleBinPath);
                }
            }
        }

        protected internal string RemoveFileToRecycleBin(PnPProjectFile pfile, string recyclebinPath)
        {
            // Returns null for a null file, a missing bin folder or an unresolved path, and an
            // empty string when the file is not on disk. Otherwise it returns the destination
            // path, even if a later step threw, because exceptions are swallowed.
            if (pfile == null || !System.IO.Directory.Exists(recyclebinPath)) return null;

            string sfile = pfile.ResolvedFilePath;

            if (sfile == null)
            {
                return null;
            }

            string extTwoDMS = System.IO.Path.GetExtension(sfile);

            string destFileName = string.Empty;

            if (System.IO.File.Exists(sfile))
            {
                try
                {
                    DateTime dtNow = DateTime.UtcNow;
                    // Builds names of the form "<base>_<user>_<yyMMdd_hhmmss><ext>" from UTC time
                    // on a 12-hour clock, so "Pump.dwg" becomes
                    // "Pump_<user>_<yyMMdd>_<hhmmss>.dwg".
                    string sdateTime = string.Format("_{0}_{1}", Environment.UserName, dtNow.ToString("yyMMdd_hhmmss"));
                    string filePathWithTimestamp = string.Format("{0}{1}", System.IO.Path.GetFileNameWithoutExtension(sfile), sdateTime);
                    string fileNameWithTimeStamp = string.Format("{0}{1}", filePathWithTimestamp, extTwoDMS);
                    destFileName = Path.Combine(recyclebinPath, fileNameWithTimeStamp);

                    int i = 1;
                    // When that name is taken, "-1", "-2" and so on are appended after the stamp
                    // until a free name is found, for example "Pump_<user>_<stamp>-1.dwg".
                    while (System.IO.File.Exists(destFileName))
                    {
                        string sCopyNameWithIndex = string.Format("{0}-{1}{2}", filePathWithTimestamp, i.ToString(), extTwoDMS);
                        destFileName = Path.Combine(recyclebinPath, sCopyNameWithIndex);
                        i = i + 1;
                    }

                    // The copy comes before the delete, so a failed copy leaves the original file
                    // in place.
                    System.IO.File.Copy(sfile, destFileName, true);

                    //remove the file now.
                    System.IO.File.SetAttributes(sfile, System.IO.FileAttributes.Normal);
                    System.IO.File.Delete(sfile);

                    //move the note cloud file of the drawing to the recycle bin as well.
                    if (pfile.ItemType == PnPProjectItemType.PidDrawing)
                    {
                        string sNoteCloudFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sfile),
                                                            System.IO.Path.GetFileNameWithoutExtension(sfile) + ".pspc");

                        // The note cloud takes the destination file's base name, including any
                        // index suffix, so it pairs with the moved drawing in the bin.
                        string sNoteCloudName = string.Format("{0}{1}",
                                                            System.IO.Path.GetFileNameWithoutExtension(destFileName),
                                                            ".pspc");

                        string sNoteCloudDestFile = System.IO.Path.Combine(recyclebinPath, sNoteCloudName);

                        // When the drawing has no note cloud this copy throws, and the catch below
                        // absorbs it after the drawing itself has already moved.
                        System.IO.File.Copy(sNoteCloudFile, sNoteCloudDestFile, true);

                        System.IO.File.SetAttributes(sNoteCloudFile, System.IO.FileAttributes.Normal);
                        System.IO.File.Delete(sNoteCloudFile);
                    }
                }
                catch (Exception)
                {
                }
            }
            return destFileName;
        }
        #endregion

        /// <summary>
        /// Update the project name
        /// </summary>
        /// <param name="name">The new project name</param>
        internal void UpdateProjectName(string name)
        {
            // The first root node is the project node. It is renamed only when the name differs
            // ordinally, and the new name is also stored in its "ProjectName" extended property.
            if (m_treeView != null && m_treeView.Nodes.Count > 0)
            {
                TreeNode n = m_treeView.Nodes[0];

                if (string.Compare(name, n.Text, StringComparison.Ordinal) != 0)
                {
                    n.Text = name;
                    SetTreeNodeExtendedProperty(n, "ProjectName", name);

                    // When an MRU list exists, AddToMRU is called with m_sPlantPrjXmlFileName and
                    // the current project so that the entry is refreshed.
                    if (MRU != null)
                    {
                        // update MRU
                        AddToMRU(m_sPlantPrjXmlFileName, PlantInstance.PlantApplication.CurrentProject);
                    }
                }
            }
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // ReleaseResources runs only on explicit disposal and only when components is
            // non-null.
            if (disposing && (components != null))
            {
                components.Dispose();
                ReleaseResources();
            }
            base.Dispose(disposing);
        }
    }
}
