/*
 * Builds the themed icon set for the project tree and owner-draws its nodes, and also toggles the
 * search box above the tree. LoadImages rebuilds the tree's ImageList in place for the current
 * light or dark theme. It then calls UpdateStateImages, so that step always sees the rebuilt list.
 * The DrawNode handler sends non-vault projects through instance helpers that draw lines, an icon
 * and search highlighting. Vault projects go through the static DrawTreeNode chain of lines,
 * plus/minus, icons and then text. The plus/minus bitmaps, their scaled width and the node font
 * live in static fields, so every instance shares them once they are built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {

        #region Tree UI
        /// <summary>
        /// Reads the theme once and fills the tree's image list from that theme's resource set, so
        /// every icon in the list matches one theme. It can be called again after a theme change to
        /// swap the whole set in place.
        /// </summary>
        internal void LoadImages()
        {
            bool isDarkTheme = IsDarkTheme();
            UpdateDropDownButtonImages(isDarkTheme);

            // The ImageList is created only on the first call; later calls refill the same list,
            // so the tree keeps its existing reference.
            if (m_treeView.ImageList == null)
                m_treeView.ImageList = new ImageList();

            ImageList imglist = m_treeView.ImageList;
            // Without this clear, a second call would append a second full set behind the first,
            // and the old theme's entries would sit ahead of the new ones.
            imglist.Images.Clear();
            // Set before any image is added, so images are stored at 32 bits per pixel and keep
            // their alpha channel.
            imglist.ColorDepth = ColorDepth.Depth32Bit;

            // The state image collection is emptied here, and the call at the end of the method
            // runs only after the main list has been rebuilt.
            if (m_stateImages.Count > 0)
                m_stateImages.Clear();

            // Both branches register the same keys in the same order, only the resource names
            // differ. Index and key lookups therefore resolve to the same slot in either theme.
            // Any new key must be added to both branches at the same position.
            if (isDarkTheme)
            {
                //ACADDWG,PNID,PROJMGR
                imglist.Images.Add("acaddwg", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_FILE16"));
                imglist.Images.Add("proj_mgr", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PROJ_MGR16"));
                imglist.Images.Add("files_grouping", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FILES_GROUPING_16"));
                imglist.Images.Add("subNode_folder", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SUBNODE_EQUIPMENT_INST_16"));
                imglist.Images.Add("DWG_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_MISSING_16"));
                imglist.Images.Add("acaddwglocked", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_LOCKED_16"));
                imglist.Images.Add("xrefFileIcon", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_XREFFILEICON_16"));
                imglist.Images.Add("prjXrefFileIcon", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PRJXREFFILEICON_16"));
                imglist.Images.Add("PrjXrefFileLocked", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PRJXREFFILELOCKED_16"));
                imglist.Images.Add("XrefFileLocked", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_XREFFILELOCKED_16"));
                imglist.Images.Add("Xref_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_XREF_MISSING_16"));
                imglist.Images.Add("iso-linenumber", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ISO_LINENUMBER_16"));
                imglist.Images.Add("iso-linenumber-locked", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ISO_LINENUMBER_LOCKED_16"));
                imglist.Images.Add("folder_closed_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FOLDER_CLOSED_16"));
                imglist.Images.Add("folder_opened_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FOLDER_OPENED_16"));
                imglist.Images.Add("isoDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ISOMETRICDWGS_NODE_16"));
                imglist.Images.Add("orthoDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHOGRAPHICDWGS_NODE_16"));
                imglist.Images.Add("pidDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DARK_PID_DRAWING_16"));
                imglist.Images.Add("Plant3dDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PIPING_DRAWING_16"));
                imglist.Images.Add("projectMgr_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PROJECTMANAGER_16"));
                imglist.Images.Add("misc_file_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_MISC_MISSING_16"));
                // This is the only entry taken from the system Question icon rather than a themed
                // resource, and it is the same in both themes.
                imglist.Images.Add("misc_file_no_extension", System.Drawing.SystemIcons.Question);

                imglist.Images.Add("ortho_top_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_TOP_VIEW_16"));
                imglist.Images.Add("ortho_bottom_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_BOTTOM_VIEW_16"));
                imglist.Images.Add("ortho_left_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_LEFT_VIEW_16"));
                imglist.Images.Add("ortho_right_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_RIGHT_VIEW_16"));
                imglist.Images.Add("ortho_front_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_FRONT_VIEW_16"));
                imglist.Images.Add("ortho_back_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_BACK_VIEW_16"));
                imglist.Images.Add("ortho_nw_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_NW_VIEW_16"));
                imglist.Images.Add("ortho_ne_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_NE_VIEW_16"));
                imglist.Images.Add("ortho_sw_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_SW_VIEW_16"));
                imglist.Images.Add("ortho_se_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_SE_VIEW_16"));
                imglist.Images.Add("ortho_current_view", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_CURRENT_VIEW_16"));

                // These keys are spelled with "hightlight", and any lookup must use exactly that
                // spelling to find them.
                imglist.Images.Add("ortho_top_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_TOP_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_bottom_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_BOTTOM_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_left_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_LEFT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_right_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_RIGHT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_front_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_FRONT_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_back_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_BACK_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_nw_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_NW_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_ne_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_NE_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_sw_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_SW_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_se_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_SE_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_current_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ORTHO_CURRENT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_dwg_update", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_UPDATE_ORTHO_16"));

                imglist.Images.Add("pipe_specs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PIPE_SPECS_NODE_16"));
                imglist.Images.Add("spec_node", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SPEC_FILE_NODE_16"));
                imglist.Images.Add("spec_file_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SPEC_MISSING16"));
                imglist.Images.Add("vault_project_online", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_PROJECT_ONLINE_16"));
                imglist.Images.Add("vault_project_offline", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_PROJECT_OFFLINE_16"));
                imglist.Images.Add("vault_project_settings_changed", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_PROJECT_SETTINGS_CHANGED_16"));

                imglist.Images.Add("a360_project_online", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_ONLINE_DARK_16"));
                imglist.Images.Add("a360_project_offline", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_OFFLINE_DARK_16"));
                imglist.Images.Add("a360_project_settings_changed", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_SETTINGS_CHANGED_DARK_16"));
            }
            else
            {
                //ACADDWG,PNID,PROJMGR
                imglist.Images.Add("acaddwg", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16"));
                imglist.Images.Add("proj_mgr", HiPPiUtils.GetBitmap("RCDATA_ICO_PROJ_MGR_16"));
                imglist.Images.Add("files_grouping", HiPPiUtils.GetBitmap("RCDATA_ICO_FILES_GROUPING_16"));
                imglist.Images.Add("subNode_folder", HiPPiUtils.GetBitmap("RCDATA_ICO_SUBNODE_EQUIPMENT_INST_16"));
                imglist.Images.Add("DWG_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_MISSING_16"));
                imglist.Images.Add("acaddwglocked", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_LOCKED_16"));
                imglist.Images.Add("xrefFileIcon", HiPPiUtils.GetBitmap("RCDATA_ICO_XREFFILEICON_16"));
                imglist.Images.Add("prjXrefFileIcon", HiPPiUtils.GetBitmap("RCDATA_ICO_PRJXREFFILEICON_16"));
                imglist.Images.Add("PrjXrefFileLocked", HiPPiUtils.GetBitmap("RCDATA_ICO_PRJXREFFILELOCKED_16"));
                imglist.Images.Add("XrefFileLocked", HiPPiUtils.GetBitmap("RCDATA_ICO_XREFFILELOCKED_16"));
                imglist.Images.Add("Xref_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_XREF_MISSING_16"));
                imglist.Images.Add("iso-linenumber", HiPPiUtils.GetBitmap("RCDATA_ICO_ISO_LINENUMBER_16"));
                imglist.Images.Add("iso-linenumber-locked", HiPPiUtils.GetBitmap("RCDATA_ICO_ISO_LINENUMBER_LOCKED_16"));
                imglist.Images.Add("folder_closed_node", HiPPiUtils.GetBitmap("RCDATA_ICO_FOLDER_CLOSED_16"));
                imglist.Images.Add("folder_opened_node", HiPPiUtils.GetBitmap("RCDATA_ICO_FOLDER_OPENED_16"));
                imglist.Images.Add("isoDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_ISOMETRICDWGS_NODE_16"));
                imglist.Images.Add("orthoDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHOGRAPHICDWGS_NODE_16"));
                imglist.Images.Add("pidDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_PID_DRAWING_16"));
                imglist.Images.Add("Plant3dDwgs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_PIPING_DRAWING_16"));
                imglist.Images.Add("projectMgr_node", HiPPiUtils.GetBitmap("RCDATA_ICO_PROJECTMANAGER_16"));
                imglist.Images.Add("misc_file_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_MISC_MISSING_16"));
                imglist.Images.Add("misc_file_no_extension", System.Drawing.SystemIcons.Question);

                imglist.Images.Add("ortho_top_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_TOP_VIEW_16"));
                imglist.Images.Add("ortho_bottom_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_BOTTOM_VIEW_16"));
                imglist.Images.Add("ortho_left_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_LEFT_VIEW_16"));
                imglist.Images.Add("ortho_right_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_RIGHT_VIEW_16"));
                imglist.Images.Add("ortho_front_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_FRONT_VIEW_16"));
                imglist.Images.Add("ortho_back_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_BACK_VIEW_16"));
                imglist.Images.Add("ortho_nw_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_NW_VIEW_16"));
                imglist.Images.Add("ortho_ne_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_NE_VIEW_16"));
                imglist.Images.Add("ortho_sw_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_SW_VIEW_16"));
                imglist.Images.Add("ortho_se_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_SE_VIEW_16"));
                imglist.Images.Add("ortho_current_view", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_CURRENT_VIEW_16"));

                imglist.Images.Add("ortho_top_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_TOP_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_bottom_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_BOTTOM_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_left_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_LEFT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_right_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_RIGHT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_front_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_FRONT_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_back_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_BACK_VIEW_HIGHLIGHTED_16"));
                imglist.Images.Add("ortho_nw_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_NW_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_ne_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_NE_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_sw_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_SW_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_se_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_SE_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_current_view_hightlight", HiPPiUtils.GetBitmap("RCDATA_ICO_ORTHO_CURRENT_VIEW_HIGHLIGHT_16"));
                imglist.Images.Add("ortho_dwg_update", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_UPDATE_ORTHO_16"));

                imglist.Images.Add("pipe_specs_node", HiPPiUtils.GetBitmap("RCDATA_ICO_PIPE_SPECS_NODE_16"));
                imglist.Images.Add("spec_node", HiPPiUtils.GetBitmap("RCDATA_ICO_SPEC_FILE_NODE_16"));
                imglist.Images.Add("spec_file_missing", HiPPiUtils.GetBitmap("RCDATA_ICO_SPEC_MISSING16"));
                imglist.Images.Add("vault_project_online", HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_PROJECT_ONLINE_16"));
                imglist.Images.Add("vault_project_offline", HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_PROJECT_OFFLINE_16"));
                imglist.Images.Add("vault_project_settings_changed", HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_PROJECT_SETTINGS_CHANGED_16"));

                imglist.Images.Add("a360_project_online", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_ONLINE_LIGHT_16"));
                imglist.Images.Add("a360_project_offline", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_OFFLINE_LIGHT_16"));
                imglist.Images.Add("a360_project_settings_changed", HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_SETTINGS_CHANGED_LIGHT_16"));
            }
  
            // Runs last, after the main list has been refilled for the chosen theme.
            UpdateStateImages();
        }

        internal static bool IsDarkTheme()
        {
            // The ColorTheme value is unboxed straight to short, so it must come back boxed as a
            // short or the cast throws. A value of 0 is treated as the dark theme, and any other
            // value as light.
            return (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ColorTheme") == 0;
        }

        #endregion

        #region static HelperFunctions

        /// <summary>
        /// Flips the search text box, the search button and the hide flag together, then moves the
        /// tree by the text box height to make or reclaim room. Because each flip only inverts the
        /// current value, the three stay in step only if they were in step before the call.
        /// </summary>
        internal void HideShowSearchTextBox()
        {
            m_TextBoxSearch.Visible = !m_TextBoxSearch.Visible; //TOGGLE
            m_btnSearch.Visible = !m_btnSearch.Visible;         //TOGGLE
            m_bIsTextSearchHide = !m_bIsTextSearchHide;         //TOGGLE


            // Example: the tree is at Y=30 and the text box is 20 high. Showing the box moves the
            // tree to Y=50, and hiding it moves the tree back to Y=30.
            Point point = m_treeView.Location;
            int shiftTreeView_Y;
            if (m_TextBoxSearch.Visible)
                shiftTreeView_Y = point.Y + m_TextBoxSearch.Height;
            else
                shiftTreeView_Y = point.Y - m_TextBoxSearch.Height;

            m_treeView.Location = new Point(point.X, shiftTreeView_Y);
        }

        /// <summary>
        /// Sets only the button and leaves the text box and the hide flag alone. A later
        /// HideShowSearchTextBox flips the button from whatever value was set here.
        /// </summary>
        public void setSearchButtonVisible(bool bVisible)
        {
            m_btnSearch.Visible = bVisible;
            return;
        }

        #endregion static

        /// <summary>
        /// Owner-draw handler for the tree. Non-vault projects use the instance helpers here, or
        /// fall back to default drawing when DoesNeedRedrawNode says no custom drawing is needed.
        /// Vault projects are drawn entirely by the static DrawTreeNode.
        /// </summary>
        private void m_treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Guards against paint events with no node, or events that arrive while the tree is
            // empty.
            if (e.Node == null || m_treeView.Nodes.Count == 0)
                return;

            ///PnIDs are not vault based, so use default drawing
            if (IsProjectVaultBased() == false)
            {

                //Check if drawing is needed
                if (DoesNeedRedrawNode(e))
                {
                    DrawNodeLines(e);

                    //NOTE: This is required here to get around the scenario when nodes are 
                    //      created dynamically and the EnsureVisible() method is called 3 nodes 
                    //      deep, the nodes bounds are not initialized, indent is 0 because the nodes
                    //      haven't realized their places in the tree view yet.
                    int indent = -1;
                    // Example: Level 2, Indent 19 and a margin of 3 on each side (Size.Width 6)
                    // give 38 + 3 - 2 + 19 = 58. When the bounds are empty, -1 is passed instead.
                    if (e.Node.Bounds.IsEmpty == false)
                        indent = (e.Node.Level * m_treeView.Indent) + m_treeView.Margin.Size.Width / 2 - 2 + m_treeView.Indent;
                    // The icon is drawn after the lines, so it sits on top of them.
                    DrawIcon(e, GetNodeIcon(e), indent);

                    // Drawn last, so any search highlighting lands over the lines and the icon.
                    DrawSearchResultNode(e);
                }
                else
                    e.DrawDefault = true;

                return;
            }

            //code below only applies to Vault based projects
            DrawTreeNode(m_treeView, e);
        }

        /// <summary>
        /// Full custom paint for one node. It takes the tree as a parameter and uses only static
        /// fields, so it works for any TreeView passed in. The icons are drawn before the text
        /// because DrawNodeIcons returns the value that DrawNodeText is given.
        /// </summary>
        internal static void DrawTreeNode(System.Windows.Forms.TreeView treeView, System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            if (treeView == null)
                return;

            if (e.Node == null || treeView.Nodes.Count == 0)
                return;

            // Turns off default painting, so the control does not draw over the custom lines,
            // glyph, icons and text.
            e.DrawDefault = false;

            DrawNodeLines(treeView, e);
            DrawPlusMinus(treeView, e);

            DrawNodeText(treeView, e, DrawNodeIcons(treeView, e));
        }

        #region Plus/Minus
        /// <summary>
        /// Returns a cached, DPI-scaled plus or minus bitmap, building it on first use. After
        /// scaling it stores the bitmap in m_Plus or m_Minus and calls itself once, and that call
        /// returns the cached copy. The cache is static, so every instance and every tree shares
        /// the same two bitmaps.
        /// </summary>
        private static Bitmap GetPlusOrMinusBitmap(bool bPlus)
        {
            Bitmap minusOrPlus = null;
            if (bPlus == true)
            {
                if (m_Plus != null)
                    return m_Plus;

                minusOrPlus = LocalResources.Plus;
            }
            else
            {
                if (m_Minus != null)
                    return m_Minus;

                minusOrPlus = LocalResources.Minus;
            }

            // If the resource is missing, null is returned and nothing is cached, so each later
            // call tries the resource again.
            if (minusOrPlus == null)
                return null;

            // The same scaled width is used for both height and width, so the glyph is drawn as a
            // p by p square.
            int p = GetMinusWidth();

            Bitmap scaledMinusOrPlus = new Bitmap(p, p);

            using (var graphics = Graphics.FromImage(scaledMinusOrPlus))
            {
                // Stretches the source resource into the square target, whatever the resource's
                // own size is.
                graphics.DrawImage(minusOrPlus, 0, 0, p, p);
            }

            if (bPlus == true)
                m_Plus = scaledMinusOrPlus;
            else
                m_Minus = scaledMinusOrPlus;

            // The recursion ends after one level, because the matching cache field was just set
            // above.
            return GetPlusOrMinusBitmap(bPlus);
        }

        /// <summary>
        /// Draws the plus signs within the nodes to indicate that more sub nodes are availabe for display.
        /// </summary>
        private void DrawPlusMinus(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            // Instance form that passes the control's own tree to the static overload.
            DrawPlusMinus(m_treeView, e);
        }

        /// <summary>
        /// Draws the expand glyph only for nodes that have children. It expects e.Node to be
        /// non-null, which DrawTreeNode checks before calling it.
        /// </summary>
        private static void DrawPlusMinus(System.Windows.Forms.TreeView treeView, System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            if (treeView == null || e.Node.Nodes.Count == 0)
                return;

            // A node whose extended property "PlusMinus" is exactly "FALSE" gets no glyph. Any
            // other value, or no value, lets the glyph be drawn.
            string plusMinus = GetTreeNodeExtendedProperty(e.Node, "PlusMinus");
            if (!string.IsNullOrEmpty(plusMinus) && plusMinus == "FALSE")
                return;

            // Sets the glyph's right edge one indent past the node's level, at (Level + 1) *
            // Indent. A collapsed node gets the plus glyph and an expanded node gets the minus.
            int x = e.Node.Level * treeView.Indent + treeView.Indent;

            //Draw the Plus Buttons
            Bitmap plusMinus2 = GetPlusOrMinusBitmap(!e.Node.IsExpanded);
            // Example: Level 1 and Indent 19 give x = 38. A 12-pixel glyph is then drawn at X = 38
            // - 12 - 2 = 24. With Bounds.Y = 40 and Height = 20, it is drawn at Y = 40 + 10 - 6 -
            // 1 = 43, which centres it vertically with a 1-pixel lift.
            if (plusMinus2 != null)
                e.Graphics.DrawImage(plusMinus2, x - plusMinus2.Width - 2, e.Bounds.Y + (e.Bounds.Height / 2) - (plusMinus2.Height / 2) - 1);
        }
        #endregion

        #region Draw Node Methods
        /// <summary>
        /// Ignores its argument and returns the one static font, so every node drawn through it
        /// shares that font.
        /// </summary>
        private static System.Drawing.Font GetNodeFont(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            return m_nodeFont;
        }

        private void DrawNodeLines(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            // Instance form that passes the control's own tree to the static overload.
            DrawNodeLines(m_treeView, e);
        }
        private static void DrawNodeLines(System.Windows.Forms.TreeView treeView, System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            // Nodes with empty bounds have not been placed in the tree yet, so no lines are drawn
            // for them.
            if (treeView == null || e.Node.Bounds.IsEmpty)
                return;

            // The vertical line is drawn before the horizontal one, so the horizontal stub is
            // painted over the vertical connector where they meet.
            DrawNodeLineVertical(treeView, e);
            DrawNodeLineHorizontal(treeView, e);
        }

        /// <summary>
        /// scale size 8 by HiPPiUtils.GetMonitorDpiYScale so the minus will be bigger when the high dpi setting is on.
        /// </summary>
        private static int GetMinusWidth()
        {
            // A value of 0 marks the width as not yet computed. The scaled width is worked out on
            // first use and then reused for the life of the process, so later DPI changes do not
            // alter it.
            if (minusWidthScaled == 0)
            {
                double yScale = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
                // Example: if minusWidth is 8 and the scale is 1.5, the result is 12.
                // Convert.ToInt32 rounds halves to even, so 10.5 would become 10.
                minusWidthScaled = Convert.ToInt32(minusWidth * yScale);
            }

            return minusWidthScaled;
        }
        private void DrawNodeLineVertical(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            // Instance form that passes the control's own tree to the static overload.
            DrawNodeLineVertical(m_treeView, e);
        }
        #endregion
    }
}
