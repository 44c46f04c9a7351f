/*
 * Hosts the data manager panel inside an AutoCAD palette set: a tree of classes or reports, a grid
 * of rows, toolbar buttons, a search box and a data mode combo. AutoCAD document, command and
 * selection events and project events flow into handlers here, which keep the tree selection, grid
 * contents and selected rows in step with the active drawing and its pickfirst selection.
 * Per-command state is collected between Document_CommandWillStart and CommandEnded, so data link
 * additions and row deletions made by a command are applied to the tree and grid once the command
 * finishes. Most toolbar handlers first offer the click to data manager extensions through
 * FireButtonClickEvent and run their own action only when no extension cancels it. Text search,
 * in-spec and off-spec filtering and Excel export share the search box text and the row ids of the
 * last spec search.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows.Themes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Properties = PnPDataGrid.Properties;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridMainFrame : UserControl, IDataManagerAPI, IPnPDataGridControlsHost
    {
        /// <summary>
        /// Palette set that hosts this control; its visibility stands in for the control's own
        /// Visible, and its StateChanged event drives the save on hide and the rebuild on show.
        /// </summary>
        PaletteSet m_ps;
        /// <summary>
        /// Sorted row ids of the last selection pushed to the grid; Editor_SelectionAdded compares
        /// a new sorted selection against it element by element and skips the grid update when both
        /// match.
        /// </summary>
        ArrayList m_lastSelection = new ArrayList();
        /// <summary>
        /// Backing field of ProjectPart; assign through the property so the row event handlers move
        /// from the old part to the new one.
        /// </summary>
        Project m_ProjectPart = null;
        PnPDataManager.InternalPnPDataManager m_dm;
        /// <summary>
        /// Each of these two flags is set while its Excel action runs and blocks the other action,
        /// so an import and an export never overlap.
        /// </summary>
        bool m_importClicked = false;
        bool m_exportClicked = false;
        /// <summary>
        /// True while RefreshFrame rebuilds the tree; DLManager_DataLinkOperationOccurred returns
        /// at once while it is set, so rows reported during the rebuild do not add tree nodes.
        /// </summary>
        bool m_isInDatabaseSetupProcess = false;
        /// <summary>
        /// Set when CloseDataManager hid the palette; DocumentManager_DocumentCreated shows the
        /// palette again only when this is set and the project check passes.
        /// </summary>
        bool m_isClosedForNoDoc = false;
        /// <summary>
        /// While true, DocumentBecameCurrent returns at once; m_ps_StateChanged sets it while the
        /// grid is torn down on hide.
        /// </summary>
        bool m_bIsEditInProgress = false;
        /// <summary>
        /// True while Editor_SelectionAdded pushes rows into the grid, so
        /// Editor_ImpliedSelectionChanged ignores selection events raised during that push.
        /// </summary>
        bool m_bProcessingSelectionAdded = false;
        /// <summary>
        /// Carries the Handled result of the last mode change event from
        /// m_dataModeCombo_SelectedIndexChanged back to SetDataModeId.
        /// </summary>
        bool m_modeChangeRefresh = false;
        /// <summary>
        /// Keys are class names whose single tree node saw a row deletion during the running
        /// command; CommandEnded rebuilds the frame if one of them no longer has content. Only the
        /// keys are read.
        /// </summary>
        private Dictionary<string, bool> m_classesDeleted = new Dictionary<string, bool>();
        /// <summary>
        /// m_rowId and m_className hold the last engineering item or pipe line group row linked
        /// during a command; -1 and null mean none, and CommandEnded scrolls to that row.
        /// </summary>
        private int m_rowId = -1;
        private string m_className = null;
        /// <summary>
        /// Class names whose table reported a deleted row during the running command; only its
        /// count is read, to make CommandEnded re-apply the search. It is cleared at the next
        /// command start.
        /// </summary>
        private Dictionary<string, bool> m_classRowDeleted = new Dictionary<string, bool>();
        /// <summary>
        /// True from Document_CommandWillStart until the finally block of CommandEnded; the data
        /// link and delete handlers record their work instead of updating the grid while it is set.
        /// </summary>
        private bool m_bCommandActive = false;
        /// <summary>
        /// Value returned by DisconnectFromRowEvents at command start, handed back to it when the
        /// command ends.
        /// </summary>
        private bool m_bDisconnected = false;
        /// <summary>
        /// Caches the user's answer to the read-only drawing prompt in OpenOrActivateDrawing, so
        /// the prompt is shown once until a writable drawing opens or another document becomes
        /// current.
        /// </summary>
        private DocumentRowEditStatus m_DocumentEditStatus;

        /// <summary>
        /// Row ids found by the last in-spec or off-spec search; PrepareNodeForExport turns them
        /// into an IN filter so the export matches the filtered grid, and ClearSearchDataGrid
        /// empties the list.
        /// </summary>
        private ArrayList m_lastSpecSearchRowIds = new ArrayList();

        /// <summary>
        /// Table and column names compared with PnPDatabase.CompareIdentifiers or used as keys: the
        /// links, drawings and connector tables are skipped when rows are linked, and the drawings
        /// table and its GUID column serve GetDrawingPath.
        /// </summary>
        public const string LINKSTABLE = "PnPDataLinks";
        public const string DRAWINGSTABLE = "PnPDrawings";
        public const string ENGINEERINGITEMSTABLE = "EngineeringItems";
        public const string P3DCONNECTORSTABLE = "P3dConnector";
        public const string DISPLAYNAME = "DisplayName";
        public const string TAGCOLUMN = "Tag";
        public const string PNIDCOLUMN = "PnID";
        public const string DRAWINGGUIDCOLUMN = "PnPDrawingGuid";
        public const string LINESTABLE = "Lines";
        public const string PIPELINEGROUPTABLE = "PipeLineGroup";
        public const string SINGALINEGROUPTABLE = "SignalLineGroup";
        public const string PIPELINES = "PipeLines";
        public const string SIGNALLINES = "SignalLines";
        public const string DarkThemeBackColor = "#666666";
        public const string LightThemeBackColor = "#fafafa";
        public const string DarkThemeForeColor = "#cccccc";
        public const string LightThemeForeColor = "#646464";
        public const string DarkThemeHatchBackColor = "#737373";
        public const string LightThemeHatchBackColor = "#f2f2f2";
        public const string DarkThemeHatchForeColor = "#5c5c5c";
        public const string LightThemeHatchForeColor = "#c7c7c7";
        /// <summary>
        /// A lone asterisk means no query in the search box: GetSearchBoxStatus treats it like
        /// blank text, and the box shows it while focused in place of the placeholder.
        /// </summary>
        public const string Asterisk = "*";
        /// <summary>
        /// Marks a tree node as a report; m_treeView_PnIDTreeViewAfterSelect compares the
        /// ToString() of the node's Tag against it.
        /// </summary>
        public const string REPORTNODE = "ReportNode";

        /// <summary>
        /// Both hatch colors are taken from the current palette theme each time SyncTheme runs.
        /// </summary>
        private System.Drawing.Color m_hatchBackColor;
        private System.Drawing.Color m_hatchForeColor;

        /// <summary>
        /// Lazily built list of the two spec search keywords; read through OffSpecFilters.
        /// </summary>
        private StringCollection m_offspecFilters;

        /// <summary>
        /// Read-only; the value changes only when SyncTheme runs.
        /// </summary>
        public Color HatchBackColor
        {
            get { return m_hatchBackColor; }
        }

        /// <summary>
        /// This one has a setter, but the next SyncTheme call overwrites whatever was assigned.
        /// </summary>
        public Color HatchForeColor
        {
            get { return m_hatchForeColor; }

            set { m_hatchForeColor = value; }
        }

        /// <summary>
        /// The collection is created on first read and refilled with the off-spec and in-spec
        /// keywords whenever it is found empty, so a caller that clears it sees both keywords again
        /// on the next read. ClearSearchBar uses it to recognize a spec keyword in the search box.
        /// </summary>
        public StringCollection OffSpecFilters
        {
            get
            {
                if (m_offspecFilters == null)
                {
                    m_offspecFilters = new StringCollection();
                }
                if (m_offspecFilters.Count <= 0)
                {
                    m_offspecFilters.Add(Properties.Resources.IDS_OFFSPEC_SEARCH);
                    m_offspecFilters.Add(Properties.Resources.IDS_INSPEC_SEARCH);
                }
                return m_offspecFilters;
            }
        }

        /// <summary>
        /// Gets the TreeViewControl instance.
        /// </summary>
        public PnPTreeViewControl TreeViewControl
        {
            get { return m_treeView; }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ps">Palette Set object</param>
        public PnPDataGridMainFrame(PaletteSet ps)
        {
            // The designer code must run first because the two loops below walk the buttons it
            // created on both tool strips; separators fail the ToolStripButton cast and are
            // skipped.
            InitializeComponent();
            for (int i = 0; i < m_toolStripExport.Items.Count; i++)
            {
                ToolStripButton tempbtn = m_toolStripExport.Items[i] as ToolStripButton;
                if (tempbtn != null)
                {
                    tempbtn.MouseMove += toolBtn_MouseMove;
                }
            }
            for (int j = 0; j < m_toolStripImport.Items.Count; j++)
            {
                ToolStripButton tempbtn = m_toolStripImport.Items[j] as ToolStripButton;
                if (tempbtn != null)
                {
                    tempbtn.MouseMove += toolBtn_MouseMove;
                }
            }
            // The grid, tree and mode combo receive this frame as their host before the palette
            // set is stored; m_dm is created near the end, so DataManager returns null during all
            // calls made above that line.
            m_gridView.Initialize(this);
            m_treeView.Initialize(this);
            m_ps = ps;
            m_dataModeCombo.Initialize(this);
            // RegisterEventHandler subscribes to m_ps.StateChanged, so it has to follow the
            // assignment of m_ps.
            RegisterEventHandler();
            m_textBoxSearch.LostFocus += M_textBoxSearch_LostFocus;
            m_textBoxSearch.GotFocus += M_textBoxSearch_GotFocus;
            // These two project notifications are removed again in Dispose;
            // CurrentProjectToBeClosedEvent gets a second handler,
            // Project_CurrentProjectCloseEvent, inside RegisterEventHandler.
            PlantApplication.CurrentProjectToBeClosedEvent += new PlantApplication.CurrentProjectToBeClosedEventHandler(OnCloseProject);
            PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(OnOpenProject);
            // Hooks spec events of the PnId project part if one is loaded at this moment;
            // RemoveProjectEvents undoes it in Dispose.
            AddProjectEvents();
            m_dm = new PnPDataManager.InternalPnPDataManager(this);

            // Applies theme colors and icons before first display; RefreshFrame runs it again
            // after each rebuild.
            SyncTheme();
            // Pressing Refresh shows the grid's search bar at once; m_toolBtnRefresh_Click hides
            // it again after the rebuild.
            m_toolBtnRefresh.MouseDown += m_toolBtnRefresh_MouseDown;
        }

        public DataModeSelectionCombo ModeComboBox
        {
            get { return m_dataModeCombo; }
        }
        public ToolStrip ImportToolStrip
        {
            get { return m_toolStripImport; }
        }
        public ToolStrip ExportToolStrip
        {
            get { return m_toolStripExport; }
        }
        public ToolStripButton toolBtnImport
        {
            get { return m_toolBtnImport; }
        }
        public ToolStripButton toolBtnAccept
        {
            get { return m_toolBtnAccept; }
        }
        public ToolStripButton toolBtnReject
        {
            get { return m_toolBtnReject; }
        }
        public ToolStripButton toolBtnRejectAll
        {
            get { return m_toolBtnRejectAll; }
        }
        public ToolStripButton toolBtnAcceptAll
        {
            get { return m_toolBtnAcceptAll; }
        }

        public ToolStripButton toolBtnRevCloud
        {
            get { return m_toolBtnRevCloud; }
        }

        public PnPDataGridViewControl gridView
        {
            get { return m_gridView; }
        }
        public PnPDatabase pnpDatabase
        {
            // Throws instead of returning null when there is no project part or it has no data
            // links manager, so callers that test the result for null still need their surrounding
            // try blocks.
            get
            {
                Project p = ProjectPart;
                if (p == null || p.DataLinksManager == null)
                    throw new System.Exception("No current project");
                return p.DataLinksManager.GetPnPDatabase();
            }
        }

        /// <summary>
        /// The InternalPnPDataManager created in the constructor, typed as its base class.
        /// </summary>
        public PnPDataManager.PnPDataManager DataManager
        {
            get { return m_dm; }
        }

        public ToolStripButton filterButton
        {
            get { return m_toolBtnFilter; }
        }

        public string DataModeId
        {
            // Reads the same combo value as ModeId; only this property can assign it, through the
            // combo's SelectedDataMode setter.
            get { return m_dataModeCombo.SelectedDataMode; }

            set
            {
                m_dataModeCombo.SelectedDataMode = value;
            }
        }

        // Returns true if the mode change was handled, else false
        public bool SetDataModeId(string modeid)
        {
            // The flag is cleared and the mode assigned; if that assignment leads to
            // m_dataModeCombo_SelectedIndexChanged with a data manager present, the handler stores
            // the mode event's Handled value here. If no change handler runs, false comes back and
            // SetProjectPartAndControl refreshes on its own when needed.
            m_modeChangeRefresh = false;
            m_dataModeCombo.SelectedDataMode = modeid;
            return m_modeChangeRefresh;
        }

        public string CurrentNodeName
        {
            get
            {
                // Returns the selected node's Name, not its display Text; null when nothing is
                // selected.
                TreeNode currentNode = m_treeView.GetSelectedNode();
                if (currentNode != null)
                {
                    return currentNode.Name;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns a unique name for a specified Excel sheet name.
        /// If the name already exists, gives the name a number.  Continues
        /// incrementing until the name is unique.
        /// </summary>
        /// <param name="eds">ExportDataSet</param>
        /// <param name="dataViewList">List of ExportDataSet objects</param>
        /// <returns>Unique values</returns>
        internal string MakeUniqueExportSheetName(ExportDataSet eds, List<ExportDataSet> dataViewList)
        {
            // Tries the sheet name itself, then the name with 1, 2, 3 and so on appended, each
            // time comparing against every sheet already in the list without regard to case.
            // Example: with "Pumps" and "PUMPS1" listed, "Pumps" clashes, "Pumps1" clashes and
            // "Pumps2" is returned. An empty list returns SheetName unchanged.
            string returnValue = eds.SheetName;
            bool exists = true;
            int ii = 1;

            while (exists)
            {
                exists = false;
                foreach (ExportDataSet currentEds in dataViewList)
                {
                    if (string.Compare(currentEds.SheetName, returnValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        exists = true;
                        break;
                    }
                }

                if (exists)
                {
                    returnValue = string.Format("{0}{1}", eds.SheetName, ii++);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A name fails only when it is null, empty, or made entirely of characters that are
        /// invalid in file names; a name with some invalid characters still passes. Example: "??"
        /// fails, "A?" passes.
        /// </summary>
        private bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // The set built from the name drops duplicates, so "???" is tested as the single
            // character '?'.
            HashSet<char> valideSet = new HashSet<char>(name);
            HashSet<char> invalidSet = new HashSet<char>(System.IO.Path.GetInvalidFileNameChars());
            if (valideSet.IsSubsetOf(invalidSet))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the trimmed search text equals either spec keyword, ignoring case;
        /// PrepareNodeForExport then narrows the export to m_lastSpecSearchRowIds.
        /// </summary>
        private bool IsOffSpecFiltered()
        {
            bool rc = false;

            if (string.Compare(m_textBoxSearch.Text.Trim(), Properties.Resources.IDS_OFFSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(m_textBoxSearch.Text.Trim(), Properties.Resources.IDS_INSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0)
            {
                rc = true;
            }
            return rc;
        }

        /// <summary>
        /// Prepares a node to be exported.
        /// </summary>
        /// <param name="tnode">TreeNode to be exported</param>
        /// <param name="setting">Layout file</param>
        /// <param name="filter">Filter</param>
        /// <returns>ExportObjectDataSet object</returns>
        public ExportDataSet PrepareNodeForExport(TreeNode tnode, PnPMap setting, string filter)
        {
            // Null is returned when the node name fails IsValidName, when a layout map is given
            // but has no entry for the node's class, or when the current mode matches none of the
            // three branches below, such as the report view.
            ExportDataSet returnValue = null;

            if (!IsValidName(tnode.Name))
            {
                return returnValue;
            }

            if (setting == null || setting.FindClassPropertyMapByClassName(tnode.Name) != null)
            {
                string sheetName = string.Empty;

                if (IsOffSpecFiltered())
                {
                    string offSpecFilter = string.Empty;
                    string extendedRowIds = null;
                    // Builds a comma list of the stored spec search row ids; with none stored,
                    // extendedRowIds stays null and the incoming filter is kept as passed.
                    foreach (int rowId in m_lastSpecSearchRowIds)
                    {
                        if (extendedRowIds != null)
                        {
                            extendedRowIds += ",";
                        }
                        extendedRowIds += rowId.ToString();
                    }
                    if (extendedRowIds != null)
                    {
                        // Example: stored ids 3 and 7 with an incoming filter F give F, then " AND
                        // ", then the PnPDatabase.PnPID column name followed by " IN (3,7)"; with
                        // no incoming filter the IN clause alone is used.
                        offSpecFilter = PnPDatabase.PnPID;
                        offSpecFilter += " IN (";
                        offSpecFilter += extendedRowIds;
                        offSpecFilter += ")";
                        if (string.IsNullOrEmpty(filter))
                        {
                            filter = offSpecFilter;
                        }
                        else
                        {
                            filter = filter + " AND " + offSpecFilter;
                        }
                    }
                }
                
                // Drawing and project views export the node's class table under its Name,
                // differing only in the fourth argument; a custom view exports the node's tag info
                // under its display Text instead.
                if (ModeId == "DrawingView")
                {
                    string name = tnode.Name;
                    sheetName = name;

                    returnValue = new ExportObjectDataSet(name, sheetName, DLManager, false, filter);
                }
                else if (ModeId == "ProjectView")
                {
                    string name = tnode.Name;
                    sheetName = name;
                    returnValue = new ExportObjectDataSet(name, sheetName, DLManager, true, filter);
                }

                else if (ControlType == PnPControlType.CustomView && DataManager != null)
                {
                    PnPTagInfo tag = tnode.Tag as PnPTagInfo;
                    string name = tnode.Text;
                    returnValue = new CustomDataSet(name, name, DataManager, tag, filter);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Prepares nodes to be exported.
        /// </summary>
        /// <param name="currentNode">Current tree node</param>
        /// <param name="dataViewList">List of nodes to be exported</param>
        /// <param name="setting">Layout file</param>
        public void PrepareNodesForExport(TreeNode currentNode, List<ExportDataSet> dataViewList,
            PnPMap setting)
        {
            // Walks the subtree depth first, each parent before its children, adding one data set
            // per exportable node; currentNode itself is not added here. Each child uses the
            // filter saved for it in the grid's view status for the current mode, and sheet names
            // are made unique against the list built so far, so a later duplicate gets a numeric
            // suffix.
            foreach (TreeNode child in currentNode.Nodes)
            {
                
                // When the lookup yields no PnPDataGridViewStatus, the child is exported with no
                // filter.
                PnPDataGridViewStatus status = m_gridView.PnPViewStatus(ModeId)[child.Name] as PnPDataGridViewStatus;
                string filter = null;
                if (status != null)
                {
                    filter = status.Filter;
                }
                ExportDataSet eds = PrepareNodeForExport(child, setting, filter);
                if (eds != null)
                {
                    string exportSheetName = MakeUniqueExportSheetName(eds, dataViewList);
                    eds.SheetName = exportSheetName;
                    dataViewList.Add(eds);
                }
                PrepareNodesForExport(child, dataViewList, setting);
            }
        }

        public void ExportCurrentTreeNode(ExcelManager excelExport, bool bExportChildren, string filter)
        {
            // Gathers the selected node and, when requested, its whole subtree into one list and
            // hands it to the Excel manager in a single call. The filter argument applies only to
            // the selected node; children use their own saved filters.
            List<ExportDataSet> dataViewList = new List<ExportDataSet>();
            PnPMap setting = excelExport.Setting;
            TreeNode currentNode = m_treeView.GetSelectedNode();

            if (PnPControlType.CustomView == ControlType)
            {
                // In a custom view the node to export comes from the data manager's current tag,
                // and the children-needed event is fired first so extensions can supply child
                // nodes before the subtree walk.
                PnPTagInfo taginfo = DataManager.DMTreeView.CurrentNodeTag;
                InternalPnPTagInfo iTagInfo = taginfo as InternalPnPTagInfo;
                if (iTagInfo != null)
                {
                    currentNode = iTagInfo.Node;
                }
                if (bExportChildren)
                {
                    PnPChildrenNodesNeededEventArgs args = new PnPChildrenNodesNeededEventArgs(DataManager, taginfo);
                    DataManager.DMTreeView.FireChildrenNodesNeeded(args);
                }
            }

            ExportDataSet eds = PrepareNodeForExport(currentNode, setting, filter);
            if (eds != null)
            {
                dataViewList.Add(eds);
            }
            if (bExportChildren)
            {
                PrepareNodesForExport(currentNode, dataViewList, setting);
            }
            excelExport.ExportDataSets(dataViewList, true, DataManager);
        }

        /// <summary>
        /// The designer's Dispose(bool) calls this overload; it removes the project open and close
        /// handlers and the PnId spec handlers added in the constructor.
        /// </summary>
        public void Dispose()
        {
            PlantApplication.CurrentProjectToBeClosedEvent -= new PlantApplication.CurrentProjectToBeClosedEventHandler(OnCloseProject);
            PlantApplication.CurrentProjectOpenedEvent -= new PlantApplication.CurrentProjectOpenedEventHandler(OnOpenProject);
            RemoveProjectEvents();

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Saves the grid state and column order of the part being left; DocumentBecameCurrent
        /// calls it before assigning the new ProjectPart, so the saved state belongs to the old
        /// part.
        /// </summary>
        public void ProjectPartChanging()
        {
            SaveGridViewStatus();
            m_gridView.SerializeColumnOrder();
        }
        public void ProjectPartChanged()
        {
        }

        /// <summary>
        /// Both buttons are set from isEnable, then zoom is turned off again when the grid has no
        /// data source or is bound to a list with zero rows. Example: isEnable true with an empty
        /// bound list leaves Show Selected on and Zoom off. A data source that is not an
        /// IBindingListView keeps zoom at isEnable.
        /// </summary>
        public void EnableZoomShowSelectButton(bool isEnable)
        {
            if (m_toolBtnShowSelected != null)
            {
                m_toolBtnShowSelected.Enabled = isEnable;
            }
            if (m_toolBtnZoom != null)
            {
                m_toolBtnZoom.Enabled = isEnable;
            }

            if (gridView != null && gridView.GridView != null)
            {
                if (gridView.GridView.DataSource != null)
                {
                    IBindingListView list = gridView.GridView.DataSource as IBindingListView;
                    if (list != null && list.Count == 0)
                    {
                        if (m_toolBtnZoom != null)
                        {
                            m_toolBtnZoom.Enabled = false;
                        }
                    }
                }
                else
                {
                    m_toolBtnZoom.Enabled = false;
                }
            }
            gridView.RefreshTopLeftHeader();
        }
        #region Event handlers

        /// <summary>
        /// Forwards AutoCAD's active document switch to the public DocumentBecameCurrent.
        /// </summary>
        private void DocumentManager_DocumentBecameCurrent(
            object sender,
            DocumentCollectionEventArgs e)
        {
            DocumentBecameCurrent(e.Document);
        }

        /// <summary>
        /// Only drawing additions are handled; when the added drawing's GUID equals the fingerprint
        /// GUID of the active document, the frame updates as if that document had just become
        /// current. A malformed GUID string throws in the Guid constructor and goes to
        /// HandleException.
        /// </summary>
        private void Project_AddOrRemoveDrawingEvent(object sender, AddOrRemoveDrawingEventArgs args)
        {
            try
            {
                if (!args.AddDwgFlag)
                {
                    return;
                }

                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    string docGUID = doc.Database.FingerprintGuid;
                    Guid fpGUID = new Guid(docGUID);
                    Guid argGUID = new Guid(args.GuId);

                    // If the document opened is the same with the active one
                    // calling this for update the currently pnid part
                    if (fpGUID.CompareTo(argGUID) == 0)
                    {
                        DocumentBecameCurrent(doc);
                    }
                }

            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Handles the AutoCAD DocumentBecameCurrent event
        /// This includes refreshing the datagrid if 
        /// the current document contains an old version of the data base.
        /// </summary>
        /// <param name="doc"></param>
        public void DocumentBecameCurrent(Document doc)
        {
            // Skipped while an edit is in progress; m_ps_StateChanged sets that flag during hide
            // so the grid is not rebuilt while its data source is being disposed.
            if (m_bIsEditInProgress)
            {
                return;
            }
            // The grid status is saved before any early return, so switching to a drawing outside
            // any project part still keeps the old grid state.
            gridView.SaveGridViewStatus();
            string dwgFingerprintGuid = string.Empty;
            string projectFingerPrintGuid = string.Empty;
            string docType2 = PnPProjectUtils.GetDocumentProjectPartType(doc);
            // A document with no project part type refreshes without forcing, which does nothing
            // while the palette is hidden, and is skipped while the grid is handling an event of
            // its own.
            if (string.IsNullOrEmpty(docType2))
            {
                if (!gridView.IsHandlingEvent)
                {
                    RefreshFrame(false, false);
                }
                return;
            }

            PnPProjectUtils.DoesDocumentBelongToCurrentProject(doc, ref projectFingerPrintGuid, ref dwgFingerprintGuid);
            
            Project p = PnPProjectUtils.GetProjectPartForCurrentDocument();

            // While the project is processing rules the document switch is ignored entirely.
            if (p != null && p.IsProcessingRules)
            {
                return;
            }

            try
            {
                // A hidden palette returns here, before document events are hooked and before
                // ProjectPart changes; a later show rebuilds through m_ps_StateChanged instead.
                if (!Visible)
                {
                    return;
                }

                // Hooks selection events on the document that just became current, so its
                // pickfirst changes reach the grid.
                doc.ImpliedSelectionChanged +=
                    new EventHandler(Editor_ImpliedSelectionChanged);
                doc.Editor.SelectionAdded +=
                    new SelectionAddedEventHandler(Editor_SelectionAdded);
                // docType2 came from the passed document and docProjectPartType from the active
                // one; when the two differ, the branch below rebuilds as for a part change.
                string docProjectPartType = PnPProjectUtils.GetActiveDocumentType();
                Project oldProject = ProjectPart;
                Project newProject = null;
                if (!string.IsNullOrEmpty(docProjectPartType))
                {
                    newProject = PlantApplication.ProjectPart(docProjectPartType);
                }
                // A change counts only when there was an old part, so the first assignment from
                // null does not call ProjectPartChanging.
                bool projectPartChanged = oldProject != null && oldProject != newProject;

                // Start warning about the view change caused by different project part
                if (projectPartChanged)
                {
                    // Process a pre-comboprojectpart switch
                    this.ProjectPartChanging();
                }
                // The mode is remembered before ProjectPart is assigned, so it can be re-applied
                // to the combo after the part switch.
                string oldViewMode = DataModeId;

                // switching projectparts updates the tree view control
                ProjectPart = newProject;
                      
                PnPDataManagerActiveDocumentChangingEventArgs args =
                    new PnPDataManagerActiveDocumentChangingEventArgs(DataManager, doc);

                // Null when the active document has no part type, since newProject then stays
                // null.
                args.ProjectApplicationID = newProject?.AppID;
                
                bool refreshRequired = false;
                if (projectPartChanged)
                {
                    // On a part change the custom data manager is reinitialized unless the
                    // previous mode was one of the two custom view modes; a failure there is
                    // reported and the switch goes on.
                    if (oldViewMode != "DRAWING_CUSTOM_VIEWS_ID" && oldViewMode != "PROJECT_CUSTOM_VIEWS_ID")
                    {
                        try
                        {
                            CustomDataView.InitializeCustomDataManager(DataManager, false);
                        }
                        catch (System.Exception ex)
                        {
                            AcPpDataGrid.HandleException(ex);
                        }
                    }
                }

                // Rebuild path: the part changed, the mode is the drawing view, or the passed and
                // active documents report different part types. On the other path extensions alone
                // decide through RefreshRequired, starting from false.
                if (projectPartChanged || ModeId == "DrawingView" ||
                    string.Compare(docType2, docProjectPartType, StringComparison.Ordinal) != 0)
                {                    
                    // Re-applies the old mode after the part switch; the equality test tells
                    // whether the combo kept it. In every branch the starting RefreshRequired is
                    // only a default that FireActiveDocumentChanging handlers may overturn, and
                    // the final value chooses between RefreshFrame and ShowImpliedSelection.
                    DataModeId = oldViewMode;
                    // if the mode doesn't change refresh
                    if (DataModeId == oldViewMode)
                    {
                        refreshRequired = true;
                        if (DataManager != null)
                        {
                            args.RefreshRequired = true;
                            DataManager.FireActiveDocumentChanging(DataManager, args);
                            refreshRequired = args.RefreshRequired;
                        }
                    }
                    else
                    {
                        // if the mode was changed, the refresh has already occured
                        // and we don't want to run the next block
                        // a change in implied selections may still prompt a refresh
                        refreshRequired = false;
                        if (DataManager != null)
                        {
                            args.RefreshRequired = false;
                            DataManager.FireActiveDocumentChanging(DataManager, args);
                            refreshRequired = args.RefreshRequired;
                        }
                    }
                }
                else
                {
                    refreshRequired = false;
                    if (DataManager != null)
                    {
                        args.RefreshRequired = false;
                        DataManager.FireActiveDocumentChanging(DataManager, args);
                        refreshRequired = args.RefreshRequired;
                    }
                }

                // A refresh rebuilds tree and grid without forcing; otherwise only the current
                // pickfirst selection is re-applied to the grid.
                if (refreshRequired)
                {
                    RefreshFrame(false);
                }
                else
                {
                    ShowImpliedSelection();
                }
                // Each document switch forgets the answer to the read-only prompt, so
                // OpenOrActivateDrawing asks again.
                m_DocumentEditStatus = DocumentRowEditStatus.Undefined;
                ProjectPartChanged();

                // The frame is enabled only when the BLOCKEDITOR system variable is zero;
                // Document_CommandWillStart and the command end and cancel handlers update the
                // same state around block editing.
                short isblockeditor = (short)Application.GetSystemVariable("BLOCKEDITOR");
                Enabled = (isblockeditor == 0);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void DocumentManager_DocumentToBeDeactivated(
            object sender,
            DocumentCollectionEventArgs e)
        {
            // Any unfinished cell edit is cancelled, not committed, before another document takes
            // over.
            m_gridView.ForceCancelGridEdit();
        }

        private void Editor_ImpliedSelectionChanged(
            object sender,
            EventArgs e)
        {
            try
            {
                if (!Visible)
                {
                    return;
                }

                // Events raised while Editor_SelectionAdded pushes rows are ignored, so the grid
                // is not reset in the middle of that update.
                if (m_bProcessingSelectionAdded)
                {
                    return;
                }
                // Only an empty or failed pickfirst result is acted on here; non-empty selections
                // reach the grid through Editor_SelectionAdded.
                PromptSelectionResult selection = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
                ObjectId[] ids = null;

                if (selection.Status == PromptStatus.OK && selection.Value != null)
                {
                    ids = selection.Value.GetObjectIds();
                }

                if ((ids == null) || (ids.Length == 0))
                {
                    // With an active text query the row visibility is left to the search;
                    // otherwise rows are shown again, passing the inverse of ShowSelected. The
                    // grid selection and m_lastSelection are cleared in either case, so the next
                    // selection counts as changed.
                    if (!HasActiveSearchFilter())
                    {
                        m_gridView.ShowAllRows(!ShowSelected);
                    }
                    m_gridView.UnSelectAllRows();

                    m_lastSelection.Clear();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void HighlightSelected()
        {            
            try
            {
                // Returns without change when nothing is selected, when the part is missing or not
                // loaded, or when it has no data cache file.
                SelectionSet ss = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
                if (ss == null)
                {
                    return;
                }

                ObjectId[] ids = ss.GetObjectIds();
                if (ids.Length == 0)
                {
                    return;
                }
                List<ObjectId> idList = new List<ObjectId>(ids);

                Project p = ProjectPart;
                if (p == null || !p.Isloaded())
                {
                    return;
                }
                if (string.IsNullOrEmpty(p.DataCacheFile))
                {
                    return;
                }

                // For each selected object, in selection order, the grid shows the table of that
                // object's class and the pickfirst selection is re-applied; an object whose class
                // lookup or display throws is skipped and the rest still run.
                foreach (ObjectId id in idList)
                {
                    try
                    {
                        m_gridView.DisplayTableView(DLManager.GetObjectClassname(id), p);
                        ShowImpliedSelection();
                    }
                    catch
                    {
                        // do nothing
                    }
                }

            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void PnIDDataGridControl_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Load sequence: reset controls and hook row events for the current part, set up
                // the custom data manager, tell extensions the data manager loaded, then run
                // zoomToEntity for the zoom tooltip and zoom state.
                CreateDatabase("ProcessPower");
                CustomDataView.InitializeCustomDataManager(DataManager, true);
                if (DataManager != null)
                {
                    DataManager.FireDataManagerLoad(DataManager, new DataManagerEventArgs(DataManager));
                }

                zoomToEntity();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Create the database with the given name.
        /// The name may be null indicating use the default name of ProcessPower.
        /// </summary>
        /// <param name="name"></param>
        private void CreateDatabase(string name)
        {
            // Does nothing without a project part, or when the part is not loaded or has no data
            // cache file; otherwise both controls are reset and the row events of the part are
            // hooked.
            try
            {
                string databaseFile = null;
                Project p = ProjectPart;
                if (p == null)
                {
                    return;
                }
                if (p != null && p.Isloaded())
                {
                    databaseFile = p.DataCacheFile;
                }
                if (!string.IsNullOrEmpty(databaseFile))
                {
                    ResetControls();
                    RegisterRowAddedEventHandler();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        internal void RegisterRowAddedEventHandler()
        {
            // Hooks the data link notifications and the base table's RowDeleted for the current
            // part; it returns at once without a part or data links manager. The ProjectPart
            // setter and CreateDatabase call it.
            if (m_ProjectPart == null || m_ProjectPart.DataLinksManager == null)
            {
                return;
            }
            try
            {
                DLManager.DataLinkOperationOccurred += new DataLinkEventHandler(DLManager_DataLinkOperationOccurred);
                if (pnpDatabase != null && pnpDatabase.Tables.Contains(PnPDatabase.PnPBase))
                {
                    pnpDatabase.Tables[PnPDatabase.PnPBase].RowDeleted += 
                        new PnPRowChangeEventHandler(PnPDataGridMainFrame_RowDeleted);
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        internal void UnRegisterRowAddedEventHandler(bool bClearState)
        {
            // Removes the handlers added by RegisterRowAddedEventHandler. DLManager and
            // pnpDatabase throw when no part is set, which lands in HandleException. bClearState
            // is true only when the part is being cleared to null, and then the grid's persistent
            // state is dropped as well.
            try
            {
                DLManager.DataLinkOperationOccurred -= new DataLinkEventHandler(DLManager_DataLinkOperationOccurred);
                if (pnpDatabase != null && pnpDatabase.Tables.Contains(PnPDatabase.PnPBase))
                {
                    pnpDatabase.Tables[PnPDatabase.PnPBase].RowDeleted -=
                        new PnPRowChangeEventHandler(PnPDataGridMainFrame_RowDeleted);
                }
                if (bClearState)
                    m_gridView.ClearDataGridViewPersistentState();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void PnPDataGridMainFrame_RowDeleted(object sender, PnPRowChangeEventArgs e)
        {
            try
            {
                // Row deletions are ignored while the palette is hidden or a custom view is shown.
                // During a command the table name is recorded for CommandEnded; outside a command
                // DeletingClassNode runs but records nothing.
                if (!Visible)
                {
                    return;
                }

                if (this.ControlType == PnPControlType.CustomView)
                {
                    return;
                }

                DeletingClassNode(e.TableName);
                if (m_bCommandActive)
                {
                    m_classRowDeleted[e.TableName] = false;
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
        
        private void DLManager_DataLinkOperationOccurred(object sender, DataLinkEventArgs e)
        {
            // Only link additions and deletions are handled; other actions, a hidden palette, a
            // custom view and a rebuild in progress return at once.
            if (e.Action != DataLinkAction.Add && e.Action != DataLinkAction.Delete)
            {
                return;
            }

            if (!Visible)
            {
                return;
            }

            if (this.ControlType == PnPControlType.CustomView)
            {
                return;
            }

            try
            {
                if (m_isInDatabaseSetupProcess)
                {
                    return;
                }

                // In the report view this handler neither adds tree nodes nor scrolls.
                if (ModeId == "ReportView")
                {
                    TreeNode selected = m_treeView.TreeView.SelectedNode;
                    if (selected != null)
                    {
                        int level = selected.Level;
                    }
                    return;
                }

                string rowClassName = DLManager.GetObjectClassname(e.RowId);
                // Rows of the links, drawings and connector tables, and rows with no class name,
                // get no tree node.
                if (string.IsNullOrEmpty(rowClassName) ||
                    PnPDatabase.CompareIdentifiers(rowClassName, LINKSTABLE) == 0 ||
                    PnPDatabase.CompareIdentifiers(rowClassName, DRAWINGSTABLE) == 0 ||
                    PnPDatabase.CompareIdentifiers(rowClassName, P3DCONNECTORSTABLE) == 0)
                {
                    return;
                }

                // No node yet means the first row of its class, so a node is added; more than one
                // match ends here. The count from before the add is kept, so EnableRevClouds below
                // runs only when the node already existed.
                TreeNode[] nodes = m_treeView.Find(rowClassName, true);
                if (nodes.Length == 0)
                {
                    AddAssetNodeToTree(rowClassName);
                }
                else if (nodes.Length > 1)
                {
                    return;
                }

                PnPRow row = pnpDatabase.Tables[PnPDatabase.PnPBase].Rows.Find(e.RowId);

                // Outside a command the grid follows the new row at once; inside a command only
                // the class and row id are recorded, and CommandEnded acts on the last one.
                if (!m_bCommandActive)
                {
                    if (row != null && row[PnPDatabase.PnPID] != null)
                    {
                        m_gridView.isComponentNewCreated = true;
                        // ScrollToAsset is asked to follow the new row only when Show Selected is
                        // off; with it on, the pickfirst selection decides what the grid shows.
                        if (!ShowSelected)
                        {
                            ScrollToAsset(rowClassName, row.RowId);
                        }
                    }

                    if (ShowSelected)
                    {
                        ShowImpliedSelection();
                    }

                    if (nodes.Length == 1)
                    {
                        m_gridView.EnableRevClouds();
                    }
                    HandleBlankColumns();
                }
                else
                {
                    if (row != null && row[PnPDatabase.PnPID] != null && pnpDatabase.Tables.Contains(rowClassName))
                    {
                        PnPTable table = pnpDatabase.Tables[rowClassName];
                        // Only rows whose table is a kind of engineering item or pipe line group
                        // are recorded; a later such row in the same command replaces an earlier
                        // one.
                        if (table.IsKindOf(ENGINEERINGITEMSTABLE)
                            || table.IsKindOf(PIPELINEGROUPTABLE))
                        {
                            m_gridView.isComponentNewCreated = true;
                            m_className = rowClassName;
                            m_rowId = row.RowId;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void DeletingClassNode(string className)
        {
            try
            {
                // A class is recorded for CommandEnded only when exactly one tree node carries its
                // name and a command is running; outside a command nothing happens.
                TreeNode[] nodes = m_treeView.Find(className, true);
                if (nodes.Length != 1)
                {
                    return;
                }
                if (m_bCommandActive)
                {
                    TreeNode node = nodes[0];
                    m_classesDeleted[node.Name] = false;
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Inserts a node for a class that has no tree node yet, creating nodes for missing base
        /// classes on the way up. Example: class C whose base B has no node, and B's base A has
        /// one, gives a new B node holding C, added under A. If the chain reaches PnPBase without a
        /// found ancestor, the top new node becomes a root; an empty base name rebuilds both
        /// controls instead; an ancestor matched more than once adds nothing.
        /// </summary>
        public void AddAssetNodeToTree(string className)
        {
            PnPTable table = null;
            string displayName = null;
            Project p = ProjectPart;
            if (p == null)
            {
                return;
            }
            // Set only when the class's direct base is PipeLines or SignalLines and has no node;
            // after the insert the matching group node is moved under the lines node by its
            // display name.
            string groupName = string.Empty;
            try
            {

                table = pnpDatabase.Tables[className];
                displayName = p.GetClassDisplayName(table.Name);
                TreeNode newNode = new TreeNode(displayName);
                newNode.Name = className;
                // Each created node is expanded, so the new class shows once inserted.
                newNode.Expand();
                String baseTableName = table.BaseTableName;
                TreeNode[] foundNodes = m_treeView.Find(baseTableName, true);
                if (foundNodes.Length == 0)
                {
                    if (baseTableName == PIPELINES)
                    {
                        groupName = PIPELINEGROUPTABLE;
                    }
                    else if (baseTableName == SIGNALLINES)
                    {
                        groupName = SINGALINEGROUPTABLE;
                    }
                }
                // Each pass wraps the node built so far in a node for its base table and moves one
                // level up; the loop ends when an ancestor node exists, or the next base is empty
                // or PnPBase.
                while (foundNodes.Length == 0 && PnPDatabase.CompareIdentifiers(baseTableName, PnPDatabase.PnPBase) != 0)
                {
                    table = pnpDatabase.Tables[baseTableName];
                    displayName = p.GetClassDisplayName(table.Name);
                    TreeNode group = new TreeNode(displayName){Name = baseTableName};
                    group.Nodes.Add(newNode);
                    newNode = group;
                    newNode.Expand();
                    className = baseTableName;
                    baseTableName = table.BaseTableName;
                    if (string.IsNullOrEmpty(baseTableName) ||
                        PnPDatabase.CompareIdentifiers(baseTableName, PnPDatabase.PnPBase) == 0)
                    {
                        break;
                    }
                    foundNodes = m_treeView.Find(baseTableName, true);
                }

                if (baseTableName == null || baseTableName == string.Empty)
                {
                    InitializeControls();
                }
                else if (baseTableName == PnPDatabase.PnPBase)
                {
                    m_treeView.TreeView.Nodes.Add(newNode);
                }
                else if (foundNodes.Length == 1)
                {
                    foundNodes[0].Nodes.Add(newNode);
                }
                else
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            // This runs after the try block, so the group move is attempted even when the insert
            // above failed.
            if (!string.IsNullOrEmpty(groupName))
            {
                displayName = p.GetClassDisplayName(groupName);
                m_treeView.MoveGroupNodeUnderLines(displayName, groupName);
            }
        }

        public void ScrollToReportNode(string nodeName)
        {
            // Needs exactly one node with the given name; its ancestors are expanded so it is
            // visible, then it becomes the selected node.
            if (string.IsNullOrEmpty(nodeName))
            {
                return;
            }
            try
            {
                TreeNode[] nodes = m_treeView.Find(nodeName, true);
                if (nodes.Length != 1)
                {
                    return;
                }
                TreeNode node = nodes[0];
                for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
                {
                    parent.Expand();
                }
                m_treeView.TreeView.SelectedNode = node;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// Hides the UserControl.Visible property and uses the visibility
        /// of the palette set instead.
        /// </summary>
        public new bool Visible
        {
            // Each unqualified Visible check in this class reads the palette set, so the frame
            // counts as hidden when the palette is closed even if the control itself is shown.
            // Assigning shows or hides the whole palette.
            get { return m_ps.Visible; }
            set { m_ps.Visible = value; }
        }

        public void ScrollToAsset(string assetName, int rowId)
        {
            // Default overload: the grid scrolls only when the asset's top tree ancestor is the
            // engineering items node.
            ScrollToAsset(assetName, rowId, false);
        }

        public void ScrollToAsset(string assetName, int pnpID, bool bScrollToAllClasses)
        {
            try
            {
                // Outside the report view the asset's node is found by class name and all its
                // ancestors are expanded; node ends at the root of that branch.
                if (ModeId != "ReportView")
                {
                    TreeNode[] addedNodes = m_treeView.Find(assetName, true);
                    if (addedNodes.Length != 1)
                    {
                        return;
                    }
                    TreeNode node = addedNodes[0];
                    TreeNode parent = node.Parent;
                    while (parent != null)
                    {
                        parent.Expand();
                        node = parent;
                        parent = node.Parent;
                    }
                    // The node is selected and the grid scrolled to the row only if the caller
                    // allowed any class or the branch root is the engineering items node;
                    // otherwise the ancestors stay expanded but the selection does not move.
                    if (bScrollToAllClasses || node.Name == ENGINEERINGITEMSTABLE)
                    {
                        m_treeView.TreeView.SelectedNode = addedNodes[0];
                        m_gridView.ScrollToAsset(assetName, pnpID);
                    }
                }
                else
                {
                    // In the report view the selected report is kept when its query's primary
                    // table name equals assetName; otherwise a matching report node is searched. A
                    // tag of another type or an unreadable report file throws and goes to
                    // HandleException.
                    TreeNode selected = null;
                    //if selected node is a child report, then selected it
                    if (m_treeView.TreeView.SelectedNode != null)
                    {
                        TreeNodeTag tag = (TreeNodeTag) m_treeView.TreeView.SelectedNode.Tag;
                        if (tag != null &&
                            PnPQueryDefinition.FromXmlFile(tag.ReportFileName).PrimaryTableName.Name == assetName)
                        {
                            selected = m_treeView.TreeView.SelectedNode;
                        }
                    }
                    
                    if (selected == null)
                    {
                        selected = m_treeView.FindReportNode(assetName);
                    }
                    if (selected == null)
                    {
                        return;
                    }
                    selected.Parent.Expand();
                    m_treeView.TreeView.SelectedNode = selected;
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
        #endregion

        #region Private methods

        private void ResetControls()
        {
            try
            {
                // Clears both controls; RefreshFrame pairs it with InitializeControls to rebuild
                // them.
                m_treeView.Reset();
                m_gridView.Reset();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void InitializeControls()
        {
            try
            {
                // Fills the tree and grid from the current part; AddAssetNodeToTree falls back to
                // it when a class chain has no base name.
                m_treeView.Initialize();
                m_gridView.Initialize();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void RegisterEventHandler()
        {
            try
            {
                // Subscribes to the document collection, project and palette events, and to
                // command and selection events of each document already open. Documents opened
                // later are hooked in DocumentManager_DocumentCreated and unhooked in
                // DocumentManager_DocumentToBeDestroyed.
                Application.DocumentManager.DocumentToBeDeactivated +=
                    new DocumentCollectionEventHandler(DocumentManager_DocumentToBeDeactivated);
                Application.DocumentManager.DocumentBecameCurrent +=
                    new DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
                Application.DocumentManager.DocumentDestroyed +=
                    new DocumentDestroyedEventHandler(DocumentManager_DocumentDestroyed);
                Application.DocumentManager.DocumentCreated +=
                    new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);
                Application.DocumentManager.DocumentToBeDestroyed +=
                    new DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
                Application.DocumentManager.DocumentCreateStarted +=
                    new DocumentCollectionEventHandler(DocumentManager_DocumentCreateStarted);
                // The same project close is also handled by OnCloseProject from the constructor;
                // this handler hides the palette and saves grid state.
                PlantApplication.CurrentProjectToBeClosedEvent +=
                    new PlantApplication.CurrentProjectToBeClosedEventHandler(Project_CurrentProjectCloseEvent);
                Project.AddOrRemoveDrawingEvent +=
                    new AddOrRemoveDrawingEventHandler(Project_AddOrRemoveDrawingEvent);
                foreach (Document document in Application.DocumentManager)
                {
                    document.ImpliedSelectionChanged +=
                        new EventHandler(Editor_ImpliedSelectionChanged);
                    document.CommandEnded +=
                        new CommandEventHandler(Document_CommandInputEnd);
                    document.CommandWillStart +=
                        new CommandEventHandler(Document_CommandWillStart);
                    document.CommandCancelled +=
                        new CommandEventHandler(Document_CommandCancelled);
                    document.Editor.SelectionAdded +=
                        new SelectionAddedEventHandler(Editor_SelectionAdded);
                }
                m_ps.StateChanged += new PaletteSetStateEventHandler(m_ps_StateChanged);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void Editor_SelectionAdded(object sender, SelectionAddedEventArgs e)
        {
            try
            {
                // Acts only with a project part, a visible palette and Show Selected on, and only
                // for pickfirst selections with or without the sub-selection flag; other selection
                // passes leave the grid alone.
                if (ProjectPart == null)
                {
                    return;
                }
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                if (!Visible)
                {
                    return;
                }

                if (!ShowSelected)
                {
                    return;
                }
                if (e.Flags != SelectionFlags.PickfirstSet && e.Flags != (SelectionFlags.PickfirstSet | SelectionFlags.SubSelection))
                {
                    return;
                }
                // Collects grid row ids for the added objects; a row id of 0 or less is dropped
                // and lookups that throw are skipped.
                PnPRowIdArray rowids = new PnPRowIdArray();
                foreach (SelectedObject addedObj in e.AddedObjects)
                {
                    if (addedObj.SelectionMethod == SelectionMethod.Unavailable ||
                        addedObj.SelectionMethod == SelectionMethod.NonGraphical)
                    {
                        continue;
                    }
                    ObjectId id = addedObj.ObjectId;
                    // Sub-entity picks map each picked segment to its own row: the segment index
                    // from the sub-entity path is combined with the entity id, so one pick can add
                    // several rows.
                    if (addedObj.SelectionMethod == SelectionMethod.SubEntity)
                    {
                        SelectedSubObject[] subobjs = addedObj.GetSubentities();
                        if (subobjs == null || subobjs.Length == 0)
                        {
                            continue;
                        }
                        foreach (SelectedSubObject subObj in subobjs)
                        {
                            FullSubentityPath path = subObj.FullSubentityPath;
                            SubentityId subEntityId = path.SubentId;
                            int segIndex = (int)subEntityId.IndexPtr;
                            PpObjectId pid = DLManager.MakeAcPpObjectId(id, segIndex);
                            try
                            {
                                int rowid = DLManager.FindAcPpRowId(pid);
                                if (rowid > 0)
                                {
                                    rowids.AddLast(rowid);
                                }
                            }
                            catch
                            {
                                // do nothing
                            }
                        }
                    }
                    else
                    {

                        // Whole-object picks go through the show-implied-selection event, and only
                        // the ids left in its ResultSet are mapped to rows, so an object counts
                        // only if ResultSet includes it.
                        ObjectId[] ids = new ObjectId[] { id };
                        PnPDataManagerShowImpliedSelectionEventArgs e1 =
                            new PnPDataManagerShowImpliedSelectionEventArgs(DataManager, ids);
                        if (DataManager != null)
                        {
                            DataManager.FireShowImpliedSelection(this, e1);
                        }
                        if (e1.ResultSet != null && e1.ResultSet.Length > 0)
                        {
                            
                            foreach (ObjectId objid in e1.ResultSet)
                            {
                                PpObjectId pid = DLManager.MakeAcPpObjectId(objid);
                                try
                                {
                                    int rowid = DLManager.FindAcPpRowId(pid);
                                    if (rowid > 0)
                                    {
                                        rowids.AddLast(rowid);

                                        // The open-close transaction only reads; failures inside
                                        // it are ignored and it is committed anyway.
                                        using (OpenCloseTransaction tr = objid.Database.TransactionManager.StartOpenCloseTransaction())
                                        {
                                            try
                                            {
                                                DBObject obj = tr.GetObject(objid, OpenMode.ForRead);
                                                // A Group among the object's persistent reactors
                                                // that has its own row is moved to the end of the
                                                // list, so the group row, not the member, becomes
                                                // the last id SelectRows uses to choose the table.
                                                // Example: member row 12 in group row 40 gives the
                                                // order 12, 40.
                                                foreach (ObjectId o1 in obj.GetPersistentReactorIds())
                                                {
                                                    if (o1.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Group))))
                                                    {
                                                        pid = DLManager.MakeAcPpObjectId(o1);
                                                        try
                                                        {
                                                            rowid = DLManager.FindAcPpRowId(pid);
                                                            if (rowid > 0)
                                                            {
                                                                rowids.Remove(rowid);
                                                                rowids.AddLast(rowid);
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            // do nothing
                                                        }
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                // do nothing
                                            }
                                            tr.Commit();
                                        }
                                    }
                                }
                                catch
                                {
                                    // do nothing
                                }
                            }
                        }
                    }
                }

                if (rowids.Count == 0)
                {
                    return;
                }

                // The ids are copied and sorted so the same rows picked in a different order
                // compare equal. Example: a previous [4, 9] and a new pick order 9, 4 sort to [4,
                // 9], and nothing is redone.
                ArrayList selection = new ArrayList();
                foreach (int id in rowids)
                {
                    selection.Add(id);
                }
                selection.Sort();
                bool bChanged = false;
                if (m_lastSelection.Count == selection.Count)
                {
                    for (int i = 0; i < selection.Count; i++)
                    {
                        int oldrowid = (int)m_lastSelection[i];
                        int newrowid = (int)selection[i];
                        if (oldrowid != newrowid)
                        {
                            bChanged = true;
                            break;
                        }
                    }
                }
                else
                {
                    bChanged = true;
                }
                if (!bChanged)
                {
                    return;
                }
                m_lastSelection = selection;

                // The last id in pick order, not in sorted order, chooses the table to show.
                int rowIdinArgs = rowids.Last.Value;
                // The flag is saved and restored rather than cleared, so a nested call keeps the
                // outer value; Editor_ImpliedSelectionChanged returns early while it is true.
                bool saveCurFlag = m_bProcessingSelectionAdded;
                m_bProcessingSelectionAdded = true;
                try
                {
                    SelectRows(rowids, rowIdinArgs);
                }
                finally
                {
                    m_bProcessingSelectionAdded = saveCurFlag;
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void Editor_SelectionRemoved(object sender, SelectionRemovedEventArgs e)
        {
        }

        private void SelectRows(PnPRowIdArray rowids, int lastId)
        {
            // HighlightFromSelected is forced true for the whole call and restored in finally,
            // even when a custom view extension handles the selection and returns early.
            bool backup = m_gridView.HighlightFromSelected;
            m_gridView.HighlightFromSelected = true;
            try
            {
                // In a custom view an extension may take the selection; when it sets Handled the
                // grid is left alone.
                if (ControlType == PnPControlType.CustomView && DataManager != null)
                {
                    PnPDMCustomViewSelectRowsEventArgs args =
                        new PnPDMCustomViewSelectRowsEventArgs(DataManager, rowids, lastId);
                    DataManager.FireCustomViewSelectRows(this, args);

                    if (args.Handled)
                    {
                        return;
                    }
                }

                bool bSwitchTable = false;
                string rowClassName = string.Empty;

                // With a positive lastId, the class of that row is compared with the table of the
                // selected tree node; a switch is needed when the selected table is not a kind of
                // that class. If any lookup throws, no switch is made.
                if (lastId > 0)
                {
                    try
                    {
                        rowClassName = DLManager.GetObjectClassname(lastId);

                        string selTable = m_treeView.GetSelectedNode().Name;

                        if (pnpDatabase.Tables.Contains(selTable))
                        {
                            bSwitchTable = !(pnpDatabase.Tables[selTable].IsKindOf(rowClassName));
                        }
                    }
                    catch
                    {
                        // do nothing
                    }
                }

                // Project view moves to the row's class before selecting. Same table: select in
                // place. Different table: move to the row's class, then select only when Show
                // Selected is on. A lastId of 0 or less, as ShowImpliedSelection passes, selects
                // in the current table.
                if (lastId > 0)
                {
                    if (ModeId == "ProjectView")
                    {
                        ScrollToAsset(rowClassName, lastId, true);
                        m_gridView.SelectRows(rowids);
                    }
                    else if (!bSwitchTable)
                    {
                        m_gridView.SelectRows(rowids);
                    }
                    else
                    {
                        ScrollToAsset(rowClassName, lastId, true);
                        if (ShowSelected)
                        {
                            m_gridView.SelectRows(rowids);
                        }
                    }
                }
                else
                {
                    m_gridView.SelectRows(rowids);
                }
            }
            finally
            {
                m_gridView.HighlightFromSelected = backup;
            }
        }

        public void ShowImpliedSelection()
        {            
            try
            {
                if (ShowSelected)
                {
                    if (Application.DocumentManager.MdiActiveDocument == null)
                    {
                        return;
                    }
                    // When the application is not quiescent, the method returns if the editor
                    // itself is quiescent and goes on if the editor is busy.
                    if (!Application.IsQuiescent)
                    {
                        if (Application.DocumentManager.MdiActiveDocument.Editor.IsQuiescent)
                            return;
                    }
                    Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                    PromptSelectionResult selection = null;
                    // SelectionAdded is unhooked around SelectImplied and rehooked in finally, so
                    // reading the pickfirst set here does not re-enter Editor_SelectionAdded.
                    ed.SelectionAdded -= new SelectionAddedEventHandler(this.Editor_SelectionAdded);
                    try
                    {
                        selection = ed.SelectImplied();
                    }
                    finally
                    {
                        ed.SelectionAdded += new SelectionAddedEventHandler(this.Editor_SelectionAdded);
                    }
                    SelectionSet selSet = selection.Value;
                    // With no pickfirst set the stored selection is cleared and rows are shown
                    // again with false as the argument.
                    if (selSet == null)
                    {
                        m_lastSelection.Clear();
                        m_gridView.ShowAllRows(false);
                        return;
                    }

                    List<ObjectId> idList = new List<ObjectId>();
                    foreach (ObjectId id in selSet.GetObjectIds())
                    {
                        idList.Add(id);
                    }
                    // Extensions can add related objects; they are merged after the picked ids,
                    // without duplicates.
                    PnPDataManagerExtendShowSelectedEntitiesEventArgs e1 =
                        new PnPDataManagerExtendShowSelectedEntitiesEventArgs(DataManager, selSet.GetObjectIds());
                    if (DataManager != null)
                    {
                        DataManager.FireExtendShowSelectedEntities(this, e1);
                    }
                    ObjectId[] ids = e1.ResultSet;
                    if (ids != null)
                    {
                        foreach (ObjectId id in ids)
                        {
                            if (!idList.Contains(id))
                            {
                                idList.Add(id);
                            }
                        }
                    }

                    // Each object is mapped to a row id that goes both into the list for the grid
                    // and into m_lastSelection, which is then sorted; objects whose lookup throws
                    // are skipped.
                    PnPRowIdArray rowids = new PnPRowIdArray();

                    foreach (ObjectId id in idList)
                    {
                        try
                        {
                            int rowid = DLManager.FindAcPpRowId(id);
                            rowids.AddLast(rowid);
                            m_lastSelection.Add(rowid);
                        }
                        catch
                        {
                            // do nothing
                        }
                    }
                    m_lastSelection.Sort();

                    // Passing -1 makes SelectRows select within the current table without
                    // switching.
                    SelectRows(rowids, -1);
                }
                else
                {
                    // With Show Selected off all rows are shown, with true as the argument.
                    m_gridView.ShowAllRows(true);
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public Extents3d GetGeometricExtents(int rowId, int dwgId)
        {
            // An extension gets the first chance to supply the extents; if none sets Assigned, the
            // geometric extents of each entity linked to the row are unioned. A missing working
            // database, no linked objects or only non-entity objects return the default Extents3d.
            // An exception stops the loop and returns whatever was added so far.
            Extents3d rc = new Extents3d();

            bool bhandled = false;
            if (DataManager != null)
            {
                DataManagerGeometricExtentsEventArgs e = new DataManagerGeometricExtentsEventArgs(DataManager, rowId, dwgId);
                DataManager.FireExtentsNeed(this, e);
                bhandled = e.Assigned;
                rc = e.Extents;
            }

            if (!bhandled)
            {
                try
                {
                    if (HostApplicationServices.WorkingDatabase == null)
                        return rc;

                    DataLinksManager dlm = DLManager;
                    if (dlm != null)
                    {
                        PpObjectIdArray ids = dlm.FindAcPpObjectIds(rowId);
                        if (ids == null || ids.Count <= 0)
                        {
                            return rc;
                        }
                        foreach (PpObjectId id in ids)
                        {
                            ObjectId acId = dlm.MakeAcDbObjectId(id);
                            if (acId.IsNull)
                                continue;

                            DBObject obj = acId.GetObject(OpenMode.ForRead);
                            try
                            {
                                Entity ent = obj as Entity;
                                if (ent != null)
                                {
                                    rc.AddExtents(ent.GeometricExtents);
                                }
                            }
                            finally
                            {
                                // Each opened object is disposed in finally, entity or not.
                                obj.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                    //do nothing
                }
            }
            
            return rc;
        }

        /// <summary>
        /// Gets notification that the current project is about to close.
        /// </summary>
        private void Project_CurrentProjectCloseEvent()
        {
            // Hides the palette and saves the grid before the project closes; OnCloseProject
            // resets the controls for the same event.
            CloseDataManager();
        }

        /// <summary>
        /// Closes the data manager.
        /// </summary>
        private void CloseDataManager()
        {
            // Hiding the palette here sets m_isClosedForNoDoc, so DocumentManager_DocumentCreated
            // can show it again once a document with a valid project opens; a palette that was
            // already hidden is not marked and is not reopened.
            if (m_ps != null && m_ps.Visible)
            {
                m_ps.Visible = false;
                m_isClosedForNoDoc = true; //While No Doc, this variable is set to true.
            }

            // Grid state and column order are saved whether or not the palette was visible.
            if (m_ps != null && gridView != null)
            {
                m_gridView.SaveGridViewStatus();
                m_gridView.SerializeColumnOrder();
            }
        }

        //If the palette set visibility changed from False to True, then user turn on the palette set again. 
        //Refresh() needed here, since the ProjectPart might has changed.

        //If the visibility changed from True to False, then user turn off the palette set. 
        //In this case, the DataGridView may has some modified value that is not committed yet 
        //here we should end this edit to commit the changes.
        private void m_ps_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
            // Hidden plus a Show request means the palette is opening; the rebuild is forced
            // because Visible still reads false at this point and an unforced RefreshFrame would
            // return at once.
            if (!m_ps.Visible && e.NewState == StateEventIndex.Show)
            {
                RefreshFrame(true, true);
            }
            if (m_ps.Visible && e.NewState == StateEventIndex.Hide)
            {
                // The closing sequence runs under IsEditInProgress so a document switch raised
                // meanwhile does not rebuild the grid: extensions hear DMClosing first, then the
                // grid status is saved, pending edits are ended and the data source is disposed.
                IsEditInProgress = true;

                PnPDataManager.PnPDataManager.FireDataManagerApplicationEvent(this,
                    new PnPDataManagerApplicationEventArgs(DataManager, PnPDMOperationType.DMClosing));

                SaveGridViewStatus();
                gridView.EndEdit();
                gridView.DisposeDataSource();

                IsEditInProgress = false;
            }
        }

        //When we create a new file using 'New' command (ctrl + N), the current document has 
        //changed to new one. But we not intended to make datagrid refreshed. But unfortunately 
        //datagrid refreshed since the current project has changed. to fix this we first cancel
        //any edits happend on current grid and carry on the default project refresh behaviour
        //defined by other event handlers that bound to same event.
        private void DocumentManager_DocumentCreateStarted(object sender,
            DocumentCollectionEventArgs e)
        {
            m_gridView.ForceCancelGridEdit();
        }

        private void DocumentManager_DocumentDestroyed(object sender,
            DocumentDestroyedEventArgs e)
        {
            try
            {
                // Only closing the last document closes the data manager; other closes leave it.
                if (Application.DocumentManager.MdiActiveDocument == null)
                {
                    CloseDataManager();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void DocumentManager_DocumentCreated(object sender,
            DocumentCollectionEventArgs e)
        {
            try
            {
                //While no document, this variable is set to true from CloseDataManager.
                //When file is opened, set it to false
                if (m_ps != null && !m_ps.Visible && m_isClosedForNoDoc)
                {
                    // The palette is shown and the mark cleared only when CheckProjectStatus
                    // returns true; otherwise the mark stays for the next document.
                    if (AcPpDataGrid.CheckProjectStatus(ProjectPart, false))
                    {
                        m_ps.Visible = true;
                        m_isClosedForNoDoc = false;
                    }
                }
                // The new document gets the handlers RegisterEventHandler gave the documents
                // already open, plus SelectionRemoved.
                e.Document.CommandEnded +=
                    new CommandEventHandler(Document_CommandInputEnd);
                e.Document.ImpliedSelectionChanged +=
                    new EventHandler(Editor_ImpliedSelectionChanged);
                e.Document.CommandWillStart += new CommandEventHandler(Document_CommandWillStart);
                e.Document.CommandCancelled += new CommandEventHandler(Document_CommandCancelled);
                e.Document.Editor.SelectionAdded +=
                    new SelectionAddedEventHandler(Editor_SelectionAdded);
                e.Document.Editor.SelectionRemoved +=
                    new SelectionRemovedEventHandler(Editor_SelectionRemoved);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void DocumentManager_DocumentToBeDestroyed(
            object sender,
            DocumentCollectionEventArgs e)
        {
            // Pending cell edits are cancelled and the per-document handlers removed before the
            // document goes away.
            m_gridView.ForceCancelGridEdit();
            try
            {
                e.Document.CommandEnded -=
                    new CommandEventHandler(Document_CommandInputEnd);
                e.Document.ImpliedSelectionChanged -=
                    new EventHandler(Editor_ImpliedSelectionChanged);
                e.Document.CommandWillStart -= new CommandEventHandler(Document_CommandWillStart);
                e.Document.CommandCancelled -= new CommandEventHandler(Document_CommandCancelled);
                e.Document.Editor.SelectionAdded -=
                    new SelectionAddedEventHandler(Editor_SelectionAdded);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void Document_CommandInputEnd(object sender, CommandEventArgs e)
        {
            try
            {
                // Hide the palettes when cleanup is activated
                short isblockeditor = (short)Application.GetSystemVariable("BLOCKEDITOR");
                // CLEANSCREENON and CLEANSCREENOFF hide and show the palette; any other command
                // re-enables the frame when BLOCKEDITOR is zero or the command is BCLOSE.
                if (e.GlobalCommandName == "CLEANSCREENON")
                {
                    if (m_ps != null && m_ps.Visible)
                    {
                        m_ps.Visible = false;
                    }
                }
                else if (e.GlobalCommandName == "CLEANSCREENOFF")
                {
                    if (m_ps != null && !m_ps.Visible)
                    {
                        m_ps.Visible = true;
                    }
                }
                else if (isblockeditor == 0 || e.GlobalCommandName == "BCLOSE")
                {
                    Enabled = true;
                }

                // Command-end processing runs only while the palette is visible.
                if (Visible)
                {
                    this.CommandEnded(e.GlobalCommandName);
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void Document_CommandCancelled(
            object sender,
            CommandEventArgs e)
        {
            try
            {
                if (e.GlobalCommandName == "-BEDIT")
                {
                    //BEDIT command can't be cacheled by -BEDIT command, 
                    //so if editor is still locked by "BEDIT", it means 
                    //BEDIT command is cancelled.
                    short isblockeditor = (short)Application.GetSystemVariable("BLOCKEDITOR");
                    Enabled = (isblockeditor == 0);
                }

                // A cancelled command flushes the state collected since it started through the
                // same CommandEnded path as a finished one.
                if (Visible)
                {
                    CommandEnded(e.GlobalCommandName);
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void Document_CommandWillStart(
            object sender,
            CommandEventArgs e)
        {
            try
            {
                // BEDIT and -BEDIT disable the frame at start; the end and cancel handlers enable
                // it again based on BLOCKEDITOR.
                if (e.GlobalCommandName == "BEDIT" || e.GlobalCommandName == "-BEDIT")
                {
                    Enabled = false;
                }

                // While Show Selected is on, the grid is disconnected from row events for the
                // command; the returned value is kept so CommandEnded can hand it back.
                if (ShowSelected)
                {
                    m_bDisconnected = m_gridView.DisconnectFromRowEvents(true);
                }

                // Starts a fresh per-command record; the data link and delete handlers now record
                // instead of updating the grid.
                m_bCommandActive = true;

                m_classesDeleted.Clear();
                m_className = null;
                m_classRowDeleted.Clear();
                m_rowId = -1;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
        //Fire event when command succeeded
        internal void CommandEnded(string cmdName)
        {
            try
            {
                // If a class that lost rows during the command is no longer among the classes with
                // content, the frame is rebuilt once. In modes other than drawing and project view
                // GetClassesWithContent returns an empty dictionary, so any recorded class
                // triggers the rebuild.
                if (m_classesDeleted.Count > 0)
                {
                    Dictionary<string, bool> classes = GetClassesWithContent(DLManager);
                    foreach (KeyValuePair<string, bool> pair in m_classesDeleted)
                    {
                        if (!classes.ContainsKey(pair.Key))
                        {
                            RefreshFrame(true);
                            break;
                        }
                    }
                }
                Project p = ProjectPart;
                TreeNode selected = m_treeView.TreeView.SelectedNode;
                // A row recorded by DLManager_DataLinkOperationOccurred is scrolled to, or the
                // pickfirst selection is shown instead when Show Selected is on; blank columns are
                // then re-evaluated.
                if (!string.IsNullOrEmpty(m_className) && m_rowId != -1)
                {
                    if (!ShowSelected)
                    {
                        ScrollToAsset(m_className, m_rowId);
                    }
                    else
                    {
                        ShowImpliedSelection();
                    }
                    HandleBlankColumns();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                // Computed before the state below is reset: any deleted class, deleted row or
                // recorded new row asks for a search refresh. Example: a command that only deleted
                // rows leaves m_classRowDeleted non-empty, so RefreshDataGrid runs.
                bool refreshNeeded =
                    m_classesDeleted.Count > 0 || m_classRowDeleted.Count > 0 ||
                    (!string.IsNullOrEmpty(m_className) && m_rowId != -1);
                m_className = null;
                m_rowId = -1;
                m_bCommandActive = false;
                m_classesDeleted.Clear();
                // Hands back the value DisconnectFromRowEvents returned at command start, but only
                // when Show Selected is on now.
                if (ShowSelected)
                {
                    m_gridView.DisconnectFromRowEvents(m_bDisconnected);
                }

                if (refreshNeeded)
                {
                    RefreshDataGrid();
                }
            }
        }

        #endregion Private methods

        #region Properties

        public bool FilterTree
        {
            // Reads the filter button; assigning true checks it, which raises CheckedChanged when
            // it was unchecked, and assigning false leaves the button as it is.
            get { return m_toolBtnFilter.Checked; }
            set
            {
                if (value)
                {
                    m_toolBtnFilter.CheckState = CheckState.Checked;
                }
            }
        }

        public bool IsEditInProgress
        {
            // Gate read by DocumentBecameCurrent; m_ps_StateChanged sets it around grid teardown.
            get { return m_bIsEditInProgress; }
            set { m_bIsEditInProgress = value; }
        }

        public bool ShowSelected
        {
            get { return m_toolBtnShowSelected.Checked; }
        }

        public bool HideBlank
        {
            get { return m_toolBtnHideBlank.Checked; }
        }

        public bool DoZoom
        {
            // Zoom counts only when the button is both checked and enabled;
            // EnableZoomShowSelectButton disables it for an empty grid.
            get { return m_toolBtnZoom.Checked && m_toolBtnZoom.Enabled; }
        }

        public bool DoScroll
        {
            get { return m_toolBtnClearFilter.Checked; }
        }

        DataLinksManager DLManager
        {
            get
            {
                // Throws when there is no project part, so callers rely on their surrounding try
                // blocks; a part without a data links manager returns null.
                Project p = ProjectPart;
                if (p == null)
                    throw new System.Exception("No current project");
                return p.DataLinksManager;
            }
        }

        // Gets and/or sets the current ProjectPart being edited
        public Project ProjectPart
        {
            get { return m_ProjectPart; }
            set
            {
                // Assigning the same part does nothing. Otherwise extensions are asked in turn
                // whether one handles the new part, and the part-changing event fires whether or
                // not one does.
                if (m_ProjectPart != value)
                {
                    PnPDataManagerProjectPartChangingEventArgs e1 =
                        new PnPDataManagerProjectPartChangingEventArgs(DataManager, m_ProjectPart, value);
                    bool handled = false;
                    if (DataManager != null)
                    {
                        foreach (string name in DataManager.ExtensionNames)
                        {
                            IDataManagerExtension pnpExt = DataManager.FindExtension(name);
                            if (pnpExt != null && pnpExt.HandlesProjectPart(value))
                            {
                                handled = true;
                                break;
                            }
                        }
                        DataManager.FireProjectPartChanging(this, e1);
                    }

                    // The old part's row handlers are unhooked before the new part's handlers
                    // are hooked. The saved grid states are cleared only when clearing to null.
                    if (m_ProjectPart != null)
                    {
                        UnRegisterRowAddedEventHandler(value == null);
                    }

                    // If an extension handles the new part it is taken as given; otherwise the
                    // event's After value is used, which its handlers may have replaced.
                    if (handled)
                    {
                        m_ProjectPart = value;
                    }
                    else
                    {
                        m_ProjectPart = e1.After;
                    }


                    // Row handlers are hooked only for a part that has a data links manager.
                    if (m_ProjectPart != null && m_ProjectPart.DataLinksManager != null)
                    {
                        RegisterRowAddedEventHandler();
                    }
                }
            }
        }

        public PnPControlType ControlType
        {
            get { return m_dataModeCombo.ControlType; }
        }

        public string ModeId
        {
            get { return m_dataModeCombo.SelectedDataMode; }
        }

        public void SetProjectPartAndControl(Project prj, string modeId, bool bForceRefresh)
        {
            // Whether to refresh is decided before anything changes: a different part, a different
            // mode or bForceRefresh. The grid status is saved before the part switch so it is
            // stored under the old part.
            bool bDoRefresh = false;
            if (ProjectPart != prj || DataModeId != modeId || bForceRefresh)
            {
                bDoRefresh = true;
            }

            SaveGridViewStatus();
            ProjectPart = prj;
            bool bRefreshDone = SetDataModeId(modeId);
            // When an extension handled the mode change no further refresh is done; otherwise
            // RefreshFrame runs without forcing, which does nothing while the palette is hidden.
            if (bDoRefresh && !bRefreshDone)
            {
                RefreshFrame(true, false);
            }
        }
        #endregion Properties

        #region Control event handlers

        private void m_treeView_PnIDTreeViewAfterSelect(
            object sender,
            TreeViewEventArgs e)
        {
            try
            {
                if (e.Node == null)
                {
                    return;
                }
                Project p = ProjectPart;
                if (p == null)
                {
                    return;
                }
                // Report nodes show their report against the part prepared for reports and stop if
                // none can be prepared; class nodes show the table in project or drawing form by
                // the current mode.
                if (e.Node.Tag != null && e.Node.Tag.ToString() == REPORTNODE)
                {
                    Project tempDwgProj = PrepareProjectPartForReport();
                    if (tempDwgProj == null)
                    {
                        return;
                    }

                    m_gridView.DisplayReportView(e.Node.Name, ((TreeNodeTag)e.Node.Tag).ReportFileName,
                        false, false, tempDwgProj);
                }
                else if (ModeId == "ProjectView")
                {
                    m_gridView.DisplayTableProjectView(e.Node.Name, p);
                }
                else
                {
                    m_gridView.DisplayTableView(e.Node.Name, p);
                }
                // After the new table is bound, the pickfirst selection, blank column hiding, zoom
                // and the active search are applied again, in that order.
                ShowImpliedSelection();
                HandleBlankColumns();
                zoomToEntity();
                RefreshDataGrid();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void SetDataSource(string viewName, PnPTable table, PnPDataView dataView)
        {
            // The old data source is disposed before the new one is bound, and the grid takes the
            // frame's current part; blank column hiding and zoom then run for the new rows.
            m_gridView.DisposeDataSource();
            m_gridView.ProjectPart = ProjectPart;
            m_gridView.SetDataGridViewSource(viewName, table, dataView);
            m_gridView.ResetDataGridControls();
            HandleBlankColumns();
            zoomToEntity();
        }

        internal void SetDataSource(string viewName, PnPQuery qry, PnPRowIdArray rowids)
        {
            m_gridView.DisposeDataSource();
            m_gridView.ProjectPart = ProjectPart;
            // The query overload wraps the query and its row ids in a new PnPDataView before
            // binding.
            PnPDataView dataView = new PnPDataView(qry, null, rowids);
            m_gridView.SetDataGridViewSource(viewName, qry, dataView, false);
            m_gridView.ResetDataGridControls();
            HandleBlankColumns();
            zoomToEntity();
        }

        private Project PrepareProjectPartForReport()
        {
            // A null result means no report can be shown, and callers return early on it.
            return AcPpDataGrid.PrepareProjectPartForReport(ProjectPart);
        }

        private bool FireButtonClickEvent(string buttonName)
        {
            try
            {
                // Any cell edit is ended before an extension sees the click. The name is looked up
                // on the extension export strip first, then the import strip, and the extension's
                // CancelSystemHandling flag is returned. No matching button, or any exception,
                // gives false, so the built-in action runs.
                m_gridView.EndEdit();
                PnPDMToolStripItem toolStripItem = null;
                if (DataManager.DMToolStripMenu.ExportToolStrip.Items.Contains(buttonName))
                {
                    toolStripItem = DataManager.DMToolStripMenu.ExportToolStrip.Items[buttonName];
                }
                else if (DataManager.DMToolStripMenu.ImportToolStrip.Items.Contains(buttonName))
                {
                    toolStripItem = DataManager.DMToolStripMenu.ImportToolStrip.Items[buttonName];
                }

                PnPDMToolStripButton button = toolStripItem as PnPDMToolStripButton;

                if (button != null)
                {
                    PnPDMToolStripEventArgs args = new PnPDMToolStripEventArgs(DataManager);
                    button.FireClicked(args);
                    return args.CancelSystemHandling;
                }
            }
            catch
            {
                // do nothing
            }
            return false;
        }

        private void m_toolBtnExport_Click(object sender, System.EventArgs e)
        {
            // Each toolbar handler follows this pattern: a true result means an extension took
            // over the click.
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonExport))
            {
                return;
            }

            try
            {
                ExportClick();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void ExportClick()
        {
            // Each flag blocks the other action, so import and export cannot overlap. The export
            // flag is reset even when ExportExcel throws.
            if (!m_exportClicked && !m_importClicked)
            {
                m_exportClicked = true;
                try
                {
                    // The node name is the selected tree node's Name, or in a custom view the text
                    // of the current tag; it stays null when neither exists.
                    string nodeName = null;
                    if (ControlType != PnPControlType.CustomView)
                    {
                        TreeNode selected = m_treeView.GetSelectedNode();
                        if (selected != null)
                        {
                            nodeName = selected.Name;
                        }
                    }
                    else
                    {
                        PnPTagInfo taginfo = DataManager.DMTreeView.CurrentNodeTag;
                        if (taginfo != null)
                            nodeName = taginfo.Text;
                    }

                    m_gridView.ExportExcel(nodeName);
                }
                finally
                {
                    m_exportClicked = false;
                }
            }
        }

        private void m_toolBtnImport_Click(object sender, System.EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonImport))
            {
                return;
            }

            try
            {
                ImportClick();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void ImportClick()
        {
            try
            {
                // Shares the overlap guard with ExportClick; m_importClicked is reset on normal
                // completion, on the warning path and in the catch block.
                if (!m_importClicked && !m_exportClicked)
                {
                    m_importClicked = true;
                    TreeNode selected = m_treeView.GetSelectedNode();
                    string nodeName = string.Empty;

                    if (selected != null)
                    {
                        nodeName = selected.Name;
                    }

                    // The report view imports against the prepared report part and allows a null
                    // node name. A custom view uses the current tag's text, or empty text without
                    // a tag. Other views need a selected node and show a warning without one.
                    if (ModeId == "ReportView")
                    {
                        nodeName = (selected == null) ? null : selected.Name;
                        Project prj = PrepareProjectPartForReport();
                        m_gridView.ImportExcel(nodeName, prj);
                    }
                    else
                    {
                        if (ControlType == PnPControlType.CustomView)
                        {
                            PnPTagInfo info = DataManager.DMTreeView.CurrentNodeTag;
                            if (info == null)
                            {
                                nodeName = string.Empty;
                            }
                            else
                            {
                                nodeName = info.Text;
                            }
                        }
                        else if (string.IsNullOrEmpty(nodeName))
                        {
                            System.Windows.Forms.MessageBox.Show(
                            Properties.Resources.IDS_Import_NotSelectNode,
                            Properties.Resources.IDS_EXCEL_ImportErrorTitle,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                            m_importClicked = false;
                            return;
                        }
                        m_gridView.ImportExcel(nodeName, ProjectPart);
                    }

                    m_importClicked = false;
                }
            }
            catch (System.Exception ex)
            {
                m_importClicked = false;
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnPrint_Click(object sender, System.EventArgs e)
        {
            // The edit is ended before the extension check; FireButtonClickEvent ends it again.
            m_gridView.EndEdit();
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonPrint))
            {
                return;
            }

            try
            {
                // The handler is detached while PrintView runs and reattached in finally, so
                // clicks on the button during printing do nothing.
                m_toolBtnPrint.Click -= new System.EventHandler(this.m_toolBtnPrint_Click);
                m_gridView.PrintView();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                m_toolBtnPrint.Click += new System.EventHandler(this.m_toolBtnPrint_Click);
            }
        }

        private void m_toolBtnFilter_Click(object sender, EventArgs e)
        {
            try
            {
                if (FilterTree)
                {
                    m_treeView.Reset();
                    m_treeView.Initialize();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnFilter_CheckedChanged(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonFilterTree))
            {
                return;
            }
            try
            {
                // The tree is rebuilt under the new filter state and the old selection restored by
                // node Name. Example: if the previously selected class is filtered out, the first
                // root node is selected; if the tree comes back empty, the selection is cleared
                // and the grid reset.
                TreeNode selected = m_treeView.TreeView.SelectedNode;
                string oldNodeName = string.Empty;
                if (selected != null)
                {
                    oldNodeName = selected.Name;
                }

                m_treeView.Reset();
                m_treeView.Initialize();

                TreeNode[] result = m_treeView.TreeView.Nodes.Find(oldNodeName, true);

                if (result != null && result.Length != 0)
                {
                    m_treeView.TreeView.SelectedNode = result[0];
                }
                else if (m_treeView.TreeView.Nodes.Count == 0)
                {
                    m_treeView.TreeView.SelectedNode = null;
                    m_gridView.Reset();
                }
                else
                {
                    m_treeView.TreeView.SelectedNode = m_treeView.TreeView.Nodes[0];
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnShowSelected_CheckedChanged(object sender, System.EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonShowSelected))
            {
                return;
            }

            try
            {
                // Turning it on clears stored spec ids and puts the current-selection label in the
                // disabled search box; GetSearchBoxStatus reads that label as no query, so no text
                // search runs. Turning it off restores the placeholder and enables the box and
                // chevron. ShowImpliedSelection then applies the new state.
                if (m_toolBtnShowSelected.Checked)
                {
                    m_toolBtnShowSelected.ToolTipText = Properties.Resources.IDS_Tooltip_ShowSelectedOff;
                    ClearSearchDataGrid();
                    m_textBoxSearch.Text = Properties.Resources.IDS_CURRENT_SELECTION;
                    m_textBoxSearch.Enabled = false;
                    m_btnChevron.Enabled = false;
                }
                else
                {
                    m_toolBtnShowSelected.ToolTipText = Properties.Resources.IDS_Tooltip_ShowSelectedOn;
                    m_textBoxSearch.Enabled = true;
                    m_btnChevron.Enabled = true;
                    m_textBoxSearch.Text = Properties.Resources.IDS_PLACEHOLDER_SEARCHDM;
                }
                ShowImpliedSelection();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void UpdateXDBReferences(PnPDataManager.PnPDataManager dm, string tableName)
        {
            // Refresh LVs stored in memory
            var refs = XDbReferenceLoader.GetTableReferences(dm, tableName);
            refs?.Where(x => x.IsExtension).ToList()?.ForEach(vp => { vp.ResetCache(); });
            refs?.Where(x => !x.IsExtension).ToList()?.ForEach(ep => { ep.Fill(); });
        }

        private void m_toolBtnRefresh_MouseDown(object sender, MouseEventArgs e)
        {
            m_gridView.ShowSearchBar(true);
        }

        private void m_toolBtnRefresh_Click(object sender, System.EventArgs e)
        {
            // The status is saved before the extension check, so it is kept even when an extension
            // takes over. A failure while updating cached references is ignored, and the frame is
            // still rebuilt with true for ignoredSaveStatus.
            SaveGridViewStatus();
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonRefresh))
            {
                return;
            }

            try
            {
                var node = m_treeView.GetSelectedNode();
                var table = node?.Name;
                UpdateXDBReferences(m_dm, table);
            }
            catch
            {
                // silently move on if we cannot update the references cache;
            }

            RefreshFrame(true);
            m_gridView.ShowSearchBar(false);
        }

        private void m_toolBtnSyncSymbols_Click(object sender, System.EventArgs e)
        {
            // No built-in action: the click only saves grid status and informs extensions.
            SaveGridViewStatus();
            FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonSyncSymbols);
        }

        private void CollectVisibleCustomTags(PnPTagInfo[] ts, ArrayList visibletags)
        {
            // Depth first, parent before children; only visible tags are added and descended into.
            // Example: a visible root whose child is hidden yields just the root, even if that
            // hidden child has visible children.
            foreach (PnPTagInfo taginfo in ts)
            {
                if (taginfo.IsVisible)
                {
                    visibletags.Add(taginfo);
                    PnPTagInfo[] tis = DataManager.DMTreeView.GetChildrenNodes(taginfo);
                    CollectVisibleCustomTags(tis, visibletags);
                }
            }
        }

        public void RefreshFrame(bool ignoredSaveStatus)
        {
            // Forces the rebuild even while the palette is hidden.
            RefreshFrame(ignoredSaveStatus, true);
        }
        public void RefreshFrame(bool ignoredSaveStatus, bool bForceRefresh)
        {
            // Without forcing, a hidden palette skips the rebuild.
            if (!Visible && !bForceRefresh)
            {
                return;
            }

            try
            {
                // This flag mutes DataLinkOperationOccurred while the tree is rebuilt. It is reset
                // on success and on failure.
                m_isInDatabaseSetupProcess = true;

                // What to restore is captured before the controls are reset: in a custom view the
                // current tag and every visible tag, otherwise the selected tree node.
                TreeNode node = null;
                PnPTagInfo tag = null;
                ArrayList visibletags = new ArrayList();
                if (ControlType == PnPControlType.CustomView && DataManager != null)
                {
                    tag = DataManager.DMTreeView.CurrentNodeTag;
                    PnPTagInfo[] rootTags = DataManager.DMTreeView.GetChildrenNodes(null);
                    CollectVisibleCustomTags(rootTags, visibletags);
                }
                else
                {
                    node = m_treeView.GetSelectedNode();
                }
                // The grid's IgnoredSaveStatus is set for the rebuild and cleared again after it.
                m_gridView.IgnoredSaveStatus = ignoredSaveStatus;
                ResetControls();
                // Custom views are not initialized here; extensions rebuild them through the
                // refresh-needed event and CustomDataView below.
                if (ControlType != PnPControlType.CustomView)
                {
                    InitializeControls();
                }
                if (DataManager != null)
                {
                    DataManagerEventArgs e = new DataManagerEventArgs(DataManager);
                    e.Force = true;
                    DataManager.FireRefreshNeeded(DataManager, e);
                }
                
                try
                {
                    CustomDataView.InitializeCustomDataManager(DataManager, false);
                }
                catch (System.Exception ex)
                {
                    AcPpDataGrid.HandleException(ex);
                }
                
                if (ControlType == PnPControlType.CustomView)
                {
                    CustomDataView.RefreshCurrentCustomTreeAndDataGrid(DataManager);
                    if (DataManager != null)
                    {
                        // Previously visible tags are made visible again before the current tag is
                        // restored; restoring can throw when the tag sits under a node not yet
                        // expanded, and then the first root becomes current.
                        foreach (PnPTagInfo info in visibletags)
                        {
                            DataManager.DMTreeView.EnsureVisible(info);
                        }
                        bool refetch = false;
                        if (tag != null)
                        {
                            try
                            {
                                DataManager.DMTreeView.EnsureVisible(tag);
                                DataManager.DMTreeView.CurrentNodeTag = tag;
                                refetch = true;
                            }
                            catch
                            {
                                //the previous node tag can be under the visible node so can't ensurevisible it yet, do nothing
                            }
                        }
                        if(m_treeView.TreeView.Nodes.Count != 0)
                            m_treeView.TreeView.Sort();
                        if (!refetch && node == null && m_treeView.TreeView.Nodes.Count != 0)
                        {
                            node = m_treeView.TreeView.Nodes[0];
                            StringCollection coll = new System.Collections.Specialized.StringCollection();
                            coll.Add(node.Name);
                            DataManager.DMTreeView.CurrentNode = coll;
                        }
                    }
                }
                else
                {
                    // The old node is restored by Name if it still exists, otherwise the first
                    // root, after sorting; an empty tree passes null to SetSelectedNode.
                    if (node != null)
                    {
                        TreeNode[] retNodes = m_treeView.TreeView.Nodes.Find(node.Name, true);
                        if (retNodes == null || retNodes.Length == 0)
                        {
                            node = null;
                        }
                    }
                    if (node == null && m_treeView.TreeView.Nodes.Count != 0)
                    {
                        node = m_treeView.TreeView.Nodes[0];
                    }
                    m_treeView.TreeView.Sort();
                    m_treeView.SetSelectedNode(node);
                }

                // The data link guard is lifted before the search is re-run and the theme
                // re-synced; the catch lifts it on failure as well.
                m_isInDatabaseSetupProcess = false;
                m_gridView.IgnoredSaveStatus = false;

                RefreshDataGrid();

                SyncTheme();
            }
            catch (System.Exception ex)
            {
                m_isInDatabaseSetupProcess = false;
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void DeleteAllEntries()
        {
            try
            {
                if (pnpDatabase != null)
                {
                    foreach (PnPTable table in pnpDatabase.Tables)
                    {
                        pnpDatabase.Tables[table.Name].Rows.Clear();
                    }
                    DLManager.RejectChanges();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonZoom))
            {
                return;
            }

            try
            {
                // The grid header is refreshed first; then, with an active document, the
                // ZOOMTOENTITY command is queued, preceded by a control string when the editor is
                // not quiescent.
                m_gridView.RefreshTopLeftHeader();
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                {
                    return;
                }

                if (!doc.Editor.IsQuiescent)
                {
                    doc.SendStringToExecute("\x03\x03", true, false, false);
                }
                doc.SendStringToExecute("_.ZOOMTOENTITY\n", true, false, false);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void zoomToEntity()
        {
            try
            {
                // The tooltip names what the next click does; the grid zooms while the button is
                // checked, reading Checked alone rather than DoZoom.
                if (m_toolBtnZoom.Checked)
                {
                    m_toolBtnZoom.ToolTipText = Properties.Resources.IDS_Tooltip_ZoomOff;
                }
                else
                {
                    m_toolBtnZoom.ToolTipText = Properties.Resources.IDS_Tooltip_ZoomOn;
                }

                if (m_toolBtnZoom.Checked)
                {
                    m_gridView.ZoomToEntity();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        public void SetCurrentValue(string strValue)
        {
            m_currentValueToolStripLabel.Text = strValue;
        }

        private void m_toolBtnReject_Click(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonReject))
            {
                return;
            }

            try
            {
                // Only the cell change is rejected; unlike accept, no entity update or search
                // refresh follows.
                m_gridView.RejectCellChange();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnAccept_Click(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonAccept))
            {
                return;
            }

            try
            {
                // UpdateEntities runs after the accept, and the search is re-applied last so it
                // works on the accepted values.
                m_gridView.AcceptCellChange();
                m_gridView.UpdateEntities();
                RefreshDataGrid();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnRejectAll_Click(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonRejectAll))
            {
                return;
            }

            try
            {
                m_gridView.RejectAllCellChange();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnAcceptAll_Click(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonAcceptAll))
            {
                return;
            }

            try
            {
                // After all changes are accepted the search is re-applied and the drawing
                // regenerated.
                m_gridView.AcceptAllCellChange();
                RefreshDataGrid();
                Utils.DwgRegen();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void m_toolBtnRevCloud_CheckedChanged(object sender, EventArgs e)
        {
            // Only extensions act on this toggle; the return value is not used.
            FireButtonClickEvent(PnPDataManagerToolStripMenu.ImportButtonHideRevisionClouds);
        }

        private void m_treeView_PnIDTreeViewBeforeSelect(
            object sender,
            TreeViewCancelEventArgs e)
        {
            try
            {
                // Saves the state of the node being left before the tree moves to another node.
                SaveGridViewStatus();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        // Save the current grid view status
        public void SaveGridViewStatus()
        {
            m_gridView.SaveGridViewStatus();
        }
        public void SaveGridViewStatus(string modeId)
        {
            // Lets the mode combo handler save under the mode being left rather than the current
            // one.
            m_gridView.SaveGridViewStatus(modeId);
        }

        public void RemoveCurrentFilter(string strAssetName)
        {
            m_gridView.RemoveCurrentFilter(strAssetName);
        }
        #endregion Control event handlers

        public void ExportExcel(string strNodeName)
        {
            // Calls the grid directly, without the overlap guard that ExportClick and ImportClick
            // apply.
            gridView.ExportExcel(strNodeName);
        }

        public void ImportExcel(string strNodeName)
        {
            gridView.ImportExcel(strNodeName, ProjectPart);
        }

        /// <summary>
        /// Resets the node's order to default.
        /// </summary>
        /// <param name="modeid">The mode id of the node selected.</param>
        /// <param name="name">The name of the node selected.</param>
        internal void ResetNodeColumnOrder(string modeid, string name)
        {
            m_gridView.ResetNodeColumnOrder(modeid, name);
        }

        /// <summary>
        /// Reset the current node's column order to default.
        /// </summary>
        public void resetColumnOrderClick()
        {
            m_gridView.resetCurrentNodeColumnOrder();
        }

        /// <summary>
        /// Reset the all child node's column order to default.
        /// </summary>
        public void resetAllChildColumnOrderClick()
        {
            m_gridView.resetAllChildNodeColumnOrder();
        }

        /// <summary>
        /// is the selected node is default or changed column order
        /// </summary>
        /// <param name="nodename"></param>
        /// <returns></returns>
        public bool IsCurrentDefaultColumnOrder(string nodename)
        {
            return m_gridView.IsCurrentDefaultColumnOrder(nodename);
        }

        public void PrintView()
        {
            gridView.PrintView();
        }

        public void EnableImportToolbar(bool bEnable)
        {
            // Accept and reject buttons follow bEnable; the revision cloud button also needs a
            // part that supports revision clouds and stays off otherwise.
            toolBtnAccept.Enabled = bEnable;
            toolBtnReject.Enabled = bEnable;
            toolBtnAcceptAll.Enabled = bEnable;
            toolBtnRejectAll.Enabled = bEnable;

            if (ProjectPart == null || !ProjectPart.SupportRevisionClouds)
            {
                toolBtnRevCloud.Enabled = false;
            }
            else
            {
                toolBtnRevCloud.Enabled = bEnable;
            }
        }

        /// <summary>
        /// Set the Forcus on Window
        /// </summary>
        public void SetFocusOnWindow()
        {
            Focus();
        }
        /// <summary>
        /// This method is cabled when "OnCloseProject" event is fired from PlantApplication.
        /// It is used to reset the controls of the control view.
        /// </summary>
        private void OnCloseProject()
        {
            // Controls are reset and re-initialized before ProjectPart is cleared; clearing to
            // null makes the setter unhook row events and drop the grid's persistent state.
            ResetControls();
            m_gridView.Initialize();
            m_treeView.Initialize();
            ProjectPart = null;
        }

        /// <summary>
        /// This method is cabled when "OnOpenProject" event is fired from PlantApplication
        /// It is used to refresh the current project part.
        /// </summary>
        private void OnOpenProject()
        {
            // A visible palette rebuilds through RefreshFrame; a hidden one only re-initializes
            // the grid and records the current document's part, leaving the rebuild to the next
            // show.
            if (Visible)
            {
                RefreshFrame(true);
            }
            else
            {
                m_gridView.Initialize();
                ProjectPart = PnPProjectUtils.GetProjectPartForCurrentDocument();
            }
        }

        private void m_toolBtnClearFilter_Click(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonRemoveFilter))
            {
                return;
            }

            RemoveFilter();
        }

        /// <summary>
        /// Removes the current filter.
        /// </summary>
        public void RemoveFilter()
        {
            // After the grid drops its filter the clear button is disabled until
            // EnableRemoveFilterButton turns it on, and the text search is re-applied.
            this.m_gridView.RemoveFilter();
            this.m_toolBtnClearFilter.Enabled = false;
            RefreshDataGrid();
        }

        public void EnableRemoveFilterButton(bool bEnable)
        {
            m_toolBtnClearFilter.Enabled = bEnable;
        }
        #region IDataManagerAPI members
        public string FindDrawing(int dbid)
        {
            PpObjectIdArray ids = null;

            // For a row without links, extensions may name related rows through the
            // zoom-to-selection event, and the first with linked objects is used; none gives null.
            // With several linked objects one in the active document is preferred, else the first.
            // The result is GetDrawingPath for that object's drawing id.
            if (!DLManager.HasLinks(dbid, false))
            {
                PnPRowIdArray rowids = new PnPRowIdArray();
                rowids.AddLast(dbid);
                PnPDataManagerZoomToSelectionEventArgs e =
                    new PnPDataManagerZoomToSelectionEventArgs(DataManager, rowids);
                if (DataManager != null)
                {
                    DataManager.FireZoomToSelection(this, e);
                }
                foreach (int id in e.ResultRowIds)
                {
                    ids = DLManager.FindAcPpObjectIds(id, false);
                    if (ids != null && ids.Count > 0)
                    {
                        break;
                    }
                }
                if (ids == null || ids.Count == 0)
                {
                    return null;
                }
            }
            else
            {
                ids = DLManager.FindAcPpObjectIds(dbid, false);
            }
            PpObjectId first = ids.First.Value;
            if (ids.Count > 1)
            {
                foreach (PpObjectId current in ids)
                {
                    if (DLManager.MakeAcDbObjectId(current).Database == Application.DocumentManager.MdiActiveDocument.Database)
                    {
                        first = current;
                        break;
                    }
                }
            }
            int drawingId = first.DwgId;

            return GetDrawingPath(drawingId);
        }

        public Document OpenOrActivateDrawing(string fguid, bool bCheckout, out bool bExist)
        {
            // An empty key returns null with bExist false. A writable document resets the cached
            // answer; a read-only one is returned only if the user agrees, now or earlier in this
            // document, and its open mode is upgraded on that first Yes.
            bExist = false;
            if (string.IsNullOrEmpty(fguid))
            {
                return null;
            }
            Document doc = CommonUIUtils.acppOpenOrActivateDrawing(fguid, ProjectPart, bCheckout, ref bExist);
            if (doc != null && doc.IsReadOnly)
            {
                // No need to ask them user for each step
                // If the user accepts updating it once, then all manipulations are ok
                // until the grid is refreshed i.e. new document is opened
                if (m_DocumentEditStatus == DocumentRowEditStatus.NotAllowed)
                {
                    return null;
                }
                else if (m_DocumentEditStatus == DocumentRowEditStatus.Allowed)
                {
                    return doc;
                }

                var res = System.Windows.Forms.MessageBox.Show(Properties.Resources.IDS_Document_ReadOnly_Part1
                    + Environment.NewLine +
                    Properties.Resources.IDS_Document_ReadOnly_Part2,
                    Properties.Resources.IDS_Document_ReadOnly_AlertTitle,
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Error);

                if (res != System.Windows.Forms.DialogResult.Yes)
                {
                    m_DocumentEditStatus = DocumentRowEditStatus.NotAllowed;
                    return null;
                }
                else
                {
                    doc.UpgradeDocOpen();
                    m_DocumentEditStatus = DocumentRowEditStatus.Allowed;
                }
            }
            else
            {
                m_DocumentEditStatus = DocumentRowEditStatus.Undefined;
            }
            return doc;
        }

        public Document OpenOrActivateDrawing(int dbid, bool bCheckout, out bool bExist)
        {
            string path = FindDrawing(dbid);
            // A row with no drawing gives a null key, so the string overload returns null with
            // bExist false.
            return OpenOrActivateDrawing(path, bCheckout, out bExist);
        }

        public DocumentLock LockRowDocument(
            string fguid,
            DocumentLock oDocLock,
            bool bLockCurrent,
            bool bCheckout,
            out bool bExist)
        {
            // bExist stays true for a row without a drawing key.
            bExist = true;

            Document curDoc = Application.DocumentManager.MdiActiveDocument;
            Document doc = null;
            //
            // If the row doesn't has link, we should check if
            // the current doc is what we want or else lock 
            // the current document.
            //
            if (string.IsNullOrEmpty(fguid))
            {
                if (bLockCurrent)
                {
                    doc = Application.DocumentManager.MdiActiveDocument;
                }
            }
            //
            // The row has link and the drawing not exist.
            //
            else
            {
                doc = OpenOrActivateDrawing(fguid, bCheckout, out bExist);
            }

            if (doc == null)
            {
                return null;
            }
            else if (!doc.Editor.IsQuiescent)
            {
                //
                // If the editor is not quiescent, it's true some command 
                // in process, we need do nothing.
                //
                return null;
            }

            // A lock held on another document is disposed and a new one taken on the active
            // document. Null is returned when no document results or its editor is busy, and then
            // the passed lock is left untouched.
            if (doc != curDoc && oDocLock != null)
            {
                oDocLock.Dispose();
                oDocLock = null;
            }

            if (oDocLock == null)
            {
                oDocLock = Application.DocumentManager.MdiActiveDocument.LockDocument();
            }

            return oDocLock;
        }

        public string GetDrawingPath(int dwgId)
        {
            try
            {
                // Returns the PnPDrawingGuid column of the drawings table row with this id; a
                // missing table, a missing row or an exception gives an empty string.
                PnPTable table = DLManager.GetPnPDatabase().Tables[DRAWINGSTABLE];
                if (table == null)
                {
                    return string.Empty;
                }

                PnPRow row = table.Rows.Find(dwgId);
                if (row != null)
                {
                    return row[DRAWINGGUIDCOLUMN] as string;
                }

                return string.Empty;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Open the pnpdatagridcontrolhelp html page
        /// </summary>
        private void PnPDataGridMainFrame_HelpRequested(object sender,
            System.Windows.Forms.HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("datamanager");
        }

        private void m_toolBtnHideBlank_CheckedChanged(object sender, EventArgs e)
        {
            if (FireButtonClickEvent(PnPDataManagerToolStripMenu.ExportButtonHideColumns))
            {
                return;
            }
            HandleBlankColumns();
        }


        ///Sets up hiding and unhiding blank and non-blank columns
        ///based on the state of the m_toolBtnHideBlank check button.
        public void HandleBlankColumns()
        {
            try
            {
                // The wait cursor is restored in finally. The tooltip names the opposite of the
                // current state: unchecked shows blank columns and offers hiding, checked hides
                // them and offers showing.
                Cursor = Cursors.WaitCursor;
                if (!m_toolBtnHideBlank.Checked)
                {
                    m_toolBtnHideBlank.ToolTipText = Properties.Resources.IDS_Tooltip_HideBlankColumns;
                    m_gridView.ShowBlankColumns();
                }
                else
                {
                    m_toolBtnHideBlank.ToolTipText = Properties.Resources.IDS_Tooltip_ShowBlankColumns;
                    m_gridView.HideBlankColumns();
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_dataModeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index changes outside the item range, such as -1 when the selection is cleared, are
            // ignored.
            if (m_dataModeCombo.SelectedIndex >= 0 && m_dataModeCombo.SelectedIndex < m_dataModeCombo.Items.Count)
            {
                // The status is saved under DataModeId, which still holds the mode being left,
                // before DataModeId takes the new mode.
                SaveGridViewStatus(m_dataModeCombo.DataModeId);
                m_dataModeCombo.DataModeId = m_dataModeCombo.SelectedDataMode;
                PnPModeChangedArgs ee = null;
                if (DataManager != null)
                {
                    // Extensions see the new mode; their Handled value is kept for SetDataModeId,
                    // and when none handles it, or there is no data manager, the frame is rebuilt
                    // without forcing.
                    m_modeChangeRefresh = false;
                    ee = new PnPModeChangedArgs(DataManager, DataManager.DMModes.CurrentMode);
                    DataManager.DMModes.FireModeChanged(this, ee);
                    m_modeChangeRefresh = ee.Handled;
                }
                if (ee == null || !ee.Handled)
                {
                    RefreshFrame(true, false);
                }
                
                // Column order view and tree theme are updated for the new mode after any refresh.
                if (m_gridView != null)
                {
                    m_gridView.AddColumnOrderView();
                }
                if (m_treeView != null)
                {
                    m_treeView.UpdateCurrentTheme();
                }
            }
        }


        private void toolBtn_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving the pointer over any tool strip button gives the frame focus when it lacks
            // it.
            if (!this.Focused)
            {
                Focus();
            }
        }

        internal Dictionary<string, bool> GetClassesWithContent(DataLinksManager dlm)
        {
            // Drawing view asks for classes with content in the working database's drawing;
            // project view passes null to cover the whole project. Any other mode, or no working
            // database, gives an empty dictionary.
            if (ModeId == "DrawingView")
            {
                Database db = HostApplicationServices.WorkingDatabase;
                if (db != null)
                {
                    int drawingid = dlm.GetDrawingId(db);
                    PnPRowIdArray rowids = new PnPRowIdArray();
                    rowids.AddLast(drawingid);
                    return dlm.GetClassesWithContent(rowids, false);
                }
            }
            else if (ModeId == "ProjectView")
            {
                return dlm.GetClassesWithContent(null, false);
            }

            return new Dictionary<string, bool>();
        }

        // Synchronize the theme
        internal void SyncTheme()
        {
            // Colors come from the palette theme, with the search box, chevron and search button
            // sharing the ribbon text box background. The search button icon depends on both the
            // dark or light theme and whether a query is active; toolbar icons are swapped last
            // through UpdateImages.
            Autodesk.Windows.Palettes.PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);

            m_treeView.UpdateCurrentTheme();
            m_dataModeCombo.UpdateCurrentTheme();

            m_toolStripExport.BackColor = this.BackColor;
            m_toolStripExport.ForeColor = this.ForeColor;

            m_toolStripImport.BackColor = this.BackColor;
            m_toolStripImport.ForeColor = this.ForeColor;

            SearchBoxStatus status = GetSearchBoxStatus();
            System.Drawing.Color textBackground = PnPCommonUtilClass.FromMediaColor(theme.RibbonTextBoxBackgroundColor);
            m_textBoxSearch.BackColor = textBackground;
            m_btnChevron.BackColor = textBackground;
            m_btnSearch.BackColor = textBackground;

            m_hatchBackColor = PnPCommonUtilClass.FromMediaColor(theme.RibbonComboBoxBackgroundColor1);
            m_hatchForeColor = PnPCommonUtilClass.FromMediaColor(theme.RibbonComboBoxBorderColor);

            if (theme.IsDark)
            {
                m_textBoxSearch.ForeColor = ColorTranslator.FromHtml(DarkThemeForeColor);
                if (status == SearchBoxStatus.Search)
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_DARK_16");
                }
                else if (status == SearchBoxStatus.Clear)
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SEARCHBOX_CLEAR_16");
                }
            }
            else
            {
                m_textBoxSearch.ForeColor = ColorTranslator.FromHtml(LightThemeForeColor);
                if (status == SearchBoxStatus.Search)
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_16");
                }
                else if (status == SearchBoxStatus.Clear)
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_CLEAR_16");
                }
            }

            m_gridView.UpdateCurrentTheme();

            splitter1.BackColor = this.BackColor;

            UpdateImages();
        }

        // Update images
        internal void UpdateImages()
        {
            // Picks dark or light variants for all fifteen toolbar buttons from the current
            // palette theme.
            if (ThemeManager.PaletteSettings.CurrentTheme.IsDark)
            {
                this.m_toolBtnImport.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_IMPORT_16");
                this.m_toolBtnAccept.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ACCEPT_16");
                this.m_toolBtnReject.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REJECT_16");
                this.m_toolBtnAcceptAll.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ACCEPT_ALL_16");
                this.m_toolBtnRejectAll.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ALL_REJECT_16");
                this.m_toolBtnExport.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_EXPORT_16");
                this.m_toolBtnFilter.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DM_FILTER");
                this.m_toolBtnClearFilter.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FILTER_CLEAR_16");
                this.m_toolBtnPrint.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PRINT_16");
                this.m_toolBtnZoom.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ZOOM_16");
                this.m_toolBtnHideBlank.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_HIDE_COLUMNS_16");
                this.m_toolBtnShowSelected.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SHOWSELECTED_16");
                this.m_toolBtnRefresh.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REFRESHBTN_16");
                this.m_toolBtnSyncSymbols.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PROJECT_DATA_SYNC_16");
                this.m_toolBtnRevCloud.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_DOWNLOAD_16");
            }
            else
            {
                this.m_toolBtnImport.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_IMPORT_16");
                this.m_toolBtnAccept.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ACCEPT_16");
                this.m_toolBtnReject.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_REJECT_16");
                this.m_toolBtnAcceptAll.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ALL_ACCEPT_16");
                this.m_toolBtnRejectAll.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ALL_REJECT_16");
                this.m_toolBtnExport.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_EXPORT_16");
                this.m_toolBtnFilter.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_DM_FILTER");
                this.m_toolBtnClearFilter.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_FILTER_CLEAR_16");
                this.m_toolBtnPrint.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_PRINT_16");
                this.m_toolBtnZoom.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ZOOM_16");
                this.m_toolBtnHideBlank.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_HIDE_COLUMNS_16");
                this.m_toolBtnShowSelected.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_SHOWSELECTED_16");
                this.m_toolBtnRefresh.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_REFRESHBTN_16");
                this.m_toolBtnSyncSymbols.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_PROJECT_DATA_SYNC_16");
                this.m_toolBtnRevCloud.Image = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_DOWNLOAD_16");
            }
        }

        /// <summary>
        /// Search means no query is active and the button shows the search icon; Clear means the
        /// text is a real query and the button shows the clear icon.
        /// </summary>
        public enum SearchBoxStatus
        {
            Search = 0,
            Clear = 1
        }

        private SearchBoxStatus GetSearchBoxStatus()
        {
            // Blank text, a lone asterisk, the placeholder and the current-selection label count
            // as no query; anything else is a query. Example: "P-1*" gives Clear. The comparisons
            // use the untrimmed text, so " * " also gives Clear.
            if (string.IsNullOrWhiteSpace(m_textBoxSearch.Text) ||
                string.Compare(m_textBoxSearch.Text, Asterisk, StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(m_textBoxSearch.Text, Properties.Resources.IDS_PLACEHOLDER_SEARCHDM,
                    StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(m_textBoxSearch.Text, Properties.Resources.IDS_CURRENT_SELECTION,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                return SearchBoxStatus.Search;
            }
            return SearchBoxStatus.Clear;
        }

        private bool HasActiveSearchFilter()
        {
            return GetSearchBoxStatus() == SearchBoxStatus.Clear;
        }

        public void RefreshDataGrid()
        {
            // Re-runs the active query after the grid's rows changed; with no query it does
            // nothing, leaving row visibility as it is.
            if (GetSearchBoxStatus() == SearchBoxStatus.Clear)
            {
                ClearSearchDataGrid();
                SearchDataGrid();
            }
        }

        private void UpdateSearchButtonStatus(SearchBoxStatus status)
        {
            // The button is disabled in Search and enabled in Clear, so clicking it only ever
            // clears a query.
            if (status == SearchBoxStatus.Search)
            {
                if (Utils.IsDarkTheme())
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_DARK_16");
                }
                else
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_SEARCH_16");
                }
                m_btnSearch.Enabled = false;
            }
            else if (status == SearchBoxStatus.Clear)
            {                
                if (Utils.IsDarkTheme())
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_SEARCHBOX_CLEAR_16");
                }
                else
                {
                    m_btnSearch.BackgroundImage = HiPPiUtils.GetBitmap("RCDATA_ICO_SEARCHBOX_CLEAR_16");
                }
                m_btnSearch.Enabled = true;
            }
        }

        private void DoSearch()
        {
            SearchBoxStatus status = GetSearchBoxStatus();
            DoSearch(status);
        }
        private void DoSearch(SearchBoxStatus status)
        {
            // No query shows all rows again; a query re-runs the search. Errors are ignored, and
            // the search bar is hidden in finally.
            try
            {
                UpdateSearchButtonStatus(status);
                ClearSearchDataGrid();
                if (status == SearchBoxStatus.Search)
                {
                    m_gridView.ShowAllRows(true);
                }
                else if (status == SearchBoxStatus.Clear)
                {
                    SearchDataGrid();
                }
            }
            catch
            {
                // do nothing
            }
            finally
            {
                m_gridView.ShowSearchBar(false);
            }
        }

        private void M_textBoxSearch_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Enter shows the search bar here, before KeyUp runs the search, and DoSearch hides it
            // when done.
            if (e.KeyCode == Keys.Enter)
            {
                m_gridView.ShowSearchBar(true);
            }
        }

        private void M_textBoxSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                DoSearch();
            }
            else
            {
                // Other keys keep the button's enabled state in step with whether the text is a
                // query.
                if (GetSearchBoxStatus() == SearchBoxStatus.Search)
                {
                    m_btnSearch.Enabled = false;
                }
                else
                {
                    m_btnSearch.Enabled = true;
                }
            }
        }

        private void SearchDataGrid()
        {
            // The two spec keywords filter rows by spec status and store the found ids for export;
            // any other trimmed text runs the pattern search over visible columns.
            if (string.IsNullOrWhiteSpace(m_textBoxSearch.Text))
            {
                return;
            }

            string searchText = m_textBoxSearch.Text.Trim();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            if (string.Compare(searchText, Properties.Resources.IDS_OFFSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(searchText, Properties.Resources.IDS_INSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0)
            {
                List<int> offSpecRowIds = null;
                List<int> inSpecRowIds = null;
                GetOffSpecPiPingRowIds(out offSpecRowIds, out inSpecRowIds);

                if (string.Compare(searchText, Properties.Resources.IDS_OFFSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    FilterPipingComponents(offSpecRowIds, true);
                    m_lastSpecSearchRowIds.Clear();
                    m_lastSpecSearchRowIds.AddRange(offSpecRowIds);
                }
                else if (string.Compare(searchText, Properties.Resources.IDS_INSPEC_SEARCH,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    FilterPipingComponents(inSpecRowIds, true);
                    m_lastSpecSearchRowIds.Clear();
                    m_lastSpecSearchRowIds.AddRange(inSpecRowIds);
                }
            }
            else
            {
                GeneralSearch(searchText);
            }
        }

        private void GeneralSearch(string searchText)
        {
            // Rows are toggled, not removed: a row with a match in a visible column is shown and
            // one without any match is hidden. Empty cells never match.
            if (m_gridView == null || m_gridView.GridView == null || m_gridView.GridView.DataSource == null)
            {
                return;
            }
            int rowCount = m_gridView.GridView.Rows.Count;
            if (rowCount <= 0)
            {
                return;
            }

            // Case is ignored. Example: "p*01" becomes "^p(.*?)01$", which matches "P-101".
            Regex rx = new Regex(GeneratePattern(searchText), RegexOptions.IgnoreCase);
            // DataGridView cannot hide the row holding the current cell, so the current cell is
            // cleared before any row is hidden.
            m_gridView.GridView.CurrentCell = null;
            for (int i = 0; i < rowCount; ++i)
            {
                DataGridViewRow row = m_gridView.GridView.Rows[i];
                bool match = false;
                foreach (DataGridViewColumn col in m_gridView.GridView.Columns)
                {
                    if (col.Visible == false)
                        continue;
                    DataGridViewCell cell = row.Cells[col.Name];
                    string colval = row.Cells[col.Name].Value?.ToString();
                    if (string.IsNullOrEmpty(colval))
                        continue;
                    if (rx.Match(colval).Success)
                    {
                        match = true;
                        if (row.Visible)
                        {
                            break;
                        }
                        else
                        {
                            row.Visible = true;
                            break;
                        }
                    }
                }
                if (!match && row.Visible)
                {
                    row.Visible = false;
                }
            }
        }

        /// <summary>
        /// A '*' splits the text into literal parts. The first part is anchored at the start and
        /// the last part at the end, with lazy gaps between parts. '#' becomes a digit class.
        /// Examples: "P*01" gives "^P(.*?)01$", "A#" gives "^A\d$", and "*x" gives "(.*?)x$". The
        /// parts are escaped, so other regex characters in the text are matched literally.
        /// </summary>
        private static string EscapeSearchPart(string part)
        {
            // '#' is kept unescaped so the digit replacement below still applies.
            return Regex.Escape(part).Replace("\\#", "#");
        }
        private string GeneratePattern(string searchText)
        {
            StringBuilder sb = new StringBuilder();
            if (searchText.Contains("*"))
            {
                // Empty parts are skipped, so a leading or trailing asterisk drops that anchor:
                // "A*" gives "^A", a prefix match, and "*A*" gives "(.*?)A", a contains match.
                // Repeated asterisks act as one: "A**B" gives "^A(.*?)B$". "**" gives an empty
                // pattern that matches any non-empty cell.
                string[] parts = searchText.Split('*');
                if (parts.Length != 0)
                {                    
                    for (int i = 0; i < parts.Length; ++i)
                    {
                        if (string.IsNullOrEmpty(parts[i]))
                            continue;

                        if (i == 0)
                        {
                            sb.Append(string.Format("^{0}", EscapeSearchPart(parts[i])));
                        }
                        else if (i == parts.Length - 1)
                        {
                            sb.Append(string.Format("(.*?){0}$", EscapeSearchPart(parts[i])));
                        }
                        else
                        {
                            sb.Append(string.Format("(.*?){0}", EscapeSearchPart(parts[i])));
                        }
                    }
                }
            }
            else
            {
                // Text without an asterisk must match the whole cell: "A#" matches "A7" but not
                // "A77".
                sb.Append(string.Format("^{0}$", EscapeSearchPart(searchText)));
            }
            // The digit replacement runs over the whole pattern after escaping, which is why
            // EscapeSearchPart leaves '#' bare.
            return sb.ToString().Replace("#", "\\d");
        }

        // Match Cell by Cell
        private List<int> GetMatchingRowIds(string searchText)
        {
            if (m_gridView == null || m_gridView.GridView == null)
            {
                return null;
            }
            if (m_gridView.GridView.DataSource == null)
            {
                return null;
            }
            int rowCount = m_gridView.GridView.Rows.Count;
            if (rowCount <= 0)
            {
                return null;
            }
            

            String cell_val = String.Empty;
            List<int> matchingRowIds = new List<int>();

            Regex rx = new Regex(GeneratePattern(searchText), RegexOptions.IgnoreCase);
            for (int i = 0; i < rowCount; ++i)
            {
                DataGridViewRow row = m_gridView.GridView.Rows[i];
                foreach (DataGridViewColumn column in m_gridView.GridView.Columns)
                {
                    if (column.Visible == false)
                        continue;
                    DataGridViewCell cell = row.Cells[column.Name];
                    cell_val = row.Cells[column.Name].Value.ToString();
                    if (rx.Match(cell_val).Success && !matchingRowIds.Contains(i))
                    {
                        matchingRowIds.Add(i);
                        break;
                    }
                }
            }
            return matchingRowIds;
        }

        private int GetFilterRowId(DataGridViewRow row, bool bSpecDriven)
        {
            int rowid = -1;
            if (row == null || (row.Visible == false))
                return rowid;

            if (bSpecDriven)
            {
                if (Int32.TryParse(row.Cells["PnPID"].Value.ToString(), out rowid))
                    return rowid;
                return -1;
            }
            else
            {
                return row.Index;
            }
        }

        private void GetOffSpecPiPingRowIds(out List<int> offSpecRowIds, out List<int> inSpecRowIds)
        {
            // Both lists start empty and stay empty without a drawing part, without the PnId part
            // returned by GetPnIdProjectPart, or without a PnPDataView source.
            offSpecRowIds = new List<int>();
            inSpecRowIds = new List<int>();

            Project dwgproject = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (dwgproject == null)
            {
                return;
            }
            Project pnidproject = AcPpDataGrid.GetPnIdProjectPart(dwgproject);
            if (pnidproject == null)
            {
                return;
            }
            if (m_gridView.GridView.DataSource == null)
            {
                return;
            }
            PnPDataView dataView = m_gridView.GridView.DataSource as PnPDataView;
            if (dataView == null)
            {
                return;
            }
            // The rows checked are the view's row id filter when it has one, otherwise each PnPID
            // parsed from the view's data table.
            PnPRowIdArray rowids = dataView.RowIdFilter;
            if (rowids == null)
            {
                System.Data.DataTable table = dataView.GetDataTable();
                if (table == null)
                {
                    return;
                }
                rowids = new PnPRowIdArray();
                foreach (System.Data.DataRow row in table.Rows)
                {
                    int pid = -1;
                    if (Int32.TryParse(row["PnPID"].ToString(), out pid))
                    {
                        rowids.AddLast(pid);
                    }
                }
            }

            // Each row is classified by each of its linked objects: NA is skipped, so a row whose
            // objects report both in-spec and off-spec lands in both lists, once each. Rows whose
            // object lookup throws are left out.
            foreach (int rowid in rowids)
            {
                PpObjectIdArray ids = null;
                try
                {
                    ids = DLManager.FindAcPpObjectIds(rowid);

                }
                catch
                {
                    ids = null;
                }
                if (ids != null && ids.Count > 0)
                {
                    foreach (PpObjectId id in ids)
                    {
                        ObjectId acadId = DLManager.MakeAcDbObjectId(id);
                        if (acadId.IsNull)
                            continue;
                        OffSpecCheckingStatus status = pnidproject.IsOnSpec(acadId, DLManager);
                        if (status == OffSpecCheckingStatus.NA)
                        {
                            continue;
                        }
                        else if (status == OffSpecCheckingStatus.InSpec)
                        {
                            if (!inSpecRowIds.Contains(rowid))
                            {
                                inSpecRowIds.Add(rowid);
                            }
                        }
                        else if (status == OffSpecCheckingStatus.OffSpec)
                        {
                            if (!offSpecRowIds.Contains(rowid))
                            {
                                offSpecRowIds.Add(rowid);
                            }
                        }
                    }
                }
            }
        }

        public bool IsOffSpecRowId(int rowId)
        {
            // The first linked object with a non-null id decides: OffSpec gives true, InSpec or NA
            // gives false. Example: objects reporting NA then OffSpec return false. No project
            // parts or no linked objects also give false.
            bool rc = false;

            Project dwgproject = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (dwgproject == null)
            {
                return rc;
            }
            Project pnidproject = AcPpDataGrid.GetPnIdProjectPart(dwgproject);
            if (pnidproject == null)
            {
                return rc;
            }

            PpObjectIdArray ids = null;
            try
            {
                ids = DLManager.FindAcPpObjectIds(rowId);

            }
            catch
            {
                ids = null;
            }
            if (ids != null && ids.Count > 0)
            {
                foreach (PpObjectId id in ids)
                {
                    ObjectId acadId = DLManager.MakeAcDbObjectId(id);
                    if (acadId.IsNull)
                        continue;
                    OffSpecCheckingStatus status = pnidproject.IsOnSpec(acadId, DLManager);
                    if (status == OffSpecCheckingStatus.NA)
                    {
                        return rc;
                    }
                    else if (status == OffSpecCheckingStatus.InSpec)
                    {
                        return rc;
                    }
                    else if (status == OffSpecCheckingStatus.OffSpec)
                    {
                        return true;
                    }
                }
            }
            
            return rc;
        }
        
        private void ClearSearchDataGrid()
        {
            // Only the stored spec ids are cleared; row visibility is left to the caller.
            m_lastSpecSearchRowIds.Clear();
        }

        #region Search option
        private void m_btnChevron_Click(object sender, EventArgs e)
        {
            // The menu is rebuilt on each click and holds the two spec choices only for a
            // spec-driven PnId project; without a PnId project it is not shown. It opens below the
            // button, with its right edge aligned to the button's right edge.
            Point btnChevronAnchor = new Point(0, this.m_btnChevron.Height);
            m_menuStripChevron.Items.Clear();
            Project pro_pnid = PlantApplication.ProjectPart("PnId");
            if (pro_pnid == null)
            {
                return;
            }
            if (pro_pnid.IsSpecDrivenProject())
            {
                m_menuStripChevron.Items.Add(Properties.Resources.IDS_OFFSPEC_PIPING);
                m_menuStripChevron.Items.Add(Properties.Resources.IDS_INSPEC_PIPING);
            }

            int width = m_btnChevron.Width - m_menuStripChevron.Width;
            btnChevronAnchor = new Point(width, btnChevronAnchor.Y);
            m_menuStripChevron.Show(m_btnChevron, btnChevronAnchor);
        }

        private void m_menuStripChevron_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Choosing an item only writes the matching keyword into the search box; the search
            // runs when Enter is pressed.
            if (string.Compare(e.ClickedItem.Text, Properties.Resources.IDS_OFFSPEC_PIPING, StringComparison.Ordinal)
                    == 0)
            {
                this.m_textBoxSearch.Text = Properties.Resources.IDS_OFFSPEC_SEARCH;
            }
            else if (string.Compare(e.ClickedItem.Text, Properties.Resources.IDS_INSPEC_PIPING, StringComparison.Ordinal)
                    == 0)
            {
                this.m_textBoxSearch.Text = Properties.Resources.IDS_INSPEC_SEARCH;
            }
        }

        private void M_btnSearch_MouseDown(object sender, MouseEventArgs e)
        {
            // With a real query in the box, pressing shows the search bar before Click replaces
            // the text, and DoSearch hides it again.
            if (!string.IsNullOrWhiteSpace(this.m_textBoxSearch.Text) &&
                string.Compare(this.m_textBoxSearch.Text, Asterisk, StringComparison.OrdinalIgnoreCase) != 0 &&
                string.Compare(this.m_textBoxSearch.Text, Properties.Resources.IDS_PLACEHOLDER_SEARCHDM,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                m_gridView.ShowSearchBar(true);
            }
        }

        private void m_btnSearch_Click(object sender, EventArgs e)
        {
            // Clears a real query by writing the asterisk and searching; GetSearchBoxStatus reads
            // the asterisk as no query, so all rows are shown again.
            if (!string.IsNullOrWhiteSpace(this.m_textBoxSearch.Text) &&
                string.Compare(this.m_textBoxSearch.Text, Asterisk, StringComparison.OrdinalIgnoreCase) != 0 &&
                string.Compare(this.m_textBoxSearch.Text, Properties.Resources.IDS_PLACEHOLDER_SEARCHDM,
                    StringComparison.OrdinalIgnoreCase) != 0)
            {
                this.m_textBoxSearch.Text = Asterisk;
                DoSearch();
            }
        }

        private void m_textBoxSearch_MouseDown(object sender, MouseEventArgs e)
        {
            // Acts once after GotFocus swapped the placeholder for an asterisk: if the box still
            // holds just the asterisk, the caret goes to the start with nothing selected and the
            // flag is dropped.
            if (!bFocusEntered)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(this.m_textBoxSearch.Text))
            {
                return;
            }

            string searchText = this.m_textBoxSearch.Text.Trim();
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return;
            }

            if (string.Compare(searchText, Asterisk, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_textBoxSearch.Select(0, 0);
                bFocusEntered = false;
            }
        }

        private void M_textBoxSearch_LostFocus(object sender, EventArgs e)
        {
            // Leaving the box blank or with the lone asterisk restores the placeholder and
            // disables the search button.
            if (string.IsNullOrWhiteSpace(this.m_textBoxSearch.Text) ||
                string.Compare(this.m_textBoxSearch.Text, Asterisk, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_textBoxSearch.Text = Properties.Resources.IDS_PLACEHOLDER_SEARCHDM;
                this.m_btnSearch.Enabled = false;
            }
        }

        /// <summary>
        /// Set by GotFocus when it replaces the placeholder; consumed by the first mouse down in
        /// the box.
        /// </summary>
        bool bFocusEntered = false;
        private void M_textBoxSearch_GotFocus(object sender, EventArgs e)
        {
            // Entering the box replaces the placeholder with an asterisk, which still counts as no
            // query.
            if (string.Compare(this.m_textBoxSearch.Text, Properties.Resources.IDS_PLACEHOLDER_SEARCHDM,
                    StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_textBoxSearch.Text = Asterisk;
                bFocusEntered = true;
            }
        }

        private void ClearSearchBar()
        {
            // Resets the box to the placeholder only when it holds one of the spec keywords; other
            // queries stay. StringCollection.Contains compares case-sensitively here.
            string textstring = this.m_textBoxSearch.Text.Trim();
            if (string.IsNullOrEmpty(textstring))
            {
                return;
            }

            if (OffSpecFilters.Contains(textstring))
            {
                this.m_textBoxSearch.Text = Properties.Resources.IDS_PLACEHOLDER_SEARCHDM;
            }
        }
        private void AddProjectEvents()
        {
            // Only the PnId part's spec events are watched, and only if that part exists when the
            // frame is built.
            Project pnid = PlantApplication.ProjectPart("PnId");
            if (pnid == null)
            {
                return;
            }
            pnid.SpecDrivenPnIdProjectTypeChanged += new SpecDrivenPnIdProjectTypeChangedEventHandler(Prj_SpecDrivenPnIdProjectTypeChanged);
            pnid.PipeSpecsModified += new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);
        }

        private void Prj_PipeSpecsModified(object sender, PipeSpecsEventArgs args)
        {
            // Changes of the active spec alone are ignored; other spec edits re-run the active
            // search and repaint the grid.
            if (args.OpertionType == PipeSpecsOperation.ActiveSpec)
            {
                return;
            }
            RefreshDataGrid();
            this.m_gridView.GridView.Refresh();
        }

        private void RemoveProjectEvents()
        {
            // The PnId part is looked up again; if none is loaded at dispose time nothing is
            // removed.
            Project proj = PlantApplication.ProjectPart("PnId");
            if (proj == null)
            {
                return;
            }
            proj.SpecDrivenPnIdProjectTypeChanged -= new SpecDrivenPnIdProjectTypeChangedEventHandler(Prj_SpecDrivenPnIdProjectTypeChanged);
            proj.PipeSpecsModified -= new PipeSpecsModifiedEventHandler(Prj_PipeSpecsModified);
        }

        private void Prj_SpecDrivenPnIdProjectTypeChanged(object sender, SpecDrivenPnIdProjectTypeEventArgs args)
        {
            // When the project stops being spec-driven a spec keyword in the search box is reset
            // to the placeholder; the grid then takes the new setting and repaints.
            if (!args.IsSpecDrivenProject)
            {
                ClearSearchBar();
            }
            m_gridView.IsSpecDrivenProject = args.IsSpecDrivenProject;
            m_gridView.Refresh();
        }
        #endregion
    }

}
