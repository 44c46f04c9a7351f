/*
 * Runs a modal dialog in which the user picks a target for a source off-page connector, then links
 * the two. A tree of the PnId project's drawings is built first; selecting a node passes that
 * node's drawing row ids to a grid helper, which fills the grid with candidate rows, while a
 * preview helper shows either the chosen row or the first drawing. OK is enabled only when the
 * source row and the selected grid row are connectable; clicking it stores both rows, and the
 * caller must then call Connect, which links them and fills blank source properties from the
 * target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Specialized;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;

using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class CreateConnectionDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Created in Load once the grid exists; until then PreviewOPC and PreviewDWG return
        /// without doing anything.
        /// </summary>
        private OPCPreviewHelper m_OPCPreviewHelper;
        /// <summary>
        /// Rebuilt by RefreshPrjView and again in Load; it supplies the source row and fills
        /// OPCDataGridView for the current drawing ids.
        /// </summary>
        private OPCConnectionUIGrid m_gridViewHelper;
        /// <summary>
        /// Row id of the source connector, handed to every grid helper this dialog creates so each
        /// one can return the same source row.
        /// </summary>
        private int m_idOPCSource;

        private OffpageConnectionManager m_opcManager = null;
        private OPCViewModel m_opcViewModel = null;
        private DataLinksManager m_dlm = null;
        private LineGroupManager m_lgm = null;

        /// <summary>
        /// Static, so each new dialog overwrites the set for all instances; names in it are skipped
        /// when Connect copies target values into blank source properties.
        /// </summary>
        private static StringCollection m_invalidProperties;

        /// <summary>
        /// Stays -1 unless OK accepts a source that has a non-empty To or From property, in which
        /// case it holds the target's drawing row id.
        /// </summary>
        public int OpenDwg { get; set; } = -1;

        public CreateConnectionDlg(int opcSourceRowId, DataLinksManager dlm, LineGroupManager lgm, OffpageConnectionManager opcMgr)
        {
            InitializeComponent();

            m_idOPCSource = opcSourceRowId;
            m_opcManager = opcMgr;
            m_dlm = dlm;
            m_lgm = lgm;

            // Both the view model and the invalid-name set must exist before Load, which passes
            // the view model to each grid helper it builds.
            m_opcViewModel = new OPCViewModel(dlm, lgm, m_opcManager);
            m_invalidProperties = OPCPropertyMismatch.GetPropertyNamesNoCheck();

            UpdateColorTheme();
            UpdateImages();
        }

        /// <summary>
        /// Maps the current palette theme onto the form, both group boxes, the tree, the grid and
        /// the drawing preview label, so the dialog matches dark or light themes.
        /// </summary>
        private void UpdateColorTheme()
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);

            this.groupBox1.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.groupBoxPreview.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.treePrjDwg.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.treePrjDwg.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.treePrjDwg.LineColor = PnPCommonUtilClass.FromMediaColor(theme.TreeControlLineColor);
            this.OPCDataGridView.BackgroundColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.OPCDataGridView.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.dwgPreviewLabel.BackColor = PnPCommonUtilClass.FromMediaColor(theme.MenuBackgroundColor);
            this.dwgPreviewLabel.BorderStyle = BorderStyle.FixedSingle;
        }

        private void UpdateImages()
        {
            // Images are added in a fixed order, acaddwg, proj_mgr, files_grouping, so they get
            // indexes 0, 1 and 2; RefreshPrjView relies on index 1 for the project root icon.
            if (ThemeManager.PaletteSettings.CurrentTheme.IsDark)
            {
                imageList1.Images.Add("acaddwg", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DWG_FILE16"));
                imageList1.Images.Add("proj_mgr", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PROJ_MGR16"));
                imageList1.Images.Add("files_grouping", HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FILES_GROUPING_16"));
            }
            else
            {
                imageList1.Images.Add("acaddwg", HiPPiUtils.GetBitmap("RCDATA_ICO_DWG_FILE16"));
                imageList1.Images.Add("proj_mgr", HiPPiUtils.GetBitmap("RCDATA_ICO_PROJ_MGR_16"));
                imageList1.Images.Add("files_grouping", HiPPiUtils.GetBitmap("RCDATA_ICO_FILES_GROUPING_16"));
            }

            // Scales the image size by the monitor DPI factors; for example a 16 by 16 size at a
            // scale of 1.5 becomes 24 by 24.
            double scaleX = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double scaleY = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            int iWidth = System.Convert.ToInt32(this.imageList1.ImageSize.Width * scaleX);
            int iHeight = System.Convert.ToInt32(this.imageList1.ImageSize.Height * scaleY);
            this.imageList1.ImageSize = new Size(iWidth, iHeight);

            this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
            this.treePrjDwg.ImageList = imageList1;

            // Makes the label fill the preview panel it sits in.
            this.m_OPCPreviewLabel.Size = this.previewPanel.Size;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The grid helper is created in code, not by the designer container, so it must be
                // released here as well.
                if (m_gridViewHelper != null)
                {
                    m_gridViewHelper.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private OPCListDataRow Source { get; set; }
        private OPCListDataRow Target { get; set; }

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult result = DialogResult.None;
            OPCListDataRow source;
            OPCListDataRow target;
            // Runs the same source, target and connectable test as RefreshButtonStatus, so Enter,
            // which reaches this handler through KeyDown, cannot accept a pair the disabled OK
            // button would refuse.
            if (this.GetSafeSourceDataRow(out source) && this.GetSafeTargetDataRow(out target))
            {
                if (OPCConnectableUtil.GetConnectableState(source, target) == OPCConnectableUtil.ConnectableState.eConnectable)
                {
                    Source = source;
                    Target = target;
                    result = DialogResult.OK;

                    // Reset first so a previous accepted pair cannot leave a stale drawing id.
                    OpenDwg = -1;
                    List<PropertyUnit> srcPropUnits = source.PropertyUnits;
                    if (srcPropUnits != null)
                    {
                        foreach (PropertyUnit prop in srcPropUnits)
                        {
                            string propName = prop.Name;
                            // Only a To or From property that already holds a value sets OpenDwg;
                            // the first such property found ends the search.
                            if (string.Compare(propName, "To", System.StringComparison.OrdinalIgnoreCase) == 0
                                || string.Compare(propName, "From", System.StringComparison.OrdinalIgnoreCase) == 0)    
                            {
                                if (!string.IsNullOrEmpty(prop.Value))
                                {
                                    OpenDwg = target.DwgRowId;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // Setting None keeps the modal dialog open even though the OK button's own
            // DialogResult is OK, so an invalid pair leaves the user in the dialog.
            this.DialogResult = result;
        }

        /// <summary>
        /// Valid only after OK has stored Source and Target; returns true when the manager's
        /// Connect call and the property update complete without an exception, and false otherwise.
        /// </summary>
        public bool Connect()
        {
            if (Source == null || Target == null)
            {
                return false;
            }

            // The editor may be absent when no document is active, so every message below is
            // guarded by a null check.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc == null ? null : doc.Editor;
            try
            {
                // Connectors are linked by their OPC row ids; any exception from here through the
                // property update is caught and reported as a failed connection.
                m_opcManager.Connect(Source.OPCRowId, Target.OPCRowId);

                string targetDwgName = Target.ConnectorModel.DrawingModel.DwgName;
                if (ed != null)
                {
                    ed.WriteMessage(Resources.IDS_OFFPAGE_PROMPT_SUCCESS_CONNECTEDTO + targetDwgName);
                };

                UpdateSourceLineProperties(Source, Target);

                return true;
            }
            catch
            {
                if (ed != null)
                {
                    ed.WriteMessage(Resources.IDS_OPC_CONNECTION_FAILED);
                }

                return false;
            }
        }

        //update the line property values in the source drawing from the target
        private void UpdateSourceLineProperties(OPCListDataRow source, OPCListDataRow target)
        {
            // Does nothing unless both rows exist and both carry at least one property.
            if (source == null || target == null)
            {
                return;
            }

            List<PropertyUnit> srcPropUnits = source.PropertyUnits;
            if (srcPropUnits == null || srcPropUnits.Count <= 0)
            {
                return;
            }

            List<PropertyUnit> tarPropUnits = target.PropertyUnits;
            if (tarPropUnits == null || tarPropUnits.Count <= 0)
            {
                return;
            }

            try
            {
                List<PropertyUnit> srcToChange = new List<PropertyUnit>();
                foreach (PropertyUnit srcProp in srcPropUnits)
                {
                    string srcPropName = srcProp.Name;
                    // A null set means no property is excluded.
                    if (m_invalidProperties == null || !m_invalidProperties.Contains(srcPropName))
                    {
                        string srcValue = srcProp.Value;
                        // Only blank source values are filled; a source property that already has
                        // text is never overwritten by the target.
                        if (string.IsNullOrEmpty(srcValue))
                        {
                            PropertyUnit tarProp = this.FindPropertyUnit(srcPropName, tarPropUnits);
                            if (tarProp != null)
                            {
                                // The value is copied only when the target's differs from the
                                // blank source value, and only copied properties are sent to the
                                // grid helper in one call.
                                if (string.Compare(tarProp.Value, srcValue, System.StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    srcProp.Value = tarProp.Value;
                                    srcToChange.Add(srcProp);
                                }
                            }
                        }
                    }
                }

                m_gridViewHelper.SetPropertyValue(source, srcToChange);
            }
            catch
            {
            };
        }

        /// <summary>
        /// Case-insensitive linear search that returns the first property whose name matches, or
        /// null for a blank name, a null or empty list, or no match.
        /// </summary>
        private PropertyUnit FindPropertyUnit(string propName, List<PropertyUnit> propUnits)
        {
            if (string.IsNullOrEmpty(propName) || propUnits == null || propUnits.Count <= 0)
            {
                return null;
            }

            PropertyUnit prop = null;
            foreach (PropertyUnit pu in propUnits)
            {
                if (string.Compare(pu.Name, propName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    prop = pu;
                    break;
                }
            }

            return prop;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void CreateConnectionDlg_Load(object sender, EventArgs e)
        {
            try
            {
                // The sorter is set before the tree is filled so nodes are ordered as they are
                // added.
                this.treePrjDwg.TreeViewNodeSorter = new TreeViewSorter();
                RefreshPrjView();

                try
                {
                    // Built after RefreshPrjView so it receives the drawing ids of the node that
                    // RefreshPrjView just selected.
                    m_gridViewHelper = new OPCConnectionUIGrid(m_idOPCSource, GetCurrentDwgIds(), OPCDataGridView, m_opcViewModel);

                    BeginUpdate();

                    this.btnOk.Enabled = false;
                    // Detached while the grid is filled and the preview helper created, so row
                    // changes during setup do not run the selection handler; previewing and the
                    // button state are then done once below.
                    OPCDataGridView.SelectionChanged -= new EventHandler(OPCDataGridView_SelectionChanged);
                    m_gridViewHelper.InitializeDataGridView();
                    m_OPCPreviewHelper = new OPCPreviewHelper(this, previewPanel, m_OPCPreviewLabel);
                    OPCDataGridView.SelectionChanged += new EventHandler(OPCDataGridView_SelectionChanged);

                    GoToSelectedOPC();
                    RefreshDataGridViewColumnVisibility();
                    RefreshButtonStatus();
                }
                finally
                {
                    EndUpdate();
                }

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the tree from the PnId project part: a missing part leaves the tree untouched,
        /// an empty project file clears it, and otherwise a root node named Project is tagged with
        /// the drawing ids of every project item.
        /// </summary>
        public void RefreshPrjView()
        {
            Project project = PlantApplication.ProjectPart("PnId");
            if (project == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(project.ProjectXmlFile))
            {
                this.treePrjDwg.Nodes.Clear();
                return;
            }

            string prjFilePath = project.ProjectName;
            this.treePrjDwg.Nodes.Clear();
            TreeNode node = new TreeNode(prjFilePath);
            // Index 1 is the proj_mgr image added in UpdateImages.
            node.ImageIndex = node.SelectedImageIndex = 1;
            this.treePrjDwg.Nodes.Add(node);

            List<PnPProjectItem> projItems = project.ProjectItems;
            if (projItems == null)
            {
                return;
            }

            node.Tag = CreateTopNodeTag(projItems);
            //make the root node a special node
            node.Name = "Project";

            m_gridViewHelper = new OPCConnectionUIGrid(m_idOPCSource, GetCurrentDwgIds(), OPCDataGridView, m_opcViewModel);
            OPCListDataRow dataRow = m_gridViewHelper.GetSourceDataRow();

            // Filled only when the show-all box is unchecked: each drawing row id holding an
            // applicable connector for the source row is marked true, and the map is passed to
            // every recursive load call.
            Dictionary<int, bool> excludeUnconnectable = new Dictionary<int, bool>();
            if (!cbShowAllDrawings.Checked)
            {
                List<OPCListDataRow> applicables = m_gridViewHelper.GetApplicableConnectors(project.DataLinksManager, dataRow, true, true, true);
                foreach (OPCListDataRow row in applicables)
                {
                    excludeUnconnectable[row.DwgRowId] = true;
                }
            }

            foreach (PnPProjectItem pnpPrjItem in projItems)
            {
                this.LoadRecursive(pnpPrjItem, node, dataRow, excludeUnconnectable);
            }

            node.Expand();

            // Selection goes to the root with AfterSelect detached, so rebuilding the tree does
            // not refresh the grid by itself.
            SetDefaultSelectedTreeNode();
        }

        private void SetDefaultSelectedTreeNode()
        {
            treePrjDwg.AfterSelect -= new TreeViewEventHandler(OnAfterSelect);
            if (treePrjDwg.Nodes.Count > 0)
            {
                treePrjDwg.SelectedNode = treePrjDwg.Nodes[0];
            }
            treePrjDwg.AfterSelect += new TreeViewEventHandler(OnAfterSelect);
        }

        /// <summary>
        /// Walks the whole tree and selects a File node whose first drawing id equals the row's
        /// drawing; each File node must carry an OPCTreeNodeTag with at least one id, and with
        /// several matches the last one visited stays selected.
        /// </summary>
        private void SetSelectedTreeNode(TreeNodeCollection nodes, OPCListDataRow dataRow)
        {
            foreach (TreeNode node in nodes)
            {
                //every file node should have a dwgRowId and only one file/dwg
                if (string.Compare(node.Name, kNodeName_File, StringComparison.Ordinal) == 0)
                {
                    //if the first dwg is the one that the the OPC data row uses, it's the one we need.
                    if (((OPCTreeNodeTag)node.Tag).DwgIds[0] == dataRow.DwgRowId)
                    {
                        treePrjDwg.SelectedNode = node;
                    }
                }
                else //all other nodes can have multiple children
                {
                    SetSelectedTreeNode(node.Nodes, dataRow);
                }
            }
        }

        /// <summary>
        /// Checks a single node instead of a collection; the tag's first id is read before the name
        /// test, so the node must carry a tag with at least one id.
        /// </summary>
        private void SetSelectedTreeNode(TreeNode node, OPCListDataRow dataRow)
        {
            if (((OPCTreeNodeTag)node.Tag).DwgIds[0] == dataRow.DwgRowId && string.Compare(node.Name, kNodeName_File, StringComparison.Ordinal) == 0)
            {
                treePrjDwg.SelectedNode = node;
            }
        }

        /// <summary>
        /// Yields an empty string without a title, the title alone without a number, else both
        /// joined by a dash; for example numbers "12" and title "Main" give "12-Main".
        /// </summary>
        private string ComposeDwgName(string sNumber, string sTitle)
        {
            if (String.IsNullOrEmpty(sTitle))
            {
                return String.Empty;
            }
            else if (String.IsNullOrEmpty(sNumber))
            {
                return sTitle;
            }
            else
            {
                return String.Format("{0}-{1}", sNumber, sTitle);
            }
        }

        /// <summary>
        /// Runs every time the user picks a tree node, reloading the grid for that node's drawings
        /// under a wait cursor.
        /// </summary>
        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                this.BeginUpdate();
                this.RefreshDataGridView();
            }
            finally
            {
                this.EndUpdate();
            }
        }

        private void PreviewOPC(OPCListDataRow dataRow)
        {
            if (m_OPCPreviewHelper == null)
            {
                return;
            }

            // Loads the row's drawing, works out the row's extent, then zooms to it; ZoomToOPC
            // reads the Extent that the step before it initialises.
            m_OPCPreviewHelper.PreviewOPC(dataRow.DwgRowId);
            m_OPCPreviewHelper.InitializeDataRowExtent(dataRow);
            m_OPCPreviewHelper.ZoomToOPC(dataRow.Extent);
        }

        /// <summary>
        /// Shows a whole drawing without zooming, used when the grid has no rows.
        /// </summary>
        private void PreviewDWG(int DwgRowId)
        {
            if (m_OPCPreviewHelper == null)
            {
                return;
            }

            m_OPCPreviewHelper.PreviewOPC(DwgRowId);
        }

        /// <summary>
        /// Returns an empty list when no tagged node is selected; otherwise it returns the tag's
        /// own list, not a copy.
        /// </summary>
        private List<int> GetCurrentDwgIds()
        {
            List<int> values = new List<int>();

            if (treePrjDwg == null || treePrjDwg.SelectedNode == null || treePrjDwg.SelectedNode.Tag == null)
            {
                return values;
            }

            OPCTreeNodeTag tag = (OPCTreeNodeTag)treePrjDwg.SelectedNode.Tag;
            if (tag == null)
            {
                return values;
            }

            return tag.DwgIds;
        }

        private void RefreshDataGridViewColumnVisibility() 
        {
        }

        /// <summary>
        /// Detaches the selection handler and disables OK while the grid reloads;
        /// RefreshButtonStatus then re-enables OK only for a connectable selection.
        /// </summary>
        private void RefreshDataGridView()
        {
            if (m_gridViewHelper == null)
            {
                return;
            }

            RefreshDataGridViewColumnVisibility();
            OPCDataGridView.SelectionChanged -= new EventHandler(OPCDataGridView_SelectionChanged);
            this.btnOk.Enabled = false;
            m_gridViewHelper.Refresh(GetCurrentDwgIds());
            GoToSelectedOPC();
            RefreshButtonStatus();

            OPCDataGridView.SelectionChanged += new EventHandler(OPCDataGridView_SelectionChanged);
        }

        /// <summary>
        /// With a selected row, hides the drawing label panel and previews the row's connector;
        /// with no rows, previews the first drawing of the current node, disables OK and shows the
        /// label panel; rows without a selection change nothing.
        /// </summary>
        private void GoToSelectedOPC()
        {
            if (OPCDataGridView.Rows.Count > 0 && OPCDataGridView.SelectedRows.Count > 0)
            {
                OPCListDataRow dataRow = OPCDataGridView.SelectedRows[0].Tag as OPCListDataRow;
                if (dataRow == null)
                {
                    return;
                }

                OPCListPanel.SendToBack();
                PreviewOPC(dataRow);
            }
            else if (OPCDataGridView.Rows.Count == 0)
            {
                List<int> ids = GetCurrentDwgIds();
                if (ids.Count > 0)
                {
                    PreviewDWG(ids[0]);
                    this.btnOk.Enabled = false;
                    OPCListPanel.BringToFront();
                }
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("CreateOffpageConnection");
        }

        /// <summary>
        /// KeyPreview is on, so the form sees these keys before the focused control and routes them
        /// through the same handlers as the buttons.
        /// </summary>
        private void CreateConnectionDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                btnHelp_Click(sender, e);
                return;
            }
            if (e.KeyCode == Keys.Escape)
            {
                btnCancel_Click(sender, e);
                return;
            }
            if (e.KeyCode == Keys.Enter)
            {
                btnOk_Click(sender, e);
                return;
            }
        }

        /// <summary>
        /// Exceptions from previewing or the button refresh are swallowed so a failed preview does
        /// not end the dialog.
        /// </summary>
        private void OPCDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                GoToSelectedOPC();
                RefreshButtonStatus();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// A drawing item also records its resolved file path; every item, drawing or folder,
        /// gathers the drawing ids found beneath it.
        /// </summary>
        private OPCTreeNodeTag CreateNodeTag(PnPProjectItem item)
        {
            OPCTreeNodeTag result = new OPCTreeNodeTag();
            if (item == null)
            {
                return result;
            }

            if (item.ItemType == PnPProjectItemType.Drawing)
            {
                PnPProjectDrawing drawingItem = (PnPProjectDrawing)item;
                result.FilePath = drawingItem.ResolvedFilePath;
            }

            GetDwgIdsRecursive(item, result.DwgIds);

            return result;
        }

        /// <summary>
        /// The root tag gathers the drawing ids of all top-level items, so selecting the root lists
        /// candidates from the whole project.
        /// </summary>
        private OPCTreeNodeTag CreateTopNodeTag(List<PnPProjectItem> items)
        {
            OPCTreeNodeTag result = new OPCTreeNodeTag();

            foreach (PnPProjectItem item in items)
            {
                GetDwgIdsRecursive(item, result.DwgIds);
            }

            return result;
        }

        /// <summary>
        /// False when the grid helper has not been built yet or returns no source row.
        /// </summary>
        private bool GetSafeSourceDataRow(out OPCListDataRow result)
        {
            result = null;
            if (this.m_gridViewHelper == null)
            {
                return false;
            }

            result = this.m_gridViewHelper.GetSourceDataRow();

            return result != null;
        }

        /// <summary>
        /// Needs at least one grid row and a selected row whose Tag is an OPCListDataRow; the first
        /// selected row is used, and the grid allows only one.
        /// </summary>
        private bool GetSafeTargetDataRow(out OPCListDataRow result)
        {
            result = null;
            if (this.OPCDataGridView.Rows.Count < 1)
            {
                return false;
            }

            if (this.OPCDataGridView.SelectedRows.Count < 1)
            {
                return false;
            }

            result = this.OPCDataGridView.SelectedRows[0].Tag as OPCListDataRow;

            return result != null;
        }

        /// <summary>
        /// OK is enabled only when a source row, a target row and a connectable state all exist;
        /// every other case disables it.
        /// </summary>
        private void RefreshButtonStatus()
        {
            bool enabled = false;

            OPCListDataRow source;
            OPCListDataRow target;
            if (this.GetSafeSourceDataRow(out source)
                && this.GetSafeTargetDataRow(out target))
            {
                enabled = OPCConnectableUtil.GetConnectableState(source, target) == OPCConnectableUtil.ConnectableState.eConnectable;
            }

            this.btnOk.Enabled = enabled;
        }

        /// <summary>
        /// Restores the cursor in case the dialog closes during an update, then releases the
        /// preview control and the grid helper.
        /// </summary>
        private void CreateConnectionDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            Cursor.Current = Cursors.Default;

            if (m_OPCPreviewHelper != null)
            {
                m_OPCPreviewHelper.DisposePreviewCtrl();
            }

            if (m_gridViewHelper != null)
            {
                m_gridViewHelper.Dispose();
            }
        }

        /// <summary>
        /// Paired with EndUpdate in try/finally blocks so the wait cursor is always reset.
        /// </summary>
        private void BeginUpdate()
        {
            Cursor.Current = Cursors.WaitCursor;
        }
         
        private void EndUpdate()
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Toggling the box rebuilds the whole tree, because the filter map is computed only inside
        /// RefreshPrjView.
        /// </summary>
        private void cbShowAllDrawings_CheckedChanged(object sender, EventArgs e)
        {
            RefreshPrjView();
        }
    }
}
