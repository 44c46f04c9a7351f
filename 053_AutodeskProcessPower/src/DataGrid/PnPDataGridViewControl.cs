/*
 * Shows the rows of a Plant project database table in a Windows Forms DataGridView and keeps UI
 * state, such as column order and hidden columns, separately for each project part. The
 * constructors build the designer controls, scale the row height for monitor DPI and hook the
 * context menu window. Given a host, they also apply palette theme colors and subscribe to
 * data-link events. DisplayTableView sets the project part and loads the drawing's rows of one
 * table into a PnPDataView; SetDataGridViewSource then builds one grid column per table/column
 * pair, picks a cell type for each from its column type, and binds the view. Column order is read
 * from and written to a PnPDataGridColumnPersist, keyed by mode id and node name, that comes from
 * the state object of the current project part.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnID.UnitConverter;
using Autodesk.ProcessPower.PnPCommonDB;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnPScope;
using Autodesk.ProcessPower.PnPToolbar;
using Autodesk.ProcessPower.PnPUnitConverter;
using PnPDataGrid.Properties;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPObjectConnection;
using Autodesk.ProcessPower.PnPObjectColor;
using Autodesk.ProcessPower.PnPCIP;
using Autodesk.ProcessPower.PlantInstance;
using System.Collections.Specialized;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.DataGrid
{
    //---------------------------------------------------------------------------------------
    public partial class PnPDataGridViewControl : UserControl
    {
        /// <summary>
        /// Win32 SetFocus from user32, exposed so callers can move keyboard focus to a native
        /// window handle; it returns the handle that had focus before.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        //##################################################################################
        internal void UpdateImages()
        {
            {
                // Puts the static bitmaps sm_acqBitmap and sm_locBitmap on the acquire and local
                // menu items; those items must already exist, so this runs only after
                // InitializeComponent.
                this.acquireToolStripMenuItem.Image = sm_acqBitmap;
                this.localToolStripMenuItem.Image = sm_locBitmap;
            }
        }

        /// <summary>
        /// This form leaves m_parentControl null, so ProjectPart relies on an explicitly set value,
        /// and theme styling and the data-link handler are not applied until Initialize(host) is
        /// called.
        /// </summary>
        public PnPDataGridViewControl()
        {
            // Designer setup comes first because every later step touches controls it creates.
            InitializeComponent();

            UpdateImages();

            HippiScaleControls();

            InitalizeWindowHook();
        }
        public PnPDataGridViewControl(IPnPDataGridControlsHost parentControl)
        {
            InitializeComponent();

            UpdateImages();

            HippiScaleControls();

            InitalizeWindowHook();

            // Initialize runs last, after the grid is built and scaled, and it stores the host
            // before it subscribes to data-link events.
            Initialize(parentControl);
        }

        private void HippiScaleControls()
        {
            // The width is taken from the height before the height itself is scaled, so swapping
            // these two lines would scale the height twice for the width. Example:
            // STATEBUTTONHEIGHT 20 at 150% on both axes gives width 30 and height 30.
            STATEBUTTONWIDTH = Convert.ToInt32(STATEBUTTONHEIGHT * HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero));
            STATEBUTTONHEIGHT = Convert.ToInt32(STATEBUTTONHEIGHT * HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero));
            // Only rows created from the template after this take the scaled height.
            m_pnIDDataGridView.RowTemplate.Height = STATEBUTTONHEIGHT;
        }

        private System.Windows.Forms.Cursor m_DarkZoomCursor;
        private System.Windows.Forms.Cursor m_LightZoomCursor;

        /// <summary>
        /// Host that supplies ProjectPart, ModeId and, when it implements IDataManagerAPI, the data
        /// manager; null until Initialize(host) runs.
        /// </summary>
        private IPnPDataGridControlsHost m_parentControl;
        private DataGridViewPrinter m_dataGridPrinter;
        /// <summary>
        /// Table whose rows are shown; DisplayTable sets it and Reset clears it.
        /// </summary>
        private PnPTable m_currentTable = null;
        /// <summary>
        /// Explicit project part; while it is null, ProjectPart falls back to the host's project
        /// part.
        /// </summary>
        private ProjectManager.Project m_projectPart = null;
        private string m_viewName = null;
        /// <summary>
        /// Table/column pairs that the last column build used; Reset sets it back to null.
        /// </summary>
        private List<KeyValuePair<PnPTable, PnPColumn>> m_colList = null;

        private bool m_highlightFromSelected = false;

        private bool m_bReportPreview = false;

        private DataGridViewCell m_currentClickedCell = null;
        /// <summary>
        /// -1 means no cell has been recorded yet.
        /// </summary>
        private int m_lastClickedCellColumnIndex = -1;
        private int m_lastClickedCellRowIndex = -1;
        private bool m_gridViewRebuildComplete = true;
        private int m_lastRightClickedColumnIndex = -1;

        private bool m_isComponentNewCreated;

        private bool m_HideClick = false;

        private bool m_bDocumentReport = false;

        private object m_cellValueBeforeEdit;
        private bool m_bHandlingEvent;
        private bool m_bPrinting;

        /// <summary>
        /// SetDataGridViewSource refreshes this from the project on every column build, so a value
        /// set through the property lasts only until the next build.
        /// </summary>
        private bool m_bIsSpecDrivenProject = false;
        /// <summary>
        /// Property names compared against column property names; PNPCOLNAME_SPECPART is the one
        /// that selects the spec part combo cell.
        /// </summary>
        private const string PNPCOLNAME_SIZE = "Size";
        private const string PNPCOLNAME_SPEC = "Spec";
        private const string PNPCOLNAME_SPECPART = "Spec Part";
        private const string PNPCOLNAME_SPECPARTGUID = "SpecPartGuid";

        public bool IsSpecDrivenProject
        {
            get
            {
                return m_bIsSpecDrivenProject;
            }
            set
            {
                m_bIsSpecDrivenProject = value;
            }
        }
        /// <summary>
        /// True when the last column build created a Spec Part combo column; while it is false, the
        /// data-link handler ignores every event.
        /// </summary>
        private bool m_bHasSpecPart = false;

        /// <summary>
        /// Clones of the themed styles taken in InitialDataGridStyle and restored at the start of
        /// each column build, so style changes made for one table don't carry over to the next.
        /// </summary>
        private DataGridViewCellStyle m_defaultCellStyle;
        private DataGridViewCellStyle m_columnHeaderDefaultCellStyle;
        private DataGridViewCellStyle m_rowHeaderDefaultCellStyle;
        private bool m_ignoredSaveStatus = false;
        //##################################################################################
        public Hashtable changeCells = new Hashtable();
        //##################################################################################
        private Dictionary<int, int> m_selectedItemsList = new Dictionary<int, int>();
        private int m_currentColumnIndex = -1;
        private int m_currentIdval = -1;
        private List<int> m_highlightedRids = new List<int>();

        /// <summary>
        /// DisplayTableView sets this together with m_skipHScrollReset before a table load.
        /// </summary>
        private bool m_skipSpinnerReset = false;

        /// <summary>
        /// Reads the view state table for the mode from the state object of the current project
        /// part, so two project parts keep separate state.
        /// </summary>
        public Hashtable PnPViewStatus(String modeId)
        {
            return PartDataGridViewState.GetDataViewState(modeId);
        }

        public Hashtable UserHiddenColumns(String modeId)
        {
            return PartDataGridViewState.GetHiddenColumnsState(modeId);
        }

        /// <summary>
        /// Persisted column order for the current project part; InitializeFromSavedColumnOrder
        /// reads it and SaveColumnOrder writes it.
        /// </summary>
        private PnPDataGridColumnPersist ColumnPersist
        {
            get
            {
                return PartDataGridViewState.GetUserColumnOrder();
            }
        }
        /// <summary>
        /// Dirty flag per node name; SaveColumnOrder writes only when it is set and clears it after
        /// writing.
        /// </summary>
        private bool GetColumnOrderChangedStatus(string nodename)
        {
            return PartDataGridViewState.GetColumnOrderChangedStatus(nodename);
        }
        private void SetColumnOrderChangedStatus(string nodename, bool status)
        {
            PartDataGridViewState.SetColumnOrderChangedStatus(nodename, status);
        }

        private string m_lastUsedImportLogFolder = string.Empty;
        public bool isComponentNewCreated
        {
            get
            {
                return m_isComponentNewCreated;
            }
            set
            {
                m_isComponentNewCreated = value;
            }
        }
        /// <summary>
        /// An explicit value wins over the host's. With neither, the result is null, which makes
        /// DLManager and pnpDatabase null too.
        /// </summary>
        internal ProjectManager.Project ProjectPart
        {
            get
            {
                if (null != m_projectPart)
                {
                    return m_projectPart;
                }
                if (null != ParentControl)
                {
                    return ParentControl.ProjectPart;
                }
                return null;
            }
            set
            {
                m_projectPart = value;
            }
        }
        private DataLinksManager DLManager
        {
            get
            {
                if (null != ProjectPart)
                {
                    return ProjectPart.DataLinksManager;
                }
                return null;
            }
        }
        /// <summary>
        /// Looked up on every access through ProjectPart and its DataLinksManager, so it follows
        /// changes of ProjectPart; null when either is missing.
        /// </summary>
        private PnPDatabase pnpDatabase
        {
            get
            {
                if (DLManager != null)
                {
                    return DLManager.GetPnPDatabase();
                }
                return null;
            }
        }
        internal bool IsHandlingEvent
        {
            get
            {
                return m_bHandlingEvent;
            }
            set
            {
                m_bHandlingEvent = value;
            }
        }
        public string ViewName
        {
            get
            {
                return m_viewName;
            }
        }
        //##################################################################################
        private Dictionary<string, DataGridViewProjectPartState> m_dataGridViewState = new Dictionary<string, DataGridViewProjectPartState>();
        /// <summary>
        /// Fallback state used when no project part is available; ClearDataGridViewPersistentState
        /// replaces it with a fresh one.
        /// </summary>
        private DataGridViewProjectPartState m_defaultState = new DataGridViewProjectPartState("$$$", "$$$");

        //##################################################################################

        private bool m_bDataLinkHanlderEnabled = true;

        /// <summary>
        /// Resource strings for the off-spec, separator and unassigned entries of the spec and size
        /// combo lists.
        /// </summary>
        List<string> InValidComboItems = new List<string>()
        {
            Resources.IDS_SPECSIZE_OFFSPEC,
            Resources.IDS_SPECSIZE_SEPERATOR,
            Resources.IDS_SPECSIZE_UNASSIGNED
        };
         /// <summary>
         /// Spec and size lists that start empty for each control instance.
         /// </summary>
         private StringCollection m_staticSpecList = new StringCollection();
         private StringCollection m_projectSpecList = new StringCollection();
         private StringCollection m_offSpecList = new StringCollection();
         private StringCollection m_allSizesInSpec = new StringCollection();
         private StringCollection m_allSizesOffSpec = new StringCollection();
         private StringCollection m_staticSizeList = new StringCollection();

        private int m_nSpecPartSelectedIndex = -1;

        private bool m_bCurrentCellClicked = false;
        private const string PnPClassName = "PnPClassName";

        //##################################################################################
        private bool m_skipHScrollReset = false;
        //##################################################################################
        private bool m_scrollDrivenByHScrollbar = false;
        private bool m_scrollDrivenByDataGridView = false;
        //##################################################################################
        private int m_XMouseDown = -1;
        /// <summary>
        /// Mouse-down point; -1 until a press is recorded.
        /// </summary>
        private int m_YMouseDown = -1;
        private bool m_isDragging = false;
        private bool m_ableToDragDrop = true;
        private int m_keyvalue = -1;
        //##################################################################################

        private object m_pendingDropData;
        private AutoCAD.Windows.DropTarget m_pendingDropTarget;

        //##################################################################################
        private bool m_ctrlkeydown = false;
        private bool m_shiftkeydown = false;
        //##################################################################################
        private Control m_currentEditControl = null;
        //##################################################################################
        private WindowHook m_Hook = new WindowHook();
        //##################################################################################
        private Rectangle m_BitmapRect = new Rectangle();
        //##################################################################################
        private DocumentLock m_oDocLock;

        private bool m_bCellValueChanged;

        //##################################################################################
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Grid that shows the rows; exposed as GridView.
        /// </summary>
        private System.Windows.Forms.DataGridView m_pnIDDataGridView;
        private System.Windows.Forms.Panel m_hScrollPanel;
        private DataGridViewRowSpinner m_datagridRowSpinner;
        private System.Windows.Forms.HScrollBar m_dataGridViewHScroll;
        private System.Drawing.Printing.PrintDocument m_printDocument;
        private System.Windows.Forms.ContextMenuStrip m_pnpDataGridContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem zoomToToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem filterBySelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterExcludingSelectionToolStripMenuItem;
        private PnPEditableToolStrip filterForToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFilterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem freezeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unFreezeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Panel m_dataGridPanel;
        private System.Windows.Forms.ToolStripMenuItem acceptToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rejectToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unhideToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip m_acContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem acquireToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem localToolStripMenuItem;
        private System.Windows.Forms.Timer timerPrint;
        private System.Windows.Forms.Label m_labelSearchProgress;

        /// <summary>
        /// The hook attaches to the context menu's native handle only when that handle is non-zero;
        /// in Windows Forms, reading Handle creates the handle if it does not exist yet.
        /// </summary>
        private void InitalizeWindowHook()
        {
            if (m_pnpDataGridContextMenuStrip.Handle != IntPtr.Zero)
            {
                m_Hook.AssignHandle(this.m_pnpDataGridContextMenuStrip.Handle);
            }
        }
        /// <summary>
        /// Stores the host, applies theme styling and subscribes to data-link events; any exception
        /// goes to AcPpDataGrid.HandleException instead of leaving the constructor.
        /// </summary>
        public void Initialize(IPnPDataGridControlsHost parentControl)
        {
            try
            {
                m_parentControl = parentControl;

                InitialDataGridStyle();

                AddDataLinkOperationHandler();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void AddDataLinkOperationHandler()
        {
            // Subscribes on the "PnId" project part found through PlantApplication, not through
            // ProjectPart. If that part is missing or not loaded, no handler is added, and
            // data-link changes then never refresh spec part cells.
            ProjectManager.Project project = PlantApplication.ProjectPart("PnId");
            if (project == null || !project.Isloaded())
            {
                return;
            }
            // += adds a new subscription on every call, so a second Initialize makes the handler
            // run twice for each event.
            project.DataLinksManager.DataLinkOperationOccurred += new DataLinkEventHandler(DLManager_DataLinkOperationOccurred);
        }

        /// <summary>
        /// Refreshes the spec part combo cell of the changed row. It does so only when handling is
        /// enabled, the grid has a Spec Part column, the sender is a DataLinksManager and that row
        /// has a spec part property; each failed guard returns without notice.
        /// </summary>
        private void DLManager_DataLinkOperationOccurred(object sender, DataLinkEventArgs e)
        {
            if (!m_bDataLinkHanlderEnabled)
            {
                return;
            }
            if (!m_bHasSpecPart)
            {
                return;
            }
            DataLinksManager dlm = sender as DataLinksManager;
            if (dlm == null)
            {
                return;
            }
            if (!LineUtils.HasSpecPartProperty(dlm, e.RowId))
            {
                return;
            }
            UpdateSpecPartComboCell(e.RowId);
        }

        //-----------------------------------------------------------------------------
        public void EndEdit()
        {
            // Commits the edit of the current cell through the grid.
            this.GridView.EndEdit();
        }

        //-----------------------------------------------------------------------------
        public bool HighlightFromSelected
        {
            get
            {
                return m_highlightFromSelected;
            }
            set
            {
                m_highlightFromSelected = value;
            }

        }
        //-----------------------------------------------------------------------------
        public IPnPDataGridControlsHost ParentControl
        {
            get
            {
                return m_parentControl;
            }
        }
        //-----------------------------------------------------------------------------
        internal Autodesk.ProcessPower.PnPDataManager.PnPDataManager DataManager
        {
            get
            {
                // Only hosts that implement IDataManagerAPI provide a data manager; any other host
                // gives null.
                IDataManagerAPI da = ParentControl as IDataManagerAPI;
                if (da != null)
                {
                    return da.DataManager;
                }
                return null;
            }
        }
        //-----------------------------------------------------------------------------
        public DataGridView GridView
        {
            get
            {
                return m_pnIDDataGridView;
            }
        }
        //-----------------------------------------------------------------------------
        public void Reset()
        {
            // Disposes the bound PnPDataView, then clears the binding, rows, columns, view name,
            // column list and current table, which leaves the control empty.
            DisposeDataSource();
            m_pnIDDataGridView.DataSource = null;
            m_colList = null;
            m_pnIDDataGridView.Rows.Clear();
            m_pnIDDataGridView.Columns.Clear();
            m_viewName = null;
            m_currentTable = null;
        }

        /// <summary>
        /// Applies the saved order for the node, or the class default order when no saved order
        /// applies. Either way the result is false, and exceptions are reported through
        /// HandleException rather than thrown.
        /// </summary>
        private bool LoadColumnOrder(String NodeName) // Module number
        {
            try
            {
                if (!InitializeFromSavedColumnOrder(NodeName))
                {
                    SetClassToDefaultColumnOrder(NodeName);
                }
                return false;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            return false;
        }
        private bool InitializeFromSavedColumnOrder(String NodeName)
        {
            // Looks up by the host's mode id, then by node name, so ParentControl must be set. A
            // missing level or an empty column list returns false, and the caller then uses the
            // default order.
            DataGridPersistView view = ColumnPersist[ParentControl.ModeId];
            if (view == null)
            {
                return false;
            }
            DataGridPersistNode nodeColumns = view[NodeName];
            if (nodeColumns == null)
            {
                return false;
            }
            if (nodeColumns.ColumnsArray.Count == 0)
            {
                return false;
            }

            // offSet hands out consecutive display positions in saved order, counting only saved
            // columns that still exist in the grid. Example: with saved [B, X, A], where X is no
            // longer a grid column, B gets display index 0 and A gets 1, while the grid shifts the
            // other columns as each index is set.
            int offSet = 0;
            PnPDatabase Pndb = ProjectPart.DataLinksManager.GetPnPDatabase();
            foreach (DataGridPersistColumn oCol in nodeColumns.ColumnsArray)
            {
                DataGridViewColumn gridColumn = null;

                foreach (DataGridViewColumn btCol in m_pnIDDataGridView.Columns)
                {
                    // Saved names are matched against DataPropertyName, the database column name,
                    // ignoring case, not against the header text.
                    if (String.Compare(oCol.ColumnName, btCol.DataPropertyName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        gridColumn = btCol;
                        break;
                    }
                }

                if (gridColumn != null)
                {
                    // Freezing is dropped so the column can take any display position; a
                    // DataGridView keeps frozen columns together on the left.
                    if (gridColumn.Frozen)
                    {
                        gridColumn.Frozen = false;
                    }

                    gridColumn.DisplayIndex = offSet;
                    offSet = offSet + 1;
                }
            }
            return true;
        }

        private void SaveColumnOrder(String modeId, String NodeName)
        {
            // With a null or empty mode id nothing is saved.
            if (String.IsNullOrEmpty(modeId))
            {
                return;
            }

            try
            {
                // If the columns in any tab have been changed, then save these changes.
                if (GetColumnOrderChangedStatus(NodeName))
                {
                    // Built from DataPropertyName values, so the saved order doesn't depend on
                    // header texts. If the build fails and gives null, the dirty flag stays set.
                    ArrayList arrColumnOrder = MakeColumnOrderCollection();
                    if (arrColumnOrder != null)
                    {
                        ColumnPersist.SaveColumnOrder(arrColumnOrder, modeId, NodeName);
                        SetColumnOrderChangedStatus(NodeName, false);
                    }
                }
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        /// <summary>
        /// This public form stores database column names, not header texts.
        /// </summary>
        public ArrayList MakeColumnOrderCollection()
        {
            return MakeColumnOrderCollection(false);
        }

        /// <summary>
        /// Database column names in the order that MakeColumnOrderCollection sorts them, or null if
        /// that collection could not be built.
        /// </summary>
        public StringCollection DataColumnsSelectList()
        {
            StringCollection retList = new StringCollection();
            ArrayList orders = MakeColumnOrderCollection(false);// so store database names
            if (orders == null)
                return null;
            
            foreach (Autodesk.ProcessPower.ProjectManager.DataGridPersistColumn col in orders)
            {
                retList.Add(col.ColumnName);
            }
            return retList;
        }

        /// <summary>
        /// One entry per grid column, hidden columns included, sorted with
        /// PnPDataGridColumnComparer. With bUseDisplayNames the header text is stored instead of
        /// the database name. An exception is reported and gives null.
        /// </summary>
        internal ArrayList MakeColumnOrderCollection(bool bUseDisplayNames)
        {
            ArrayList arrOrder = new ArrayList();
            try
            {
            foreach (DataGridViewColumn dvCol in m_pnIDDataGridView.Columns)
            {
                Autodesk.ProcessPower.ProjectManager.DataGridPersistColumn uiPersist = null;
                if (bUseDisplayNames)
                {
                    uiPersist = new Autodesk.ProcessPower.ProjectManager.DataGridPersistColumn(dvCol.HeaderText, dvCol.DisplayIndex);
                }
                else
                {
                    uiPersist = new Autodesk.ProcessPower.ProjectManager.DataGridPersistColumn(dvCol.DataPropertyName, dvCol.DisplayIndex);
                }
                arrOrder.Add(uiPersist);
            }
            if (arrOrder.Count > 1)
            {
                PnPDataGridColumnComparer pnpDataGridColumCompare = new PnPDataGridColumnComparer();
                arrOrder.Sort(pnpDataGridColumCompare);
            }

            return arrOrder;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
            return null;
        }
        //##################################################################################
        internal void ClearDataGridViewPersistentState()
        {
            // Drops every per-project-part state and replaces the fallback state, so the next
            // access builds state from scratch.
            m_dataGridViewState.Clear();
            m_defaultState = new DataGridViewProjectPartState("$$$", "$$$");
        }
        //##################################################################################
        private DataGridViewProjectPartState PartDataGridViewState
        { // This function gets the UI states for different ProjectParts when they are accessed.
            get
            {
                // Creates one state object per project part name on first access and returns the
                // same object afterwards. Example: reading this while part A is active adds one
                // entry for A; switching to part B adds a second entry, and switching back finds
                // A's entry again.
                if (null == ProjectPart)
                {
                    return m_defaultState;
                }
                // Keyed by the part's name within its owning plant project, while the new state
                // gets both the project name and that part name.
                string projectPartName = ProjectPart.OwnerPlantProject.ProjectPartName(ProjectPart);

                if (!m_dataGridViewState.ContainsKey(projectPartName))
                {
                    m_dataGridViewState.Add(projectPartName, new DataGridViewProjectPartState(ProjectPart.ProjectName, projectPartName));
                }
                return m_dataGridViewState[projectPartName];
            }
        }
        //##################################################################################
        public void SerializeColumnOrder()
        {
            // Writes the column order for every project part whose state was created in this
            // control, not only for the current part.
            foreach (DataGridViewProjectPartState dataGridViewState in m_dataGridViewState.Values)
            {
                dataGridViewState.SerializeColumnOrder();
            }
        }
        //-----------------------------------------------------------------------------
        public void Initialize()
        {
            // Replaces the change table with a new empty one.
            changeCells = new Hashtable();
        }
        //-----------------------------------------------------------------------------
        public void DisposeDataSource()
        {
            // protect from a null datasource

            if (null != m_pnIDDataGridView.DataSource)
            {
                // Only a PnPDataView source is disposed; any other source is unbound but not
                // disposed. The columns are cleared too, since they were built for the old source.
                object obj = m_pnIDDataGridView.DataSource;
                if (obj is PnPDataView)
                {
                    // kick off the data view object
                    (obj as PnPDataView).Dispose();
                }

                this.m_pnIDDataGridView.DataSource = null;
                this.m_pnIDDataGridView.Columns.Clear();
            }
        }
        //-----------------------------------------------------------------------------
        internal bool DisconnectFromRowEvents(bool bDisconnect)
        {
            // Sets the view's Disconnected flag and returns its previous value so the caller can
            // restore it. With no PnPDataView bound, nothing changes and true is returned.
            PnPDataView pnpdataview = m_pnIDDataGridView.DataSource as PnPDataView;
            bool bOldState = true;
            if (pnpdataview != null)
            {
                bOldState = pnpdataview.Disconnected;
                pnpdataview.Disconnected = bDisconnect;
            }
            return bOldState;
        }
        //-----------------------------------------------------------------------------
        private void InitialDataGridStyle()
        {
            try
            {
                // Colors come from the current AutoCAD palette theme and are converted from WPF
                // media colors to System.Drawing colors.
                Autodesk.Windows.Palettes.PaletteTheme paletteTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
                this.BackColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteTabBackgroundColor);
                this.ForeColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteTextActiveColor);
                m_pnIDDataGridView.GridColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteTabBorderColor);
                m_pnIDDataGridView.DefaultCellStyle.BackColor = this.BackColor;
                m_pnIDDataGridView.ColumnHeadersDefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteColumnHeaderBackgroundColor);
                m_pnIDDataGridView.ColumnHeadersDefaultCellStyle.ForeColor = this.ForeColor;
                m_pnIDDataGridView.RowHeadersDefaultCellStyle.BackColor = this.BackColor;
                m_pnIDDataGridView.RowHeadersDefaultCellStyle.ForeColor = this.ForeColor;
                System.Drawing.Font headerFont = new System.Drawing.Font(m_pnIDDataGridView.DefaultCellStyle.Font, FontStyle.Bold);

                // The clones are taken after theming, so SetDataGridViewSource can later put the
                // grid back to these themed styles.
                m_defaultCellStyle = m_pnIDDataGridView.DefaultCellStyle.Clone();
                m_columnHeaderDefaultCellStyle = m_pnIDDataGridView.ColumnHeadersDefaultCellStyle.Clone();
                m_rowHeaderDefaultCellStyle = m_pnIDDataGridView.RowHeadersDefaultCellStyle.Clone();
                UpdateSearchBarLabelStyle(paletteTheme.IsDark);
                // The search label starts hidden until ShowSearchBar reveals it.
                m_labelSearchProgress.Visible = false;

                this.m_pnIDDataGridView.ColumnHeadersHeightChanged += M_pnIDDataGridView_ColumnHeadersHeightChanged;
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }

        private void M_pnIDDataGridView_ColumnHeadersHeightChanged(object sender, EventArgs e)
        {
        }

        private void UpdateSearchBarLocation()
        {
            Point pnIdloc = m_pnIDDataGridView.Location;
            Point labelloc = m_labelSearchProgress.Location;
            var locX = labelloc.X;
            // Keeps the label's X position and places its top just below the grid's column header
            // row. Example: a grid at Y 10 with 24-pixel headers puts the label at Y 34.
            var locY = pnIdloc.Y + m_pnIDDataGridView.ColumnHeadersHeight;
            m_labelSearchProgress.Location = new Point(locX, locY);
        }

        private void UpdateSearchBarLabelStyle(bool bIsDark)
        {
            // Both themes get the same gray background at alpha 100, about 39% opaque, and white
            // text.
            if (bIsDark)
            {
                m_labelSearchProgress.BackColor = Color.FromArgb(100, Color.Gray);
                m_labelSearchProgress.ForeColor = Color.White;
            }
            else
            {
                m_labelSearchProgress.BackColor = Color.FromArgb(100, Color.Gray);
                m_labelSearchProgress.ForeColor = Color.White;
            }
        }
        internal void ShowSearchBar(bool bShow)
        {
            if (bShow)
            {
                // The position is recomputed before each show, so header height changes made since
                // the last show are taken into account.
                UpdateSearchBarLocation();
                m_labelSearchProgress.Visible = true;
            }
            else
            {
                m_labelSearchProgress.Visible = false;
            }
        }
        /// <summary>
        /// Sets both skip-reset flags and clears m_bDocumentReport before loading; with that flag
        /// cleared, columns can be edited unless preview or column rules make them read-only.
        /// ProjectPart is assigned here so that DLManager and pnpDatabase resolve against the given
        /// part inside DisplayTable.
        /// </summary>
        internal void DisplayTableView(string assetName, ProjectManager.Project projectpart) // Datagrid display
        {
            try
            {
                m_skipHScrollReset = true;
                m_skipSpinnerReset = true;
                m_bDocumentReport = false;
                ProjectPart = projectpart;
                DisplayTable(assetName);
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
        //-----------------------------------------------------------------------------
        private void DisplayTable(string tableName) // Datagrid display
        {
            try
            {
                // The old view is disposed before any check, so an early return leaves an empty
                // grid.
                DisposeDataSource();

                // If no drawing is open or this database was not tagged by PnID return.
                if (HostApplicationServices.WorkingDatabase == null || !pnpDatabase.Tables.Contains(tableName)
                    || DLManager.GetDrawingId(HostApplicationServices.WorkingDatabase) == -1)
                {
                    // Nothing is shown when no drawing is open, when the table is not in the
                    // project database, or when the working drawing has no drawing id (-1) in the
                    // data links manager.
                    return;
                }
                PnPTable pnpTable = pnpDatabase.Tables[tableName];
                m_currentTable = pnpDatabase.Tables[tableName];
                Database db = HostApplicationServices.WorkingDatabase;

                //get rows for current table
                PnPRowIdArray rowIdArray;
                // Line group tables use their own collector; every other table takes the rows
                // selected by table name from the working drawing.
                if (tableName == "PipeLineGroup" || tableName == "SignalLineGroup")
                {
                    rowIdArray = Utils.CollectLineGroupsInDrawing(db, DLManager, tableName);
                }
                else
                {
                    rowIdArray = Utils.SelectTableRows(db, DLManager, pnpTable.Name);
                }
                // The view covers only the row ids collected for this drawing.
                PnPDataView theSource = new PnPDataView(pnpTable, null, rowIdArray);

                // Builds the columns and binds the view, then resets the grid's helper controls.
                SetDataGridViewSource(tableName, pnpTable, theSource);

                ResetDataGridControls();
            }
            catch (System.Exception ex)
            {
                AcPpDataGrid.HandleException(ex);
            }
        }
        //-----------------------------------------------------------------------------
        private void SetDataGridViewSource(List<KeyValuePair<PnPTable, PnPColumn>> colList, PnPDataView pnpdataview, bool bPreview)
        {
            try
            {
                // Needs a project part and its data links manager; without either one, the method
                // returns before touching styles, rows or columns.
                ProjectManager.Project projectpart = ProjectPart;
                if (null == projectpart)
                {
                    return;
                }
                DataLinksManager dlmanager = projectpart.DataLinksManager;
                if (null == dlmanager)
                {
                    return;
                }

                // Restores the themed styles cloned in InitialDataGridStyle.
                if (null != m_defaultCellStyle)
                {
                    m_pnIDDataGridView.DefaultCellStyle = m_defaultCellStyle;
                }
                if (null != m_columnHeaderDefaultCellStyle)
                {
                    m_pnIDDataGridView.ColumnHeadersDefaultCellStyle = m_columnHeaderDefaultCellStyle;
                }
                if (null != m_rowHeaderDefaultCellStyle)
                {
                    m_pnIDDataGridView.RowHeadersDefaultCellStyle = m_rowHeaderDefaultCellStyle;
                }
                // Rows and columns are cleared before the null check on pnpdataview, so a null
                // view leaves an empty grid.
                m_pnIDDataGridView.Rows.Clear();
                m_pnIDDataGridView.Columns.Clear();

                if (null == pnpdataview)
                {
                    return;
                }
                this.ProjectPart = projectpart;

                // bDuplicatePropertyName is reset for each column, but bDuplicateHeaderText stays
                // true once any column clashes, which leads to a single warning after binding.
                bool bDuplicatePropertyName = false;
                bool bDuplicateHeaderText = false;
                m_bHasSpecPart = false;
                m_colList = colList;

                // Refreshed from the project each time columns are built.
                m_bIsSpecDrivenProject = projectpart.IsSpecDrivenProject();

                // Builds one grid column per table/column pair, in list order; a pair whose table
                // has an empty name adds no column.
                foreach (KeyValuePair<PnPTable, PnPColumn> kvp in colList)
                {
                    bDuplicatePropertyName = false;
                    DataGridViewColumn gridColumn = new DataGridViewColumn();
                    gridColumn.SortMode = DataGridViewColumnSortMode.Automatic;
                    PnPTable tableKvp = kvp.Key;
                    PnPColumn pnpColumnKvp = kvp.Value;
                    string propertyName = null;
                    string className = null;
                    string displayColumnName = null;
                    string tableName = tableKvp.Name;
                    if (!String.IsNullOrEmpty(tableName))
                    {
                        // The table's own project part is looked up in the owning plant project,
                        // so columns from other parts get their display names, read-only rules and
                        // hidden rules from that part.
                        ProjectManager.Project ppForTable = AcPpDataGrid.FindTableProjectPart(projectpart.OwnerPlantProject, tableKvp);
                        // When the qualified name parses, tables in this part's database get a
                        // unique display name from the part, and other tables use the raw property
                        // name. When parsing fails, propertyName is whatever the parser put in its
                        // out value.
                        if (AcPpDataGrid.ParseQualifiedColumnName(tableKvp, pnpColumnKvp, out className, out propertyName))
                        {
                            if (pnpDatabase.Tables.Contains(tableName))
                            {
                                // property is a "Model" column.
                                displayColumnName = ppForTable.GetUniqueColumnDisplayName(tableName, propertyName);
                            }
                            else
                            {
                                // property is a "User" column
                                displayColumnName = propertyName;
                            }
                        }
                        else
                        {
                            displayColumnName = propertyName;
                        }

                        // Resolves a name clash by adding a class prefix, using the class display
                        // name when no class name was parsed. Example: a second "Tag" column from
                        // class Valve becomes "Valve.Tag".
                        if (m_pnIDDataGridView.Columns.Contains(displayColumnName))
                        {
                            if (String.IsNullOrEmpty(className))
                            {
                                displayColumnName = String.Format("{0}.{1}", ppForTable.GetClassDisplayName(tableName), displayColumnName.Trim());
                            }
                            else
                            {
                                displayColumnName = String.Format("{0}.{1}", className, displayColumnName.Trim());
                            }
                            bDuplicatePropertyName = true;
                        }
                        // The Tag keeps the table/column pair, so later code can get back from a
                        // grid column to its source.
                        gridColumn.Tag = kvp;

                        // If even the prefixed name is taken, the column is named with the bare
                        // property name and the conflict warning follows after binding; a null or
                        // empty display name never raises that warning.
                        if (m_pnIDDataGridView.Columns.Contains(displayColumnName))
                        {
                            if (!String.IsNullOrEmpty(displayColumnName))
                            {
                                bDuplicateHeaderText = true;
                            }
                            gridColumn.Name = propertyName;
                        }
                        else
                        {
                            gridColumn.Name = displayColumnName;
                        }

                        // The column is read-only for a document report or a preview, when the
                        // database column is read-only, or when AcPpDataGrid's rules say so for
                        // that part.
                        gridColumn.ReadOnly = m_bDocumentReport || bPreview || pnpColumnKvp.IsReadOnly || AcPpDataGrid.IsReadOnlyColumn(ppForTable.DataLinksManager, tableKvp, propertyName);
                        gridColumn.Visible = !AcPpDataGrid.IsHiddenColumn(ppForTable, tableKvp, propertyName);
                        // Support drop-down type columns

                        DataGridViewCell cell = null;
                        // The cell type follows the column's "type" attribute: editable picklists
                        // get a picklist cell and boolean types get a centered check box cell,
                        // while a read-only picklist falls through to the cases below.
                        string colType = tableKvp.GetColumnAttribute(propertyName, "type");
                        if (colType == "PnPPickListType" && !gridColumn.ReadOnly)
                        {
                            cell = MakePicklistCell(ppForTable, tableKvp, propertyName);
                        }
                        else if (colType == "PnPBooleanType" ||
                                    colType == "PnPClassBooleanType")
                        {
                            cell = new PnPDataGridViewCheckBoxCell();
                            ((PnPDataGridViewCheckBoxCell)cell).Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        }

                        if (null == cell)
                        {
                            // A Spec Part column gets the combo cell and marks the grid as having
                            // one, which lets DLManager_DataLinkOperationOccurred update it.
                            if (propertyName == PNPCOLNAME_SPECPART)
                            {
                                cell = new PnPDataGridViewSpecPartComboBoxCell();
                                m_bHasSpecPart = true;
                            }
                            else
                            {
                                cell = new PnPDataGridViewTextBoxCell();
                            }
                        }

                        // Cells that implement IPnPAcquisiteCell are given their property name,
                        // the table name, the project part and the column's read-only state.
                        IPnPAcquisiteCell pnpAcqCell = cell as IPnPAcquisiteCell;
                        if (null != pnpAcqCell)
                        {
                            pnpAcqCell.PropertyName = propertyName;
                            pnpAcqCell.ClassName = tableKvp.Name;
                            pnpAcqCell.ProjectPart = ppForTable;
                            pnpAcqCell.IsBoundColumnReadOnly = gridColumn.ReadOnly;
                        }

                        if (null != cell) // Maybe a Spec Part cell
                        {
                            gridColumn.CellTemplate = cell;
                        }
                        // Binding uses the database column name, while Name holds the display name
                        // chosen above.
                        gridColumn.DataPropertyName = pnpColumnKvp.Name;

                        // Explicitly set the width for smarter columns.
                        int newColIndex = m_pnIDDataGridView.Columns.Add(gridColumn);
                        // Renamed columns are resized to fit their content.
                        if (bDuplicatePropertyName)
                        {
                            m_pnIDDataGridView.AutoResizeColumn(newColIndex);
                        }
                    }
                }

                // Sort preparation on the view is routed to onPrepareSortColumn.
                pnpdataview.PrepareSortColumnEvent += new PnPPrepareSortColumnEventHandler(onPrepareSortColumn);
                // This must be false before DataSource is set; otherwise the grid would add its
                // own column for each source property next to the columns built above.
                m_pnIDDataGridView.AutoGenerateColumns = false;
                // The RowsAdded handler is detached so the initial fill from binding doesn't run
                // it; the finally block reattaches it even if binding throws.
                m_pnIDDataGridView.RowsAdded -= m_pnIDDataGridView_RowsAdded;
                try
                {
                    m_pnIDDataGridView.DataSource = pnpdataview;
                    m_bReportPreview = bPreview;
                }
                finally
                {
                    m_pnIDDataGridView.RowsAdded += m_pnIDDataGridView_RowsAdded;
                }

                // Editing starts when a key is typed in the current cell.
                m_pnIDDataGridView.EditMode = DataGridViewEditMode.EditOnKeystroke;

                if (bDuplicateHeaderText)
                {
                    MessageBox.Show(Resources.IDS_PropertyConflict_Text, Resources.IDS_PropertyConflict_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (System.Exception ex)
            {
                // After any failure the grid is left unbound.
                m_pnIDDataGridView.DataSource = null;
                AcPpDataGrid.HandleException(ex);
            }
        }
        //-----------------------------------------------------------------------------
    }//end class
}//end namespace
