/*
 * Hosts a palette panel that lists the project's P&ID drawings in a combo box, draws the chosen
 * drawing in an interactive graphics preview and shows its line-list items in a WPF tree, so that
 * parts, pipes, equipment and nozzles can be placed in the active 3D piping drawing. RefreshData
 * fills two parallel title and guid lists and the combo box. Changing the combo selection loads
 * the preview database through ShowPreview and then rebuilds the tree, and tree selections come
 * back through NodeSelected to highlight and zoom both the preview and the 3D model.
 * Btn_Place_Click records the command it starts in CurrentCommand, so the document CommandEnded
 * and CommandCancelled handlers can route completion to PartsPlaced, which reports placed rows to
 * the tree. Application, document, project and system-variable events hide or reshow the palette,
 * re-theme it and redraw the preview.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

using System.IO;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.ProcessPower.PnPInternalUtils;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.ProcessPower.PnIDUi;
using Autodesk.ProcessPower.PnPHelpHookup;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows.Themes;
using System.Windows.Media;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    /// <summary>
    /// The constructor needs the hosting PaletteSet because hiding and reshowing the panel is done
    /// through that palette set's Visible flag, not through the control itself.
    /// </summary>
    public class LineListESW : UserControl
    {        
        /// <summary>
        /// When false, both CenterPreview overloads do nothing, so selecting a node without zooming
        /// leaves the preview view where it was; it defaults to true.
        /// </summary>
        public bool CenterPreviewOnSelect { get; set; } = true;

        /// <summary>
        /// Kept parallel to m_strDwgGuids: index i of one matches index i of the other. GetPnIDdata
        /// sorts both together, RefreshData removes the same position from both, and the combo box
        /// is filled from this list, so a combo index also indexes the guid list.
        /// </summary>
        private StringCollection m_strDwgTitles = new StringCollection();        // Drawing title list
        /// <summary>
        /// Guid of each listed P&amp;ID drawing, in the same order as m_strDwgTitles;
        /// Cmb_DwgTitles_SelectedIndexChanged and SelectDrawing look up positions here.
        /// </summary>
        private StringCollection m_strDwgGuids = new StringCollection();         // DwgGuid list
        /// <summary>
        /// Title of the drawing selected in the combo box. RefreshCombBoxData uses it to reselect
        /// the same drawing after the list is rebuilt, and it is cleared when no P&amp;ID drawings
        /// exist.
        /// </summary>
        private string m_strCurDwgTitle;                                        // Current drawing title
        /// <summary>
        /// Guid of the selected P&amp;ID drawing; it drives GetPIDDrawingPath, the tree refresh and
        /// the links-manager drawing id used to match objects in the preview database. An empty
        /// value makes Btn_Open_Click do nothing.
        /// </summary>
        private string m_strCurDwgGuid;                                         // Current drawing Guid
        /// <summary>
        /// One tooltip instance is shared by the Open and Refresh buttons; ShowButtonToolTip swaps
        /// its Details text and only opens it when it is not already open.
        /// </summary>
        private NameDescriptionToolTip m_tooltipButton = new NameDescriptionToolTip();

        /// <summary>
        /// Last write time of the file most recently loaded into CurrentDB; ShowPreview compares it
        /// with the file on disk to decide whether the preview database must be reloaded.
        /// </summary>
        private DateTime CurrentDBTime { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Line group last zoomed to in the preview, or -1 for none. NodeSelected skips re-zooming
        /// while nodes of the same group are selected, and ClearPreview resets it so the next
        /// selection zooms again.
        /// </summary>
        private int CurrentLineGroupId { get; set; } = -1;
        /// <summary>
        /// 3D row id passed in with the selected tree node; values of zero or less count as no 3D
        /// match, and Unselect sets it back to -1.
        /// </summary>
        private int SelectedRowId3d { get; set; } = -1;

        /// <summary>
        /// Drawing id of the 3D drawing that was active while the palette was visible, or -1 when
        /// unknown. DocumentManager_DocumentActivated compares it with the newly active drawing to
        /// decide whether a palette hidden by code should come back.
        /// </summary>
        private int m_iDrawingId = -1;
        private PaletteSet m_psParent; 
        /// <summary>
        /// Set as a side effect of every IsCurrentDwg3DPipingDwg call when the active document type
        /// comes back empty; while true, the first two type checks in
        /// DocumentManager_DocumentActivated do not hide the palette.
        /// </summary>
        private bool m_bGetDocumentTypeFailed = false;
        /// <summary>
        /// True after CloseESW hid a visible palette; DocumentManager_DocumentActivated and
        /// Project_AddOrRemoveDrawing use it to tell a palette hidden by code from one the user
        /// closed.
        /// </summary>
        private bool m_bCloseByCode = false;
        private Dictionary<string, bool> m_dicNodeExpandCollapse = new Dictionary<string, bool>();
        /// <summary>
        /// Name of the selected tree node, shown in the content-not-found dialog when the selected
        /// P&amp;ID item no longer exists.
        /// </summary>
        private string m_strSelectNodeName = string.Empty;
        /// <summary>
        /// Name of the placement command that Btn_Place_Click started. The CommandEnded and
        /// CommandCancelled handlers compare the ending command against it, and PartsPlaced resets
        /// it to empty after handling one completion.
        /// </summary>
        private string CurrentCommand { get; set; } = string.Empty;

        /// <summary>
        /// Set-up order matters: InitializeComponent creates the tree control that is initialised
        /// next, and the event handlers subscribed here are the ones the project close handler
        /// later detaches.
        /// </summary>
        public LineListESW(PaletteSet ps)
        {
            InitializeComponent();

            // The tree control exists only after InitializeComponent, and it gets this panel so it
            // can call back into NodeSelected and the other internal members.
            m_LineListTreeControl.Initialize(this);

            // For button tooltip
            m_tooltipButton.TitleIsBold = false;
            m_tooltipButton.ShowDetails = true;
            m_tooltipButton.ShowSeparator = false;
            m_tooltipButton.Title = string.Empty;

            m_psParent = ps;
            // Listens for the ColorTheme and PIDPAINTERMODE system variables; any other variable
            // change is ignored by the handler.
            Application.SystemVariableChanged += acadApp_SystemVariableChanged;
            RegisterEventHandler();

            // For HiPPI
            HippiScaleControls();

            // The painter-style events exist only on a PnIdProject; when the cast gives null, no
            // painter handlers are attached until Project_CurrentProjectOpenedEvent tries again.
            PnIdProject prj = PnP3dInterop.GetPIDProject() as PnIdProject;
            if (prj != null)
            {
                prj.CurrentPainterStyleChanged += PidProject_CurrentPainterStyleChanged;
                prj.PipeSpecsModified += PidProject_PipeSpecsModified;
            }

            // Paired with Remove3dDLReactor in Project_CurrentProjectCloseEvent;
            // Document_CommandWillStart also clears the reactor at the start of each command.
            PnP3dInterop.Add3dDLReactor();
        }

        /// <summary>
        /// Redraws the preview only while painter mode is on. Setting PainterChanged around
        /// ShowPreview lets ShowPreview pass its "nothing changed" early return and reapply the
        /// painter colours to the already loaded database.
        /// </summary>
        private void PidProject_CurrentPainterStyleChanged(object sender, Autodesk.ProcessPower.ProjectManager.PainterStyleEventArgs args)
        {
            if (Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.IsPainterModeOn())
            {
                // Changed the ini file XRAY.INI and color on physical table 
                Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.InitPainterStyleInfo();

                PainterChanged = true;
                ShowPreview();
                PainterChanged = false;
            }
        }

        private void PidProject_PipeSpecsModified(object sender, Autodesk.ProcessPower.ProjectManager.PipeSpecsEventArgs args)
        {
            // Spec changes caused by fetching from the catalog are ignored here; every other
            // operation is considered.
            if (args.OpertionType != Autodesk.ProcessPower.ProjectManager.PipeSpecsOperation.FetchFromCatalog)
            {
                if (Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.IsPainterModeOn())
                {
                    PnIdProject project = PnP3dInterop.GetPIDProject() as PnIdProject;
                    if (project != null)
                    {
                        // Only the off-spec piping painter style is reinitialised and redrawn
                        // after a spec change; with any other current style the preview is left
                        // unchanged.
                        if (string.Compare(project.GetCurrentPainterStyle(), PnIdProject.OffSpecPipingStyleName, StringComparison.Ordinal) == 0)
                        {
                            // Changed the ini file XRAY.INI and color on physical table
                            Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.InitPainterStyleInfo();

                            PainterChanged = true;
                            ShowPreview();
                            PainterChanged = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A ColorTheme change re-themes the panel. A PIDPAINTERMODE change redraws the preview
        /// with PainterChanged set, so ShowPreview either applies the painter colours (mode on) or
        /// updates the entities back (mode off).
        /// </summary>
        private void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                updateColorTheme();
            }
            else if (string.Compare(e.Name, "PIDPAINTERMODE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                PainterChanged = true;
                ShowPreview();
                PainterChanged = false;
            }
        }

        private void HippiScaleControls()
        {
        }

        #region Public members

        /// <summary>
        /// Reads the current palette theme once and applies it to both control families: WinForms
        /// controls get colours converted with FromMediaColor, the WPF tree gets SolidColorBrush
        /// instances. Dark and light themes load different bitmaps, and ErrorImage and OKImage set
        /// here are what the warning panel later shows.
        /// </summary>
        public void updateColorTheme()
        {
            Autodesk.Windows.Palettes.PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            this.m_LineListTreeControl.Background = new SolidColorBrush(theme.ColorControlPopupBackgroundColor);
            this.m_LineListTreeControl.Foreground = new SolidColorBrush(theme.ControlActiveTextColor);

            m_labelWarning.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            m_labelNoData.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);
            m_labelNoData.BackColor = PnPCommonUtilClass.FromMediaColor(theme.ColorControlPopupBackgroundColor);

            if (theme.IsDark)
            {
                Btn_Open.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_FOLDER_OPENED_16");
                Btn_Refresh.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REFRESHBTN_16");
                ErrorImage = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ISOMETRIC_CREATION_ERRORS_16");
                OKImage = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ACCEPT_16");
            }
            else
            {
                Btn_Open.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_FOLDER_OPENED_16");
                Btn_Refresh.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_REFRESHBTN_16");
                ErrorImage = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_ISOMETRIC_CREATION_ERRORS_16");
                OKImage = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ACCEPT_16");
            }
        }

        // Refresh the ESW data
        public void RefreshData(string removedGuid=null)
        {
            m_panelWarning.Visible = false;

            // Get current drawing title and drawing Guid list
            GetPnIDdata();

            // The removed drawing may still be reported by the project, so its guid is removed by
            // position from both lists. Example: guids [A, B, C] with titles [t1, t2, t3] and
            // removedGuid B give pos 1, leaving [A, C] and [t1, t3]; an unknown guid gives -1 and
            // nothing is removed.
            if (removedGuid != null) // We need remove the OPC removed guid from the list
            {
                int pos = m_strDwgGuids.IndexOf(removedGuid);

                if (pos >= 0)
                {
                    m_strDwgGuids.RemoveAt(pos);
                    m_strDwgTitles.RemoveAt(pos);
                }
            }

            // Prepare the combbox data
            RefreshCombBoxData();

            if (!IsNoPnIDdata())
            {
                // Enable all controls
                Btn_Open.Enabled = true;
                m_labelNoData.Visible = false;
            }
            else
            {
                // Show no PnID drawing
                ShowNoPnIDdataInfo();
                // With no drawings left, the preview control and any preview database it held are
                // released, not just cleared.
                DisposePreview();

                m_strCurDwgGuid = string.Empty;
                m_strCurDwgTitle = string.Empty;
                Btn_Open.Enabled = false;
            }

            // Disable Place button in some conditions.
            if (SelectedItem == null)
            {
                m_btnPlace.Enabled = false;
            }

            // Records the active drawing's id only when it is a 3D piping drawing that can accept
            // parts; otherwise m_iDrawingId keeps its previous value.
            if ((IsCurrentDwg3DPipingDwg()) && (PnP3dInterop.DrawingCanAccept3dParts(Application.DocumentManager.MdiActiveDocument.Database)))
            { 
                m_iDrawingId = PnP3dInterop.Get3dLinksManager().GetDrawingId(Application.DocumentManager.MdiActiveDocument.Database);
            }
        }

        #endregion

        #region Event handlers

        // "Open" pushbutton on the dialog
        private void Btn_Open_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_strCurDwgGuid))
            {
                return;
            }

            // Passing true lets GetPIDDrawingPath refresh the file from the document server before
            // it is opened.
            OpenDwgFile(GetPIDDrawingPath(m_strCurDwgGuid, true));
        }

        // "Refresh" pushbutton on the dialog
        private void Btn_Refresh_Click(object sender, EventArgs e)
        {
            // ForceRefresh stays true for the whole refresh, so the ShowPreview reached through
            // the combo selection reloads the preview database and requests a server refresh of
            // the file; it is reset once RefreshData returns.
            ForceRefresh = true;
            RefreshData();
            ForceRefresh = false;
        }

        // "Place" pushbutton on the dialog
        internal void Btn_Place_Click(object sender, EventArgs e)
        {
            if (SelectedItem != null)
            {
                // Nothing is placed while an equipment command is running.
                if (PnP3dInterop.IsEquipmentCommandActive())
                {
                    return;
                }

                // The P&ID drawing must still be available
                if (string.IsNullOrEmpty(GetPIDDrawingPath(m_strCurDwgGuid, false)))
                {
                    TaskDialogs.ShowDrawingNotFoundDialog(m_strCurDwgTitle, PnP3dInterop.Get3dProject().OwnerPlantProject.Name);
                    RefreshData();
                    return;
                }

                Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem item = SelectedItem;

                // The way point collects the part type attribute below and is logged once in the
                // finally block.
                PnPCIPWayPoint LogWayPoint = new PnPCIPWayPoint(PnPCIPWayPoint.s_LineList, "PLACE", false);
                bool placePartSuccess = false;

                try
                {
                    switch (item.PartType)
                    {
                        case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Nozzle:
                            {
                                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "PARTTYPE", "NOZZLE");
                                // Nozzles are not placed during pipe routing; the case then just
                                // breaks with placePartSuccess still false.
                                if (!PnP3dInterop.IsPipeRoutingActive())
                                {
                                    // The nozzle's equipment must already be in 3D; a row id of
                                    // zero or less means it was not found and nothing happens.
                                    int equipRowId = PnP3dInterop.FindTaggedItemIn3d(item.EquipTagValue);
                                    if (equipRowId > 0)
                                    {
                                        // Zoom to the equipment first
                                        PnP3dInterop.ZoomTo3dItemByRowId(equipRowId, false);

                                        // This is needed because we might need the object for CanAddNozzle()
                                        try
                                        {
                                            DataLinksManager dlm = PnP3dInterop.Get3dLinksManager();
                                            PpObjectIdArray objids = dlm.FindAcPpObjectIds(equipRowId);
                                            if (objids != null && objids.Count > 0)
                                            {
                                                ObjectId dbId = dlm.MakeAcDbObjectId(objids.First.Value);
                                                // Work continues only when the equipment object
                                                // belongs to the current document's database, since
                                                // the nozzle command runs there.
                                                if (dbId.Database == Application.DocumentManager.CurrentDocument.Database)
                                                {
                                                    // If the equipment can take a new nozzle, the
                                                    // add-nozzle command starts; otherwise an existing
                                                    // parametric nozzle matching the item is edited at
                                                    // the index IsPlaceableParametricNozzle returns.
                                                    if (PnP3dInterop.CanAddNozzle(dbId))
                                                    {
                                                        CurrentCommand = "PLANTNOZZLEADD";
                                                        PnP3dInterop.AddNozzle(dbId, item);
                                                        placePartSuccess = true;
                                                    }
                                                    else
                                                    {
                                                        int nozzleIndex = -1;
                                                        if (IsPlaceableParametricNozzle(item, out nozzleIndex))
                                                        {
                                                            this.pictureBox1.Image = ErrorImage;
                                                            this.m_labelWarning.Text = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_PARAMETRIC_NOZZLE_MESSAGE;
                                                            CurrentCommand = "PLANTNOZZLEEDIT";
                                                            PnP3dInterop.EditNozzle(dbId, nozzleIndex, item);
                                                            placePartSuccess = true;
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                }
                                break;
                            }
                        case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Equipment:
                            {
                                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "PARTTYPE", "EQUIPMENT");
                                // Equipment cannot be placed while routing; the && short-circuits
                                // so PlaceEquipment is not called in routing mode.
                                if ((!PnP3dInterop.IsPipeRoutingActive()) //Suppress the (active) mode, EQUIPMENT can not be placed in routing mode.
                                    &&
                                      (PnP3dInterop.PlaceEquipment(item)))
                                {
                                    placePartSuccess = true;
                                    // Make sure that the item was really placed.
                                    int rowId = PnP3dInterop.FindTaggedItemIn3d(item.TagValue);
                                    if (rowId > 0)
                                    {
                                        m_LineListTreeControl.EquipmentPlaced(rowId);
                                    }
                                }

                                break;
                            }
                        default:
                            {
                                // Chech the base info
                                int rowId = item.RowId;
                                string strPnIDClassName = item.ClassName;
                                string strPnIDDisplayName = item.DisplayName;
                                string strTagValue = item.TagValue == null ? string.Empty : item.TagValue;
                                // Decides between the pipe and part placement paths; a pipeline
                                // class takes the pipe path and skips the mapping checks.
                                bool bIsPipeLine = PnP3dInterop.IsKindOf(strPnIDClassName, "PipeLines", PnP3dInterop.GetPIDLinksManager());

                                // Chech pipe class is existed or not
                                bool bIsItemExisted = false;
                                DataLinksManager pidDlm = PnP3dInterop.GetPIDLinksManager();
                                // The P&ID row must still have objects in the P&ID links manager;
                                // a lookup that throws leaves bIsItemExisted false.
                                try
                                {
                                    PpObjectIdArray idArr = pidDlm.FindAcPpObjectIds(rowId);
                                    if (idArr.Count > 0)
                                    {
                                        bIsItemExisted = true;
                                    }
                                }
                                catch
                                { }

                                if (!bIsItemExisted)
                                {
                                    // When the user chooses to reload, only the tree is rebuilt;
                                    // placement stops either way.
                                    bool b_reload = TaskDialogs.ShowContentNotFoundDialog(m_strSelectNodeName, m_strCurDwgTitle);
                                    if (b_reload)
                                    {
                                        RefreshTreeData();
                                    }
                                    return;
                                }

                                // A class that is neither a pipeline nor mapped to a 3D class is
                                // offered as a custom part. The command name is only recorded
                                // outside routing, so only then does completion reach PartsPlaced.
                                if ((!bIsPipeLine) && (!PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(strPnIDClassName)))
                                {
                                    LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "PARTTYPE", "CUSTOM");
                                    if (!PnP3dInterop.IsPipeRoutingActive())
                                    {
                                        CurrentCommand = "INTERNALPLANTPLACEHOLDERCUSTOMPARTINSERT";
                                    }
                                    PnP3dInterop.ShowCustomParts(item);
                                    placePartSuccess = true;

                                    return;
                                }

                                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "PARTTYPE", bIsPipeLine ? "PIPE" : "FITTING");
                                // Long tags are cut for the dialog text only. Example: an
                                // 80-character tag becomes its first 68 characters plus "...", 71
                                // characters in all.
                                if (strTagValue.Length > 68)
                                {
                                    strTagValue = strTagValue.Substring(0, 68) + "...";
                                }

                                // Get piping class "GUID" value which is related to domain database
                                string strPipingClassIdValue = null;
                                if (null != pidDlm)
                                {
                                    StringCollection propertyNames = new StringCollection();
                                    propertyNames.Add("SpecPartGuid");
                                    // SpecPartGuid of the P&ID row; when it parses as a Guid in a
                                    // spec-driven project, the guid-based placement calls below
                                    // are used.
                                    StringCollection resultValues = pidDlm.GetProperties(rowId, propertyNames, true);
                                    if ((null != resultValues) && (resultValues.Count > 0))
                                    {
                                        strPipingClassIdValue = resultValues[0];
                                    }
                                }

                                string strPnIDPipeSpec = PnP3dInterop.GetPIDSpec(rowId);

                                string strPnIDEndSize = null;
                                // strPnIDEndSize is filled through ref; it stays null or empty
                                // unless the P&ID item reports a second size.
                                string strPnIDSize = PnP3dInterop.GetPIDSize(rowId, ref strPnIDEndSize);

                                // check spec
                                string strPipeSpec3D = string.Empty;
                                System.Collections.Specialized.StringCollection arySpecs = null;
                                //get project specs
                                Autodesk.ProcessPower.ProjectManager.PlantProject plantproj = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject;
                                if (plantproj != null)
                                {
                                    // Spec names come from the Piping project part; when no
                                    // current project or Piping part exists, the 3D spec
                                    // dictionary is used instead.
                                    Autodesk.ProcessPower.ProjectManager.Project piping_prj = plantproj.ProjectParts
                                                                            ["Piping"] as Autodesk.ProcessPower.ProjectManager.Project;
                                    if (piping_prj != null)
                                    {
                                        arySpecs = piping_prj.GetSpecNames();
                                    }
                                }
                                if (arySpecs == null)
                                {
                                    // if we can't get project specs, then use dictionary specs
                                    arySpecs = PnP3dInterop.GetAll3dSpecs();
                                }
                                // The P&ID spec is only carried over when the 3D side has a spec
                                // with the same name; otherwise strPipeSpec3D stays empty and the
                                // selection dialog is shown.
                                if ((arySpecs != null) && arySpecs.Contains(strPnIDPipeSpec))
                                {
                                    strPipeSpec3D = strPnIDPipeSpec;
                                }

                                // check size
                                string strPipeSize3D = PnP3dInterop.Get3dEquivalentSize(strPnIDSize);
                                string strPipeEndSize3D = string.Empty;
                                // When both converted sizes exist and differ, the spec part guid
                                // is dropped so the item is placed through the size-based path.
                                // Example: main size 6" and end size 4" clear the guid; equal
                                // sizes keep it.
                                if (!string.IsNullOrEmpty(strPnIDEndSize))
                                {
                                    strPipeEndSize3D = PnP3dInterop.Get3dEquivalentSize(strPnIDEndSize);
                                    if ((!string.IsNullOrEmpty(strPipeSize3D)) && (!string.IsNullOrEmpty(strPipeEndSize3D)))
                                    {
                                        if (string.Compare(strPipeSize3D, strPipeEndSize3D, StringComparison.Ordinal) != 0)
                                        {
                                            strPipingClassIdValue = null;
                                        }
                                    }
                                }
                                bool bNeedSelect = false;
                                // The dialog is skipped only when spec and size are both known and
                                // either the spec reports no sizes or its size list contains the
                                // size, possibly after switching to the alternative nominal
                                // diameter. An empty spec or size always asks.
                                if (!string.IsNullOrEmpty(strPipeSpec3D) && !string.IsNullOrEmpty(strPipeSize3D))
                                {
                                    System.Collections.Specialized.StringCollection sizes = PnP3dInterop.Get3dSizesForSpec(strPipeSpec3D, bIsPipeLine ? "Pipe" : null);
                                    if ((sizes != null) && (sizes.Count > 0) && (!sizes.Contains(strPipeSize3D)))
                                    {
                                        bNeedSelect = true;

                                        //try alternative ND
                                        try
                                        {
                                            // Tries the alternative nominal diameter of the same
                                            // size; if the spec lists it, it replaces the size and
                                            // no dialog is needed. Any conversion failure just
                                            // leaves bNeedSelect true.
                                            NominalDiameter od = NominalDiameter.FromDisplayString((NominalDiameterMap)null, strPipeSize3D);
                                            NominalDiameter alternative = od.GetAlternativeND((NominalDiameterMap)null);
                                            string strAlternativeND = alternative.ToDisplayString((NominalDiameterMap)null);
                                            if (sizes.Contains(strAlternativeND))
                                            {
                                                strPipeSize3D = strAlternativeND;
                                                bNeedSelect = false;
                                            }
                                        }
                                        catch
                                        {
                                            //no need to do anything
                                        }
                                    }
                                }
                                else
                                {
                                    bNeedSelect = true;
                                }

                                if (bNeedSelect)
                                {
                                    // The dialog is prefilled with the P&ID values and the spec
                                    // list gathered above; cancelling it ends placement with
                                    // nothing placed.
                                    SelectSizePipeSpecDlg selPipeSizeSpecDlg = new SelectSizePipeSpecDlg();
                                    selPipeSizeSpecDlg.ModelClass = bIsPipeLine ? "Pipe" : string.Empty;
                                    selPipeSizeSpecDlg.DialogInformation = string.Format(Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_SELECT_SIZE_PIPESPEC_INFO,
                                                                                        strPnIDDisplayName, strTagValue,
                                                                                        strPnIDSize, strPnIDPipeSpec);
                                    selPipeSizeSpecDlg.CheckBoxSizeText = string.Format(Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_CHECKBOX_SIZE_TEXT, strPnIDSize);
                                    selPipeSizeSpecDlg.AddPipeSpecs(arySpecs);
                                    selPipeSizeSpecDlg.PipeSpec = strPipeSpec3D;
                                    selPipeSizeSpecDlg.PipeSize = strPipeSize3D;
                                    selPipeSizeSpecDlg.PnIDSize = strPnIDSize;

                                    if (System.Windows.Forms.DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(selPipeSizeSpecDlg))
                                    {
                                        strPipeSize3D = selPipeSizeSpecDlg.PipeSize;
                                        strPipeSpec3D = selPipeSizeSpecDlg.PipeSpec;

                                        // With SubstituteSize checked, the P&ID size to 3D size
                                        // mapping is stored so later placements of the same P&ID
                                        // size can convert it directly.
                                        if (selPipeSizeSpecDlg.SubstituteSize)
                                        {
                                            PnP3dInterop.MapPIDSizeTo3dSize(strPnIDSize, strPipeSize3D, false);
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }

                                Guid guidClassId;
                                // Guid.TryParse fails on a null value, so a missing or cleared
                                // spec part guid always takes the size-based branch.
                                if (SpecUtils.IsSpecDrivenProject() && Guid.TryParse(strPipingClassIdValue, out guidClassId))
                                {
                                    if (bIsPipeLine)
                                    {
                                        if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                                        {
                                            // The active document is locked for the placement
                                            // calls because they modify it from the palette rather
                                            // than from a command; a null active document skips
                                            // placement.
                                            using (DocumentLock dl = (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument).LockDocument())
                                            {
                                                // During routing the part is added to the running
                                                // route and no completion command is recorded;
                                                // outside routing the command name is set before
                                                // PlacePipe so CommandEnded can match it.
                                                if (PnP3dInterop.IsPipeRoutingActive())
                                                {
                                                    PnP3dInterop.PlacePipeWithGuidWhileRouting(rowId, strPipeSize3D, strPipeSpec3D, strPipingClassIdValue);
                                                }
                                                else
                                                {
                                                    CurrentCommand = "INTEROPPLACEPIPE";
                                                    PnP3dInterop.PlacePipe(rowId, strPipeSize3D, strPipeSpec3D);
                                                }

                                                placePartSuccess = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                                        {
                                            using (DocumentLock dl = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                                            {
                                                if (PnP3dInterop.IsPipeRoutingActive())
                                                {
                                                    PnP3dInterop.PlacePartWithGuidWhileRouting(rowId, strPipeSize3D, strPipeSpec3D, strPipingClassIdValue);
                                                }
                                                else
                                                {
                                                    CurrentCommand = "INTEROPPLACEPART";
                                                    // The guid path passes no 3D class or subtype; the
                                                    // spec and sizes decide the part.
                                                    PnP3dInterop.PlacePart(rowId, null, null, strPipeSize3D, strPipeSpec3D, strPipeEndSize3D);
                                                }

                                                placePartSuccess = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (bIsPipeLine)
                                    {
                                        if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                                        {
                                            using (DocumentLock dl = (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument).LockDocument())
                                            {
                                                if (PnP3dInterop.IsPipeRoutingActive())
                                                {
                                                    PnP3dInterop.PlacePipeWhileRouting(rowId, strPipeSize3D, strPipeSpec3D);
                                                }
                                                else
                                                {
                                                    CurrentCommand = "INTEROPPLACEPIPE";
                                                    PnP3dInterop.PlacePipe(rowId, strPipeSize3D, strPipeSpec3D);
                                                }
                                                placePartSuccess = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Finds the 3D class and subtype for the mapped P&ID
                                        // class. One class with zero or one subtype is used
                                        // directly, and the subtype stays empty when there are
                                        // none. More than one class, or one class with several
                                        // subtypes, opens the selection dialog. Example: one class
                                        // with subtypes Gate and Globe shows the dialog.
                                        if (PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(strPnIDClassName))
                                        {
                                            StringCollection placedClasses = PnP3dInteropMapping.GetInteropMapping().GetMapped3dClasses(strPnIDClassName);
                                            // No mapped class list means nothing can be placed, so
                                            // the method returns before placing anything.
                                            if (placedClasses == null)
                                            {
                                                return;
                                            }

                                            string strPipingClass = string.Empty, strSubType = string.Empty;
                                            bool bShowMappingDlg = false;
                                            if (placedClasses.Count == 1)
                                            {
                                                strPipingClass = placedClasses[0];
                                                StringCollection subTypes = PnP3dInteropMapping.GetInteropMapping().
                                                    GetMapped3dSubTypes(strPnIDClassName, strPipingClass);

                                                if ((subTypes != null) && (subTypes.Count > 0))
                                                {
                                                    if (subTypes.Count == 1)
                                                    {
                                                        strSubType = subTypes[0];
                                                    }
                                                    else
                                                    {
                                                        bShowMappingDlg = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bShowMappingDlg = true;
                                            }

                                            if (bShowMappingDlg)
                                            {
                                                Select3DPipingClassDlg selPipClsDlg = new Select3DPipingClassDlg();
                                                selPipClsDlg.DialogInformation = string.Format(Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_SELECT_3D_PIPING_CLASS_INFO,
                                                                                                strPnIDDisplayName);
                                                selPipClsDlg.PnIDClassName = strPnIDClassName;
                                                selPipClsDlg.AddPipingClassNames(placedClasses);

                                                // Cancelling the piping class dialog ends placement;
                                                // OK supplies both the class and the subtype.
                                                if (System.Windows.Forms.DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(selPipClsDlg))
                                                {
                                                    strPipingClass = selPipClsDlg.PipingClassName;
                                                    strSubType = selPipClsDlg.SubType;
                                                }
                                                else
                                                {
                                                    return;
                                                }
                                            }

                                            if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                                            {
                                                using (DocumentLock dl = (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument).LockDocument())
                                                {
                                                    if (PnP3dInterop.IsPipeRoutingActive())
                                                    {
                                                        PnP3dInterop.PlacePartWhileRouting(rowId, strPipingClass, strSubType,
                                                                                        strPipeSize3D, strPipeSpec3D, strPipeEndSize3D
                                                                                        );
                                                    }
                                                    else
                                                    {
                                                        CurrentCommand = "INTEROPPLACEPART";
                                                        PnP3dInterop.PlacePart(rowId, strPipingClass, strSubType,
                                                                                strPipeSize3D, strPipeSpec3D, strPipeEndSize3D);
                                                    }
                                                    placePartSuccess = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                break;
                            }
                    }
                }
                catch
                { }
                finally
                {
                    // Logs 1 only when a placement call was reached; early returns and swallowed
                    // exceptions log 0.
                    LogWayPoint.LogCIP(placePartSuccess ? 1 : 0);
                }
            }
        }

        // Combo box drawings select changed
        private void Cmb_DwgTitles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index also indexes m_strDwgGuids because the combo items come from the
            // parallel title list. ShowPreview runs first because RefreshTreeData passes
            // CurrentDB, which ShowPreview may replace.
            m_strCurDwgGuid = m_strDwgGuids[m_cmbDwgTitles.SelectedIndex];
            m_strCurDwgTitle = m_cmbDwgTitles.SelectedItem.ToString();
            ShowPreview();

            // Refresh the Tree Control in the dialog
            RefreshTreeData();
        }

        // For OPC drawing select
        internal bool SelectDrawing(string dwgGuid)
        {
            int index = m_strDwgGuids.IndexOf(dwgGuid);

            if (index >= 0)
            {
                OPCSelected = true;
                m_cmbDwgTitles.SelectedIndex = index;
                OPCSelected = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the 3D row id matching the selection. The stored 3D row id wins while the 3D
        /// side still reports a class name for it; otherwise pipes and equipment are looked up by
        /// tag (an empty tag gives -1), nozzles by tag plus equipment tag, and lines or other types
        /// give -1.
        /// </summary>
        internal int Find3dSelectedPart()
        {
            if ((SelectedRowId3d > 0) && (!string.IsNullOrEmpty(PnP3dInterop.Get3dClassName(SelectedRowId3d))))
            {
                return SelectedRowId3d;
            }

            Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem pnidDataItem = SelectedItem;
            int rowId = -1;
            switch (pnidDataItem.PartType)
            {
                case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Pipe:
                case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Equipment:
                    if (!string.IsNullOrEmpty(pnidDataItem.TagValue))
                    {
                        rowId = PnP3dInterop.FindTaggedItemIn3d(pnidDataItem.TagValue);
                    }
                    break;
                case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Nozzle:
                    rowId = PnP3dInterop.FindTaggedItemIn3d(pnidDataItem.TagValue, pnidDataItem.EquipTagValue);
                    break;
                case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Line:
                    break;
            }

            return rowId;
        }

        #endregion

        #region Zoom the 3d drawing based on the selection
        /// <summary>
        /// Makes the 3D model follow the selection in three cases: a line with known 3D row ids, a
        /// single known 3D row still present, or a tag lookup. Each case zooms when the Zoom box is
        /// checked and otherwise only highlights when AutoHighlight is on.
        /// </summary>
        internal void ZoomTo3dSelectedPart(bool bHighlight)
        {
            Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem pnidDataItem = SelectedItem;
            // Line Id list
            if ((pnidDataItem.PartType == Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Line)
                        && (SelectedLineIds3d.Count > 0))
            {
                if (m_chkZoom.Checked)
                {
                    PnP3dInterop.ZoomTo3dItemsByRowIds(SelectedLineIds3d, bHighlight);
                }
                else if (AutoHighlight)
                {
                    PnP3dInterop.Highlight3dItemsByRowIds(SelectedLineIds3d);
                }
            }
            else if ((SelectedRowId3d > 0) && (!string.IsNullOrEmpty(PnP3dInterop.Get3dClassName(SelectedRowId3d))))
            {
                if (m_chkZoom.Checked)
                {
                    PnP3dInterop.ZoomTo3dItemByRowId(SelectedRowId3d, bHighlight);
                }
                else if (AutoHighlight)
                {
                    PnP3dInterop.Highlight3dItemByRowId(SelectedRowId3d);
                }
            }
            else
            {
                if (m_chkZoom.Checked)
                {
                    PnP3dInterop.ZoomTo3dItemByTag(pnidDataItem.TagValue, pnidDataItem.EquipTagValue, pnidDataItem.RowId, bHighlight);
                }
                else if (AutoHighlight)
                {
                    PnP3dInterop.Highlight3dItemByTag(pnidDataItem.TagValue, pnidDataItem.EquipTagValue, pnidDataItem.RowId);
                }
            }
        }

        /// <summary>
        /// Returns true when any object of the given row lives in the working database's drawing,
        /// found by comparing each object's DwgId with that drawing's id. A drawing id of zero or
        /// less, no objects, or any exception gives false.
        /// </summary>
        internal bool ExistInCurrent3dDwg(int rid)
        {
            bool bRet = false;

            try
            {
                DataLinksManager dlm = PnP3dInterop.Get3dLinksManager();
                int drawingId = dlm.GetDrawingId(HostApplicationServices.WorkingDatabase);
                if (drawingId > 0)
                {
                    PpObjectIdArray ids = dlm.FindAcPpObjectIds(rid);
                    if (ids != null)
                    {
                        // Get the 3d object object id
                        foreach (PpObjectId id in ids)
                        {
                            if (id.DwgId == drawingId)
                            {
                                bRet = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            { }

            return bRet;
        }

        // For some item, placed in 3D already, but need to do some additional ARX call to really place them
        internal bool IsPlaceableParametricNozzle(Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem pnidDataItem, out int nozzleIndex)
        {
            // Nozzle processing
            nozzleIndex = -1;
            if (pnidDataItem.PartType != Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Nozzle)
            {
                return false;
            }
            try
            {
                int rowId = PnP3dInterop.FindTaggedItemIn3d(pnidDataItem.TagValue, pnidDataItem.EquipTagValue);
                // Only a negative row id stops here; the equipment lookup below requires a
                // positive id.
                if (rowId < 0)
                {
                    return false;
                }

                int equipRowId = PnP3dInterop.FindTaggedItemIn3d(pnidDataItem.EquipTagValue);
                if (equipRowId > 0)
                {
                    DataLinksManager dlm = PnP3dInterop.Get3dLinksManager();
                    PpObjectIdArray ids = dlm.FindAcPpObjectIds(equipRowId);
                    if (ids != null)
                    {
                        if (ids.Count > 0)
                        {
                            ObjectId dbId = dlm.MakeAcDbObjectId(ids.First.Value);
                            if (!dbId.IsNull)
                            {
                                if (!PnP3dInterop.CanAddNozzle(dbId))
                                {
                                    ids = dlm.FindAcPpObjectIds(rowId);
                                    if (ids != null && ids.Count > 0)
                                    {
                                        // sub index stored is desired item id
                                        nozzleIndex = ids.First.Value.SubIndex - 1;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // No need to throw
            }

            return false;
        }

        #endregion

        #region Others
        // ESW node select-changed event handler
        internal void NodeSelected(string nodeName, Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem pnidDataItem, bool bNodeBranch, bool bNodeDrawing,
                                    bool bIsMapped, bool bIsPlaceable, int lgroupId,
                                    int rowId3d, Autodesk.ProcessPower.DataObjects.PnPRowIdArray lineIds3d,
                                    bool bZoom)
        {
            m_strSelectNodeName = nodeName;
            SelectedItem = pnidDataItem;
            SelectedRowId3d = rowId3d;
            SelectedLineIds3d = lineIds3d;

            if ((!PnP3dInterop.IsPipeRoutingActive()) && (!PnP3dInterop.IsEquipmentCommandActive()))
            {
                ZoomTo3dSelectedPart(true);
            }

            int id = Find3dSelectedPart();
            bool bFound = (id > 0);
            bool placedInCurrent = false;
            if (bFound)
            {
                placedInCurrent = ExistInCurrent3dDwg(id);
            }
            bool bPlaceableParametricNozzle = false;                // a special handling for nozzle
            // The parametric nozzle check runs only for placeable nozzle nodes that already have a
            // 3D match.
            if (bIsPlaceable && bFound && (pnidDataItem.PartType == Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Nozzle))
            {                                                       // a special handling for nozzle
                int nozzleIndex = -1;
                bPlaceableParametricNozzle = IsPlaceableParametricNozzle(pnidDataItem, out nozzleIndex);
            }

            if (pnidDataItem.PartType == Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Drawing)
            {
                m_panelWarning.Visible = false;
            }
            else
            {
                // Drawing nodes are never checked against the unmappable class list.
                bool bClassCantBeMapped = !bNodeDrawing && PnIDClassCanNotBeMapped(pnidDataItem.ClassName);
                // The panel shows when any of the four conditions holds; its message follows a
                // fixed priority: parametric nozzle, then placed (current or another drawing),
                // then not mapped, then unmappable class. Example: a found item that is also
                // unmapped shows the OK image with the placed message.
                m_panelWarning.Visible = !bIsMapped || bClassCantBeMapped || bFound || bPlaceableParametricNozzle;
                if (bPlaceableParametricNozzle)
                {
                    this.pictureBox1.Image = ErrorImage;
                    this.m_labelWarning.Text = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_PARAMETRIC_NOZZLE_MESSAGE;
                }
                else if (bFound)
                {
                    this.pictureBox1.Image = OKImage;
                    this.m_labelWarning.Text = placedInCurrent ? Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_PART_PLACED_CURRENT_MESSAGE
                                                                : Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_PART_PLACED_ANOTHER_MESSAGE;
                }
                else if (!bIsMapped)
                {
                    this.pictureBox1.Image = ErrorImage;
                    this.m_labelWarning.Text = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_WARNING_MESSAGE_1;
                }
                else if (bClassCantBeMapped)
                {
                    this.pictureBox1.Image = ErrorImage;
                    this.m_labelWarning.Text = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_WARNING_MESSAGE_2;
                }
            }

            // Place button
            bool bEnabled = bIsPlaceable && IsCurrentDwg3DPipingDwg();
            m_btnPlace.Enabled = bEnabled;

            if (PreviewCtrl != null)
            {
                // Unhighlight all the entities (actually the entities in the current preview)
                PreviewCtrl.UnhighlightAll();

                // Highlight the selected entities or render the segments
                if (pnidDataItem.RowId == lgroupId)
                {
                    // Select lg node
                    ZoomToLineGroup(lgroupId, true);
                    CurrentLineGroupId = lgroupId;
                }
                else
                {
                    // This is for the optimisation of selecting the node in the same line group (for example, pipeline segments and instruments
                    if (CurrentLineGroupId != lgroupId)
                    {
                        ZoomToLineGroup(lgroupId, false);
                        CurrentLineGroupId = lgroupId;
                    }

                    if (bNodeBranch)     // Optimisation selecting the node in the same pipeline
                    {
                        HighlightLine(pnidDataItem.RowId, bZoom);
                        if (!bZoom)
                        {
                            CenterPreview(pnidDataItem);
                        }
                    }
                    else if ((pnidDataItem.PartType == Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Line)
                                && (pnidDataItem.StartParam < pnidDataItem.EndParam)
                                && ((pnidDataItem.StartParam > 0) || (pnidDataItem.EndParam < 5000)))
                    {
                        Tuple<bool, Autodesk.AutoCAD.DatabaseServices.Extents3d> ext = HighlightLineSegment(pnidDataItem);
                        if (ext.Item1)
                        {
                            if (bZoom)
                            {
                                // Pads the zoom box by 10% of its size on each side. Example:
                                // extents (0,0)-(100,50) give diff (10,5), so the zoom covers
                                // (-10,-5)-(110,55).
                                double extBuffer = 0.1;
                                Extents3d zoomExt = ext.Item2;
                                Vector3d diff = extBuffer * (zoomExt.MaxPoint - zoomExt.MinPoint);
                                zoomExt.AddPoint(zoomExt.MinPoint - diff);
                                zoomExt.AddPoint(zoomExt.MaxPoint + diff);

                                PreviewCtrl.ZoomExtents(zoomExt.MinPoint, zoomExt.MaxPoint);
                            }
                            else
                            {
                                CenterPreview(ext.Item2);
                            }
                        }
                    }
                    else
                    {
                        if (pnidDataItem.PartType != Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Drawing)
                        {
                            HighlightEntity(pnidDataItem, bZoom);
                            if (!bZoom)
                            {
                                CenterPreview(pnidDataItem);
                            }
                        }
                    }
                }
                PreviewCtrl.UpdatePreview();
            }
        }

        // Tooltip for "Open" button
        private void Btn_Open_MouseMove(object sender, MouseEventArgs e)
        {
            ShowButtonToolTip(Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_OPEN_BUTTON_TOOLTIP);
        }

        // Tooltip for "Open" button
        private void Btn_Open_MouseLeave(object sender, EventArgs e)
        {
            CloseButtonToolTip();
        }

        // Tooltip for "Refresh" button
        private void Btn_Refresh_MouseMove(object sender, MouseEventArgs e)
        {
            ShowButtonToolTip(Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_REFRESH_BUTTON_TOOTIP);
        }

        // Tooltip for "Refresh" button
        private void Btn_Refresh_MouseLeave(object sender, EventArgs e)
        {
            CloseButtonToolTip();
        }

        #endregion

        #region Register event handler related functions

        // Close ESW
        private void DocumentManager_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                CloseESW();
            }
        }

        /// <summary>
        /// Newly created documents get the same command handlers that RegisterEventHandler attached
        /// to documents already open at construction time.
        /// </summary>
        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // add session level callback
            e.Document.CommandWillStart += Document_CommandWillStart;
            e.Document.CommandEnded += Document_CommandEnded;
            e.Document.CommandCancelled += Document_CommandCancelled;
        }

        /// <summary>
        /// Command handlers are removed before the document goes away. If the preview control was
        /// initialised with this document, the whole preview is disposed; if only the preview
        /// database belongs to it, the preview is cleared and the control kept.
        /// </summary>
        private void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // remove session level callback
            e.Document.CommandWillStart -= Document_CommandWillStart;
            e.Document.CommandEnded -= Document_CommandEnded;
            e.Document.CommandCancelled -= Document_CommandCancelled;

            // if documnet is being destroyed, clear our references to it and its database
            if (e.Document == PreviewDoc)
            {
                DisposePreview();
            }
            else if (e.Document.Database == CurrentDB)
            {
                ClearPreview();
            }
        }

        // Catch Block Editor State command - CommandWillStart
        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            // Block Editor
            if (string.Compare(e.GlobalCommandName, "BEDIT", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(e.GlobalCommandName, "-BEDIT", StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.Enabled = false;
            }
            //remove Dl reactor
            PnP3dInterop.Clear3dDLReactor();
        }

        // Catch Block Editor State command - CommandEnded
        // Hide / Display the palette according to the clean screen state
        private void Document_CommandEnded(object sender, CommandEventArgs e)
        {
            bool isEditState = ((short)(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("BLOCKEDITOR")) == 1);

            if (string.Compare(e.GlobalCommandName, "CLEANSCREENON", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_psParent != null && m_psParent.Visible == true)
                {
                    m_psParent.Visible = false;
                }
            }
            else if (string.Compare(e.GlobalCommandName, "CLEANSCREENOFF", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (m_psParent != null && m_psParent.Visible == false)
                {
                    m_psParent.Visible = true;
                }
            }
            else if (string.Compare(e.GlobalCommandName, "BCLOSE", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!isEditState)
                {
                    this.Enabled = true;
                }
            }
            else if (string.Compare(e.GlobalCommandName, CurrentCommand, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Process the expected command
                PartsPlaced();
            }
            else
            {
                if (m_psParent != null && m_psParent.Visible == true && PnP3dInterop.IsAnythingChanged())
                {
                    // a process may need to refresh the tree even if no new nodes are placed
                    m_LineListTreeControl.PartsPlaced(new PnPRowIdArray());
                }
            }
        }

        // Catch Block Editor State command - CommandCancelled
        private void Document_CommandCancelled(object sender, CommandEventArgs e)
        {
            if (string.Compare(e.GlobalCommandName, "BEDIT", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(e.GlobalCommandName, "-BEDIT", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bool isEditState = ((short)(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("BLOCKEDITOR")) == 1);
                this.Enabled = !isEditState;
            }
            else if (string.Compare(e.GlobalCommandName, CurrentCommand, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Process the expected command
                PartsPlaced();
            }
        }

        /// <summary>
        /// Reports the outcome of the recorded command to the tree: pipe and part commands pass
        /// placed rows only when there are some, custom part insertion passes the result even when
        /// null or empty, nozzle add passes the first placed row, and nozzle edit passes nothing.
        /// CurrentCommand is then reset so later commands do not match it.
        /// </summary>
        private void PartsPlaced()
        {
            PnPRowIdArray rowids = PnP3dInterop.PlacedItems();
            // A null placed-items result counts as zero rows.
            int count = (rowids != null) ? rowids.Count : 0;

            switch (CurrentCommand)
            {
                case "INTEROPPLACEPIPE":
                case "INTEROPPLACEPART":
                    {
                        if (count > 0)
                        {
                            m_LineListTreeControl.PartsPlaced(rowids);
                        }
                    }
                    break;
                case "INTERNALPLANTPLACEHOLDERCUSTOMPARTINSERT":
                    {
                        m_LineListTreeControl.PartsPlaced(rowids);
                    }
                    break;
                case "PLANTNOZZLEADD":
                    {
                        if (count > 0)
                        {
                            m_LineListTreeControl.NozzlePlaced(rowids.First.Value);
                        }
                    }
                    break;
                case "PLANTNOZZLEEDIT":
                    {
                        m_LineListTreeControl.NozzleEdited();
                    }
                    break;
            }

            CurrentCommand = string.Empty;
        }

        // If active document has changed, we might be in a wrong mode
        private void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            //document can be null at initial drawing loading stage
            if (e.Document == null)
            {
                CloseESW();
                return;
            }

            bool IsPiping = IsCurrentDwg3DPipingDwg();

            // Close ESW if it is not a "Piping" drawing
            if (!IsPiping && !m_bGetDocumentTypeFailed)
            {
                CloseESW();
            }

            // Close ESW it is not a 3D PIPING DRAWING CAN ACCEPT 3D PARTS
            bool bDrawingCanAcceptParts = PnP3dInterop.DrawingCanAccept3dParts(e.Document.Database);
            if (!bDrawingCanAcceptParts && !m_bGetDocumentTypeFailed)
            {
                CloseESW();
            }

            if (IsPiping && bDrawingCanAcceptParts)
            {
                int drawingId = PnP3dInterop.Get3dLinksManager().GetDrawingId(e.Document.Database);

                // m_bCloseByCode is used to show ESW again after the "3D Piping" is being active
                // Also record whether the drawings are the same
                if (m_iDrawingId != -1 && (m_iDrawingId == drawingId) && m_bCloseByCode)
                {
                    // Show ESW window and refresh the data based on current drawing guid
                    if (m_psParent != null && (!m_psParent.Visible))
                    {
                        m_psParent.Visible = true;
                        RefreshData();
                        m_bCloseByCode = false;
                    }
                }

                // Refresh the "prev" drawing id
                if (m_psParent.Visible)
                {
                    m_iDrawingId = drawingId;

                    // The tree receives the preview database only when a new preview is built
                    // here; an existing preview keeps its database.
                    if (null == PreviewCtrl)
                    {
                        ShowPreview();
                        m_LineListTreeControl.PIDDatabase = CurrentDB;
                    }
                }
                return;
            }
            else
            {
                CloseESW();
                return;
            }
        }

        // "Current Project to be close event" handler
        private void Project_CurrentProjectCloseEvent()
        {
            CloseESW();
            PnIdProject prj = PnP3dInterop.GetPIDProject() as PnIdProject;
            if (prj != null)
            {
                prj.CurrentPainterStyleChanged -= PidProject_CurrentPainterStyleChanged;
                prj.PipeSpecsModified -= PidProject_PipeSpecsModified;
            }

            //remove Dl reactor
            PnP3dInterop.Remove3dDLReactor();
        }

        // "Current Project opened event" handler
        private void Project_CurrentProjectOpenedEvent()
        {
            PnIdProject prj = PnP3dInterop.GetPIDProject() as PnIdProject;
            if (prj != null)
            {
                prj.CurrentPainterStyleChanged += PidProject_CurrentPainterStyleChanged;
                prj.PipeSpecsModified += PidProject_PipeSpecsModified;
            }
            PnP3dInterop.Add3dDLReactor();
        }

        // OPC, Add or manually delete drawing in PbP UI event handler
        private void Project_AddOrRemoveDrawing(object sender, Autodesk.ProcessPower.ProjectManager.AddOrRemoveDrawingEventArgs args)
        {
            if (args.AddDwgFlag)
            {
                if (string.Compare(args.ProjectType, "Piping", StringComparison.Ordinal) != 0)
                {
                    // Is active Document non-"3D piping" drawing?? 
                    if (string.Compare(ProjectManager.PnPProjectUtils.GetActiveDocumentType(), "Piping", StringComparison.Ordinal) != 0)
                    {
                        CloseESW();
                    }
                }
                else  // "3D Piping" drawing
                {
                    Document activeDoc = Application.DocumentManager.MdiActiveDocument;
                    bool bDrawingCanAcceptParts = null != activeDoc && PnP3dInterop.DrawingCanAccept3dParts(activeDoc.Database);
                    if (bDrawingCanAcceptParts)
                    {
                        m_iDrawingId = PnP3dInterop.Get3dLinksManager().GetDrawingId(activeDoc.Database);
                        if (m_bCloseByCode && m_bGetDocumentTypeFailed)
                        {
                            // Decide the ESW visabilty status
                            if (m_psParent != null && (!m_psParent.Visible))
                            {
                                m_psParent.Visible = true;
                            }
                        }
                    }
                }
            }
            else
            {
                if (string.Compare(args.ProjectType, "PnId", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // P &ID have been removed
                    if (m_psParent.Visible)
                    {
                        RefreshData(args.GuId);
                    }
                }
            }
        }

        #endregion

        #region Utilities

        // Combobox drawing select dropdown event to prevent the palete deactive
        private void Cmb_DwgTitles_DropDown(object sender, EventArgs e)
        {
            // KeepFocus stays true while the drop-down list is open so the palette does not
            // deactivate and close the list; it is reset when the list closes.
            m_psParent.KeepFocus = true;
        }

        // Combobox drawing select dropdown closed event to prevent the palete deactive
        private void Cmb_DwgTitles_DropDownClosed(object sender, EventArgs e)
        {
            m_psParent.KeepFocus = false;
        }

        // "F1" key for OnLine Help
        private void LineListESW_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("PlantPIDLineList");
        }

        // "Zoom" check the button
        private void m_chkZoom_CheckedChanged(object sender, EventArgs e)
        {
            if (m_chkZoom.Checked)
            {
                // Get matching 3d entity and show it
                if (SelectedItem != null)
                {
                    ZoomTo3dSelectedPart(true);
                }
            }            
            else
            {
                //unhighlight active highlight, but not the manually highlighted items, 
                //will show only 3D highlight if new selection exists
                PnP3dInterop.Unhighlight3dItems();
            }

            // If the Zoom is not checked, the auto highlight can be "tunrd on"
            m_LineListTreeControl.AutoHighlight = !m_chkZoom.Checked;
            AutoHighlight = !m_chkZoom.Checked;
        }

        // If usert click some where, we need to reset the previous selection
        private void LineListESW_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Unselect();
            }
        }

        /// <summary>
        /// Clears the tree selection and every selection field, disables Place, hides the warning
        /// and removes highlights from the preview and the 3D model; with no selected node nothing
        /// happens.
        /// </summary>
        public void Unselect()
        {
            // User might have unselected
            if (m_LineListTreeControl.SelectedNode != null)
            {
                m_LineListTreeControl.SelectedNode.Select(false);
                m_LineListTreeControl.SelectedNode = null;
                SelectedItem = null;
                m_strSelectNodeName = string.Empty;
                SelectedRowId3d = -1;
                SelectedLineIds3d = null;

                this.m_btnPlace.Enabled = false;
                this.m_panelWarning.Visible = false;
                if (PreviewCtrl != null)
                {
                    PreviewCtrl.UnhighlightAll();
                    PreviewCtrl.UpdatePreview();
                }

                //unhighlight
                PnP3dInterop.Unhighlight3dItems();
            }
        }

        /// <summary>
        /// The tree is built from the selected drawing's guid and the preview database, so it
        /// should run after ShowPreview has loaded CurrentDB.
        /// </summary>
        private void RefreshTreeData()
        {
            m_LineListTreeControl.RefreshTree(m_strCurDwgGuid, CurrentDB);
        }

        /// <summary>
        /// Refills the combo from the title list and reselects the previous title when it is still
        /// there, otherwise the first entry. Example: titles [A, B, C] with current title B select
        /// index 1; a removed or empty current title selects index 0. An empty list leaves no
        /// selection.
        /// </summary>
        private void RefreshCombBoxData()
        {
            // Clear combobox first
            m_cmbDwgTitles.Items.Clear();

            // Add drawing title to combobox
            foreach(string str in m_strDwgTitles)
            {
                m_cmbDwgTitles.Items.Add(str);
            }

            if (m_cmbDwgTitles.Items.Count > 0)
            {
                if (string.IsNullOrEmpty(m_strCurDwgTitle))
                {
                    m_cmbDwgTitles.SelectedIndex = 0;
                }
                else if (m_cmbDwgTitles.Items.IndexOf(m_strCurDwgTitle) == -1)
                {
                    m_cmbDwgTitles.SelectedIndex = 0;
                }
                else
                {
                    m_cmbDwgTitles.SelectedIndex = m_cmbDwgTitles.Items.IndexOf(m_strCurDwgTitle);
                }
            }
        }

        // If no PnID drawing, set control default status
        private void ShowNoPnIDdataInfo()
        {   
            m_labelNoData.Visible = true;
            m_labelNoData.Text = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_NO_PNID_DATA;
        }

        /// <summary>
        /// True when no P&amp;ID drawing guids are listed.
        /// </summary>
        private bool IsNoPnIDdata()
        {
            return (m_strDwgGuids.Count == 0);
        }

        // Get the "PnId" drawing list.
        private void GetPnIDdata()
        {
            m_strDwgGuids.Clear();
            m_strDwgTitles.Clear();

            PnP3dInterop.GetPIDDrawingNames(m_strDwgGuids, m_strDwgTitles);

            // order the drawing list by drawing title
            if (m_strDwgTitles.Count > 1)
            {
                string[] strTitles = new string[m_strDwgTitles.Count];
                string[] strGuids = new string[m_strDwgTitles.Count];
                for (int i = 0; i < m_strDwgTitles.Count; i++)
                {
                    strTitles[i] = m_strDwgTitles[i];
                    strGuids[i] = m_strDwgGuids[i];
                }

                Array.Sort(strTitles, strGuids, StringComparer.InvariantCultureIgnoreCase);

                for (int i = 0; i < m_strDwgTitles.Count; i++)
                {
                    m_strDwgTitles[i] = strTitles[i];
                    m_strDwgGuids[i] = strGuids[i];
                }
            }
        }

        // Open PnID dwg
        private void OpenDwgFile(string strDwgPathName)
        {
            if (string.IsNullOrEmpty(strDwgPathName))//for empty drawing path, we need to inform the user
            {
                TaskDialogs.ShowDrawingNotFoundDialog(m_strCurDwgTitle, Autodesk.ProcessPower.Interop.PnP3dInterop.Get3dProject().OwnerPlantProject.Name);
                RefreshData();
                return;
            }

            // First, check if document is already open
            DocumentCollection docCollection = Application.DocumentManager;

            bool alreadyOpen = false;
            foreach (Document doc in docCollection)
            {
                if (string.Compare(doc.Name, strDwgPathName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    alreadyOpen = true;
                    if (docCollection.DocumentActivationEnabled == true && !doc.IsActive)
                    {
                        docCollection.MdiActiveDocument = doc;
                    }

                    //if document is minimized, make it normal size
                    if (doc.Window.WindowState == Window.State.Minimized)
                    {
                        doc.Window.WindowState = Window.State.Normal;
                    }
                    break;
                }
            }

            // drawing is not open, open it now
            if (!alreadyOpen && File.Exists(strDwgPathName))
            {
                docCollection.Open(strDwgPathName, false);
            }
        }

        // Returns the PnID drawing path
        private string GetPIDDrawingPath(string dwgGuid, bool bRefresh)
        {
            try
            {
                Autodesk.ProcessPower.ProjectManager.Project pidProject = PnP3dInterop.GetPIDProject();

                Autodesk.ProcessPower.ProjectManager.PnPProjectDrawing dwgFile = pidProject.GetDwgFile(dwgGuid);
                if (null == dwgFile)
                {
                    return null;
                }

                string resolvedFilePath = pidProject.GetLocalResolvedFilePath(dwgFile);
                if (string.IsNullOrEmpty(resolvedFilePath))
                {
                    return null;
                }

                if (!bRefresh && File.Exists(resolvedFilePath))
                {
                    return resolvedFilePath;
                }

                Autodesk.ProcessPower.ProjectManager.DocumentServer ds = pidProject.OwnerPlantProject.DocumentService;
                if ((null == ds) || (string.CompareOrdinal(ds.Name, "Default") == 0) || (ds.SignedIn == false))
                {
                    return resolvedFilePath;
                }

                if (ds.IsUnderDocumentControl(dwgFile) == false)
                {
                    return resolvedFilePath;
                }

                if (ds.IsHeadRevisionDeleted(dwgFile))
                {
                    return null;
                }

                // Save current document
                Document prevActiveDoc = Application.DocumentManager.MdiActiveDocument;

                // Check-out file from database
                Autodesk.ProcessPower.ProjectManagerUI.Commands.GetProjectManager().RefreshProjectFile(pidProject, ds, dwgFile, true);

                // Restore held document
                if (Application.DocumentManager.MdiActiveDocument != prevActiveDoc)
                {
                    Application.DocumentManager.MdiActiveDocument = prevActiveDoc;
                }

                return resolvedFilePath;
            }
            catch
            {
                // No need to throw
            }
            return null;
        }

        // Return the tooltip string for node
        internal string GetItemTooltip(string strPnIDClassName)
        {
            if (PnP3dInteropMapping.GetInteropMapping().IsPIDClassMapped(strPnIDClassName))
            {
                StringCollection classes = PnP3dInteropMapping.GetInteropMapping().GetMapped3dClasses(strPnIDClassName);
                string strClasses = Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_MAPPED_3DCLASS;
                int nCount = classes.Count;
                if (nCount > 6)
                {
                    nCount = 6;
                }
                for (int i = 0; i < nCount; i++)
                {
                    string strPipingClass = classes[i];
                    string strDisplayName = InteropUtils.PnIDObjectMappingUtils.GetDisplayNameOfPipingClass(strPipingClass);
                    StringCollection subTypes = PnP3dInteropMapping.GetInteropMapping().GetMapped3dSubTypes(strPnIDClassName, strPipingClass);
                    if ((subTypes != null) && (subTypes.Count > 0))
                    {
                        string strNameSubTypes = strDisplayName + " (";
                        foreach (string strSubType in subTypes)
                        {
                            string nameSubType = InteropUtils.PnIDObjectMappingUtils.GetDisplayNameOfSubType(strPipingClass, strSubType);
                            strNameSubTypes += nameSubType + ", ";
                        }
                        strNameSubTypes = strNameSubTypes.Substring(0, strNameSubTypes.Length - 2) + ")";
                        strClasses += "\n" + strNameSubTypes;
                    }
                    else
                    {
                        strClasses += "\n" + strDisplayName;
                    }
                }
                return strClasses;
            }
            // Shows the string that the PnId class cannot be mapped
            if (PnIDClassCanNotBeMapped(strPnIDClassName))
            {
                return Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_CANNOT_MAPPED_CLASS;
            }
            return Autodesk.ProcessPower.PnP3dInteropUI.Properties.Resources.IDS_NO_MAPPED_3DCLASS;
        }

        // According to diagram of interop "mapping session"
        // some special nodes are XXXConnectors which are page-specific item
        // Triangle and Irregular will map to a Nozzle as connector, but it is not top level,
        // so those special nodes can be show with warning but can not be placed
        private bool PnIDClassCanNotBeMapped(string strPnIDClassName)
        {
            foreach (string str in m_listStrCantNotMappedPnIDClassName)
            {
                if (PnP3dInterop.IsKindOf(strPnIDClassName, str, PnP3dInterop.GetPIDLinksManager()))
                {
                    return true;
                }
            }
            return false;
        }

        private void CloseButtonToolTip()
        {
            if (m_tooltipButton.IsOpen())
            {
                m_tooltipButton.Close(true);
            }
        }

        private void ShowButtonToolTip(string strToolTip)
        {
            m_tooltipButton.Details = strToolTip;

            if (!m_tooltipButton.IsOpen())
            {
                m_tooltipButton.Show();
            }
        }

        // We need to get notification if drawing in 3D P&ID has deleted or created
        private void RegisterEventHandler()
        {
            // Register close event handler
            Application.DocumentManager.DocumentDestroyed += DocumentManager_DocumentDestroyed;
            Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;

            // Register the active document changed event handle..
            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;

            Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectToBeClosedEvent += (Project_CurrentProjectCloseEvent);
            Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProjectOpenedEvent += (Project_CurrentProjectOpenedEvent);

            Autodesk.ProcessPower.ProjectManager.Project.AddOrRemoveDrawingEvent += (Project_AddOrRemoveDrawing);

            // Add Block Editer reactors
            foreach (Document doc in Application.DocumentManager)
            {
                doc.CommandWillStart += Document_CommandWillStart;
                doc.CommandEnded += Document_CommandEnded;
                doc.CommandCancelled += Document_CommandCancelled;
            }
        }

        /// <summary>
        /// Hides the palette and marks it as hidden by code; an already hidden palette is left as
        /// is, so a palette the user closed is not flagged for reshowing.
        /// </summary>
        private void CloseESW()
        {
            if (m_psParent != null)
            {
                if (m_psParent.Visible == true)
                {
                    m_psParent.Visible = false;
                    m_bCloseByCode = true;
                }
            }
        }

        /// <summary>
        /// Besides answering whether the active document type is Piping, this updates
        /// m_bGetDocumentTypeFailed on each call, which callers read right afterwards.
        /// </summary>
        private bool IsCurrentDwg3DPipingDwg()
        {
            string strCurrentType = ProjectManager.PnPProjectUtils.GetActiveDocumentType();

            m_bGetDocumentTypeFailed = string.IsNullOrEmpty(strCurrentType);

            if (strCurrentType == "Piping")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empties the preview and releases CurrentDB. The database is disposed only when no open
        /// document owns it, so a database read from file is freed while an open document's
        /// database is left to that document. The tree loses its database and the line group
        /// resets.
        /// </summary>
        private void ClearPreview()
        {
            if (PreviewCtrl != null)
            {
                PreviewCtrl.Clear();
            }

            if (CurrentDB != null)
            {
                bool stillInUse = false;
                foreach (Document doc in Application.DocumentManager)
                {
                    if (doc.Database == CurrentDB)
                    {
                        stillInUse = true;
                        break;
                    }
                }

                if (!stillInUse)
                {
                    CurrentDB.Dispose();
                }

                CurrentDB = null;
                m_LineListTreeControl.PIDDatabase = null;
            }
            CurrentLineGroupId = -1;
        }

        /// <summary>
        /// Loads or refreshes the preview for the selected P&amp;ID drawing. The database is reused
        /// when the preview already shows the same file and neither a modification of an open copy,
        /// a newer file time, a forced refresh of an open document nor a painter change calls for
        /// work. A reload uses the open document's database or reads the file into a separate
        /// database, and painter colours are then applied or removed before drawing.
        /// </summary>
        private void ShowPreview()
        {
            // With no preview yet and no active document there is no document to initialise a
            // preview control with.
            if (PreviewCtrl == null && Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            // Check if drawing is open if so use it
            string strPnIDDwgPath = GetPIDDrawingPath(m_strCurDwgGuid, ForceRefresh);

            if (string.IsNullOrEmpty(strPnIDDwgPath))
            {
                return;
            }

            if (!File.Exists(strPnIDDwgPath))
            {
                return;
            }

            Document pidDoc = null;
            foreach (Document doc in Application.DocumentManager)
            {
                if (string.Compare(doc.Name, strPnIDDwgPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    pidDoc = doc;
                    break;
                }
            }

            bool bNeedRefreshDB = true;

            if (PreviewCtrl != null && CurrentDB != null 
                && string.Compare(CurrentDB.Filename, strPnIDDwgPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (pidDoc != null)
                {
                    // Check If force refresh
                    bNeedRefreshDB = ForceRefresh;

                    // For a drawing open in the editor, a reload is needed when ForceRefresh is
                    // set or when its database differs from CurrentDB and the low bit of the
                    // Utils.GetDbMod value is set.
                    if (!bNeedRefreshDB && pidDoc.Database != CurrentDB && (Utils.GetDbMod(pidDoc.Database) & 1) != 0)
                    {
                        bNeedRefreshDB = true;
                    }
                }

                // When the drawing is not open, or no reload was decided above, the file's last
                // write time decides; for a closed drawing ForceRefresh therefore does not force a
                // reload by itself.
                if (pidDoc == null || bNeedRefreshDB == false)
                {
                    // Check if the file is modified
                    bNeedRefreshDB = (CurrentDBTime != File.GetLastWriteTime(strPnIDDwgPath));
                }

                // Check if the painter state has changed
                if (!bNeedRefreshDB && !PainterChanged)
                {
                    return;
                }
            }

            PnPCIPWayPoint LogWayPoint = new PnPCIPWayPoint(PnPCIPWayPoint.s_LineList, "SHOW", true);
            if (ForceRefresh)
            {
                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "SOURCE", "REFRESH");
            }
            else if (OPCSelected)
            {
                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "SOURCE", "OPC");
            }
            else
            {
                LogWayPoint.AddAttribute(PnPCIPWayPoint.s_OperationState, "SOURCE", "AUTO");
            }

            bool bSucceed = true;

            try
            {
                GSPreviewWithInteractions.ViewInfo viewInfo = null;
                // A reload clears the old preview first, so a separate database that no document
                // uses is disposed before the new one is taken.
                if (bNeedRefreshDB)
                {
                    ClearPreview();

                    if (pidDoc != null)
                    {
                        CurrentDB = pidDoc.Database;
                    }
                    else
                    {
                        CurrentDB = new Database(false, true);
                        // Reading with FileShare.ReadWrite lets the file stay open elsewhere, and
                        // CloseInput(true) loads all objects and releases the file.
                        CurrentDB.ReadDwgFile(strPnIDDwgPath, FileShare.ReadWrite, true, null);
                        CurrentDB.CloseInput(true);
                    }
                    CurrentDBTime = File.GetLastWriteTime(strPnIDDwgPath);
                }
                else if (PreviewCtrl != null)
                {
                    viewInfo = PreviewCtrl.GetViewInfo();

                    PreviewCtrl.Clear();
                }

                // Create a new preview control
                if (PreviewCtrl == null)
                {
                    PreviewDoc = Application.DocumentManager.MdiActiveDocument;
                    PreviewCtrl = new GSPreviewWithInteractions();

                    PreviewCtrl.Location = splitContainer1.Panel1.Location;
                    PreviewCtrl.Size = splitContainer1.Panel1.Size;
                    PreviewCtrl.Visible = true;
                    PreviewCtrl.Dock = DockStyle.Fill;

                    splitContainer1.Panel1.Controls.Add(PreviewCtrl);
                    PreviewCtrl.Init(PreviewDoc);
                }

                if (Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.IsPainterModeOn())
                {
                    // An open drawing is locked while its entities are recoloured; a separate
                    // database is enlisted in the P&ID links manager only for the duration of the
                    // recolouring.
                    if (pidDoc != null)
                    {
                        using (pidDoc.LockDocument())
                        {
                            Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.XRayEntities(CurrentDB);
                        }
                    }
                    else
                    {
                        try
                        {
                            DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();
                            dlm.EnlistDrawing(CurrentDB);
                            Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.XRayEntities(CurrentDB);
                            dlm.UnenlistDrawing(CurrentDB);
                        }
                        catch
                        {
                            // no need to throw from inside. keeps the code flow going
                        }
                    }
                }
                else if (PainterChanged)
                {
                    if (pidDoc != null)
                    {
                        using (pidDoc.LockDocument())
                        {
                            Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.UpdateEntities(CurrentDB);
                        }
                    }
                    else if(!bNeedRefreshDB)
                    {
                        Autodesk.ProcessPower.PnIDGUIUtil.XRayUtils.UpdateEntities(CurrentDB);
                    }
                }
                PreviewCtrl.ShowPreview(CurrentDB, viewInfo);
            }
            catch
            {
                // no need to throw from inside. keeps the code flow going
                bSucceed = false;
            }
            LogWayPoint.LogCIP(bSucceed ? 1 : 0);
        }

        // Collect the line with its inline assets and flow arrows
        private void SelectLineIds(DataLinksManager dlm, int lineRowId, List<int> entIds)
        {
            entIds.Add(lineRowId);

            PnPRowIdArray assets = dlm.GetRelatedRowIds("LineInlineAsset", "Line", lineRowId, "Asset");
            foreach (int rowId in assets)
            {
                entIds.Add(rowId);
            }

            PnPRowIdArray arrows = dlm.GetRelatedRowIds("LineFlowArrow", "Line", lineRowId, "Arrow");
            foreach (int rowId in arrows)
            {
                entIds.Add(rowId);
            }
        }

        // Zoom To Entities
        private void ZoomToEntities(DataLinksManager dlm, List<int> entIds)
        {
            bool bFound = false;
            Extents3d pidExtent = new Extents3d();
            try
            {
                int pidId = dlm.GetDrawingId(m_strCurDwgGuid);
                if (pidId < 0)
                {
                    return;
                }

                using (OpenCloseTransaction trans = CurrentDB.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (int rowId in entIds)
                    {
                        try
                        {
                            PpObjectIdArray ids = dlm.FindAcPpObjectIds(rowId);
                            if (ids != null)
                            {
                                foreach (PpObjectId id in ids)
                                {
                                    if (id.DwgId == pidId)
                                    {
                                        ObjectId objId;
                                        if (CurrentDB.TryGetObjectId(new Handle(id.dbHandle), out objId))
                                        {
                                            try
                                            {
                                                Entity ent = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                                                pidExtent.AddExtents(ent.GeometricExtents);
                                                bFound = true;
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // No need to throw
                        }
                    }
                    trans.Commit();
                }
            }
            catch
            {
                // No need to throw
            }

            if (bFound) // Show it
            {
                double extBuffer = 0.1;
                Vector3d diff = extBuffer * (pidExtent.MaxPoint - pidExtent.MinPoint);
                pidExtent.AddPoint(pidExtent.MinPoint - diff);
                pidExtent.AddPoint(pidExtent.MaxPoint + diff);

                PreviewCtrl.ZoomExtents(pidExtent.MinPoint, pidExtent.MaxPoint);
            }
        }

        // Highlight all entities
        private void HighlightEntities(DataLinksManager dlm, List<int> entIds)
        {
            try
            {
                int pidId = dlm.GetDrawingId(m_strCurDwgGuid);
                if (pidId < 0)
                {
                    return;
                }

                using (OpenCloseTransaction trans = CurrentDB.TransactionManager.StartOpenCloseTransaction())
                {
                    foreach (int rowId in entIds)
                    {
                        try
                        {
                            PpObjectIdArray ids = dlm.FindAcPpObjectIds(rowId);
                            if (ids != null)
                            {
                                foreach (PpObjectId id in ids)
                                {
                                    if (id.DwgId == pidId)
                                    {
                                        ObjectId objId;
                                        if (CurrentDB.TryGetObjectId(new Handle(id.dbHandle), out objId))
                                        {
                                            PreviewCtrl.Highlight(objId);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // No need to throw
                        }
                    }
                    trans.Commit();
                }
            }
            catch
            {
                // No need to throw
            } 
        }

        // Zoom to Line Group
        private void ZoomToLineGroup(int lgRowId, bool bHighligh)
        {
            if (CurrentDB != null && PreviewCtrl != null)
            {
                Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem[] segments = PnP3dInterop.GetPIDLineGroupSegments(lgRowId, m_strCurDwgGuid);
                if (segments != null)
                {
                    // Select all asset and line file
                    DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();
                    if (dlm != null)
                    {
                        List<int> entIds = new List<int>();

                        foreach (Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem seg in segments)
                        {
                            SelectLineIds(dlm, seg.RowId, entIds);
                        }

                        // Zoom to them
                        ZoomToEntities(dlm, entIds);

                        // Highlight if required
                        if (bHighligh)
                        {
                            HighlightEntities(dlm, entIds);
                        }
                    }
                }
            }
        }

        // Highlight the Line with all related entities(if exist)
        private void HighlightLine(int lineRowId, bool bZoom)
        {
            if (CurrentDB != null && PreviewCtrl != null)
            {
                List<int> entIds = new List<int>();
                DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();

                // Select all highlight list
                SelectLineIds(dlm, lineRowId, entIds);

                // Highlight it
                HighlightEntities(dlm, entIds);

                // Zoom if required
                if (bZoom)
                {
                    ZoomToEntities(dlm, entIds);
                }
            }
        }

        // Higlight a single entity and all related entities(if exist)
        private void HighlightEntity(Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem item, bool bZoom)
        {
            if (CurrentDB != null && PreviewCtrl != null)
            {
                int rowId = item.RowId;
                List<int> entLst = new List<int>();
                entLst.Add(rowId);

                DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();

                switch (item.PartType)
                {
                    case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Line:
                        {
                            PnPRowIdArray arrows = dlm.GetRelatedRowIds("LineFlowArrow",
                                                                        "Line", rowId, "Arrow");
                            foreach (int rid in arrows)
                            {
                                entLst.Add(rid);
                            }
                        }
                        break;
                    case Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem.Type.Nozzle:
                        {
                            if (item.RelatedRowId > 0)
                            {
                                entLst.Add(item.RelatedRowId);
                            }
                        }
                        break;
                    default:
                        {
                            ObjectId objId = GetObjectId(item);

                            if (!objId.IsNull)
                            {
                                PreviewCtrl.Highlight(objId);

                                // Do the zoom
                                if (bZoom)
                                {
                                    using (OpenCloseTransaction trans = CurrentDB.TransactionManager.StartOpenCloseTransaction())
                                    {
                                        try
                                        {
                                            Entity ent = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                                            Extents3d ext = ent.GeometricExtents;
                                            PreviewCtrl.ZoomExtents(ext.MinPoint, ext.MaxPoint);
                                        }
                                        catch
                                        { }
                                        trans.Commit();
                                    }
                                }

                                return;
                            }
                        }
                        break;
                }

                // Highlight it
                HighlightEntities(dlm, entLst);

                // Zoom if required
                if (bZoom)
                {
                    ZoomToEntities(dlm, entLst);
                }
            }
        }

        /// <summary>
        /// Prefers the object id stored on the item; otherwise searches the item's row for an
        /// object in the selected P&amp;ID drawing and converts its handle against CurrentDB.
        /// Returns ObjectId.Null when nothing matches or a lookup throws.
        /// </summary>
        private ObjectId GetObjectId(Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem item)
        {
            ObjectId objId = item.DbId;
            if (!objId.IsNull)
            {
                return item.DbId;
            }

            try
            {
                DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();
                int pidId = dlm.GetDrawingId(m_strCurDwgGuid);
                if (pidId > 0)
                {
                    PpObjectIdArray ids = dlm.FindAcPpObjectIds(item.RowId);
                    if (ids != null)
                    {
                        foreach (PpObjectId id in ids)
                        {
                            if (id.DwgId == pidId)
                            {
                                ObjectId dbObjId;
                                if (CurrentDB.TryGetObjectId(new Handle(id.dbHandle), out dbObjId))
                                {
                                    return dbObjId;
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }

            return ObjectId.Null;
        }

        // Special process for line segment
        private Tuple<bool, Extents3d> HighlightLineSegment(Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem item)
        {
            bool bFound = false;
            Extents3d ext = new Extents3d();
            if (CurrentDB != null && PreviewCtrl != null)
            {
                using (OpenCloseTransaction trans = CurrentDB.TransactionManager.StartOpenCloseTransaction())
                {
                    ObjectId objId = GetObjectId(item);
                    if (!objId.IsNull)
                    {
                        try
                        {
                            Autodesk.ProcessPower.PnIDObjects.LineSegment ls = trans.GetObject(objId, OpenMode.ForRead) as Autodesk.ProcessPower.PnIDObjects.LineSegment;
                            if (ls != null)
                            {
                                double StartParam = item.StartParam;
                                double EndParam = item.EndParam;
                                Point3dCollection params3d = new Point3dCollection();
                                // A split point is added only for a bound inside the range: a
                                // start of zero or less, or an end of 5000 or more, adds none.
                                if (StartParam > 0)
                                {
                                    Point3d point = ls.GetPointAtParameter(StartParam);

                                    params3d.Add(point);
                                }
                                if (EndParam < 5000)
                                {
                                    Point3d point = ls.GetPointAtParameter(EndParam);

                                    params3d.Add(point);
                                }

                                DBObjectCollection geometryDB = new DBObjectCollection();
                                ls.GetGeometry(geometryDB);
                                for (int nGeometry = 0; nGeometry < geometryDB.Count; nGeometry++)
                                {
                                    DBObject geometry = geometryDB[nGeometry];
                                    Curve curve3d = geometry as Curve;
                                    if (curve3d != null)
                                    {
                                        DBObjectCollection segList3d = null;
                                        try
                                        {
                                            Point3dCollection params3dSeg = new Point3dCollection();
                                            for (int i = 0; i < params3d.Count; i++)
                                            {
                                                // The split points are projected onto each geometry
                                                // curve because the points from the line segment's
                                                // parameters may not lie exactly on it.
                                                params3dSeg.Add(curve3d.GetClosestPointTo(params3d[i], false));
                                            }
                                            segList3d = curve3d.GetSplitCurves(params3dSeg);
                                        }
                                        catch
                                        {
                                        }

                                        if (segList3d != null)
                                        {
                                            foreach (object seg in segList3d)
                                            {
                                                Curve curve = seg as Curve;
                                                if (curve != null)
                                                {
                                                    Point3d startPoint = curve.StartPoint;
                                                    startPoint = ls.GetClosestPointOnCurve(startPoint, false);
                                                    double startPointParam = ls.GetParameterAtPoint(startPoint);
                                                    Point3d endPoint = curve.EndPoint;
                                                    endPoint = ls.GetClosestPointOnCurve(endPoint, false);
                                                    double endPointParam = ls.GetParameterAtPoint(endPoint);

                                                    // Parameters within 1e-6 of a bound snap to it so
                                                    // rounding cannot reject a piece; for example
                                                    // 1.4999999 becomes 1.5.
                                                    if (Math.Abs(startPointParam - StartParam) < 1e-6)
                                                    {
                                                        startPointParam = StartParam;
                                                    }
                                                    if (Math.Abs(endPointParam - EndParam) < 1e-6)
                                                    {
                                                        endPointParam = EndParam;
                                                    }

                                                    if ((startPointParam >= StartParam) && (endPointParam <= EndParam))
                                                    {
                                                        curve.SetPropertiesFrom(ls);
                                                        // Kept pieces are handed to the preview for
                                                        // highlighting and are not disposed here; rejected
                                                        // pieces are disposed at once.
                                                        PreviewCtrl.Highlight(curve);
                                                        try
                                                        {
                                                            if (bFound)
                                                            {
                                                                ext.AddExtents(curve.GeometricExtents);
                                                            }
                                                            else
                                                            {
                                                                ext = curve.GeometricExtents;
                                                                bFound = true;
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            // Nothing to do
                                                        }
                                                    }
                                                    else
                                                    {
                                                        curve.Dispose();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A multiline cannot be split directly, so its vertices
                                        // form a temporary 2D polyline, which is split and each
                                        // kept piece rebuilt as a new multiline with the original
                                        // style.
                                        Mline line3d = geometry as Mline;
                                        if (line3d != null)
                                        {
                                            int vertexCount = line3d.NumberOfVertices;
                                            if (vertexCount > 1)
                                            {
                                                using (Polyline curve = new Polyline())
                                                {
                                                    for (int i = 0; i < vertexCount; i++)
                                                    {
                                                        Point3d pt = line3d.VertexAt(i);
                                                        // Vertices are placed in the polyline's plane with Z
                                                        // dropped and zero bulge and width, so each segment
                                                        // is straight.
                                                        curve.AddVertexAt(i, new Point2d(pt.X, pt.Y), 0, 0, 0);
                                                    }

                                                    DBObjectCollection segList3d = null;
                                                    try
                                                    {
                                                        Point3dCollection params3dSeg = new Point3dCollection();
                                                        for (int i = 0; i < params3d.Count; i++)
                                                        {
                                                            params3dSeg.Add(curve.GetClosestPointTo(params3d[i], false));
                                                        }
                                                        segList3d = curve.GetSplitCurves(params3dSeg);
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    if (segList3d != null)
                                                    {
                                                        foreach (object seg in segList3d)
                                                        {
                                                            Curve seg3d = seg as Curve;
                                                            if (seg3d != null)
                                                            {
                                                                Point3d startPoint = seg3d.StartPoint;
                                                                startPoint = ls.GetClosestPointOnCurve(startPoint, false);
                                                                double startPointParam = ls.GetParameterAtPoint(startPoint);
                                                                Point3d endPoint = seg3d.EndPoint;
                                                                endPoint = ls.GetClosestPointOnCurve(endPoint, false);
                                                                double endPointParam = ls.GetParameterAtPoint(endPoint);

                                                                if (Math.Abs(startPointParam - StartParam) < 1e-6)
                                                                {
                                                                    startPointParam = StartParam;
                                                                }
                                                                if (Math.Abs(endPointParam - EndParam) < 1e-6)
                                                                {
                                                                    endPointParam = EndParam;
                                                                }

                                                                if ((startPointParam >= StartParam) && (endPointParam <= EndParam))
                                                                {
                                                                    Mline segment = new Mline();
                                                                    segment.Style = line3d.Style;
                                                                    segment.Normal = new Vector3d(0, 0, 1); // Default normal (Z-axis)
                                                                    Line line = seg3d as Line;
                                                                    if (line != null)
                                                                    {
                                                                        segment.AppendSegment(line.StartPoint);
                                                                        segment.AppendSegment(line.EndPoint);
                                                                    }
                                                                    else
                                                                    {
                                                                        Polyline poly = seg3d as Polyline;
                                                                        if (poly != null)
                                                                        {
                                                                            for (int index = 0; index < poly.NumberOfVertices; index++)
                                                                            {
                                                                                segment.AppendSegment(poly.GetPoint3dAt(index));
                                                                            }
                                                                        }
                                                                    }

                                                                    segment.SetPropertiesFrom(ls);
                                                                    PreviewCtrl.Highlight(segment);
                                                                    try
                                                                    {
                                                                        if (bFound)
                                                                        {
                                                                            ext.AddExtents(segment.GeometricExtents);
                                                                        }
                                                                        else
                                                                        {
                                                                            ext = segment.GeometricExtents;
                                                                            bFound = true;
                                                                        }
                                                                    }
                                                                    catch
                                                                    {
                                                                    }
                                                                }

                                                                // Split pieces are disposed either way; only the
                                                                // rebuilt multilines go to the preview.
                                                                seg3d.Dispose();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Each geometry object from GetGeometry is disposed after
                                    // processing.
                                    geometry.Dispose();
                                }
                            }
                        }
                        catch
                        { }
                    }
                    trans.Commit();
                }
            }

            return new Tuple<bool, Extents3d>(bFound, ext);
        }

        // Centers the preview by the specified piping item
        private void CenterPreview(Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem item)
        {
            if (CurrentDB != null && PreviewCtrl != null && CenterPreviewOnSelect)
            {
                ObjectId objId = GetObjectId(item);

                if (!objId.IsNull)
                {
                    using (OpenCloseTransaction trans = CurrentDB.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            Entity ent = trans.GetObject(objId, OpenMode.ForRead) as Entity;
                            CenterPreview(ent.GeometricExtents);
                        }
                        catch
                        { }
                        trans.Commit();
                    }
                }
            }
        }

        // Centers the preview at the specified position
        private void CenterPreview(Extents3d ext)
        {
            if (PreviewCtrl != null && CenterPreviewOnSelect)
            {
                Point3d center = ext.MinPoint + 0.5 * (ext.MaxPoint - ext.MinPoint);
                PreviewCtrl.SetCenterPoint(center);
            }
        }

        /// <summary>
        /// ClearPreview runs first so the database is released while the control still exists; the
        /// control is then removed from Panel1, disposed, and the reference dropped so ShowPreview
        /// builds a new one next time.
        /// </summary>
        private void DisposePreview()
        {
            ClearPreview();

            if (PreviewCtrl != null)
            {
                splitContainer1.Panel1.Controls.Remove(PreviewCtrl);
                PreviewCtrl.Dispose();
                PreviewCtrl = null;
            }

            PreviewDoc = null;
        }
        #endregion

        #region Private members
        /// <summary>
        /// Null means no preview exists; several methods test this before using the preview.
        /// </summary>
        private GSPreviewWithInteractions PreviewCtrl { get; set; }
        /// <summary>
        /// Either an open document's database or one read from file; ClearPreview decides which
        /// case applies when releasing it.
        /// </summary>
        private Database CurrentDB { get; set; }
        /// <summary>
        /// The document the preview control was initialised with; when it is destroyed the whole
        /// preview is disposed.
        /// </summary>
        private Document PreviewDoc { get; set; }
        private Autodesk.ProcessPower.Interop.PnPInteropPIDDataItem SelectedItem { get; set; }
        /// <summary>
        /// 3D row ids of the selected line; ZoomTo3dSelectedPart uses them when the selection is a
        /// line with at least one id.
        /// </summary>
        private PnPRowIdArray SelectedLineIds3d { get; set; }
        // Force ESW to refresh the preview drawing
        private bool ForceRefresh { get; set; }
        /// <summary>
        /// True only while SelectDrawing changes the combo selection, so ShowPreview logs OPC as
        /// its source.
        /// </summary>
        private bool OPCSelected { get; set; }
        /// <summary>
        /// True only around ShowPreview calls made after painter changes, making ShowPreview redraw
        /// even when the database is current.
        /// </summary>
        private bool PainterChanged { get; set; }
        private Image ErrorImage { get; set; }
        private Image OKImage { get; set; }
        /// <summary>
        /// Mirrors the opposite of the Zoom check box; when true and zoom is off, selections
        /// highlight 3D items instead of zooming.
        /// </summary>
        private bool AutoHighlight { get; set; }

        /// <summary>
        /// P&amp;ID classes that are listed with a warning but cannot be mapped or placed; derived
        /// classes match too because the check uses IsKindOf.
        /// </summary>
        private static StringCollection m_listStrCantNotMappedPnIDClassName = new StringCollection()
            {
                "FlowArrow", "Flag", "Gap", "Annotation", "InletOutletFlowArrow", "OffpageConnector",
                "LineBreakers", "LinesandInstrumentSignalConnector", "EnergySymbols",
                "SignalLines", "SignalLineGroup"
            };

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clean up the preview control
                DisposePreview();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineListESW));
            this.m_cmbDwgTitles = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeComboBox();
            this.Btn_Open = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.Btn_Refresh = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_chkZoom = new System.Windows.Forms.CheckBox();
            this.m_btnPlace = new Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPThemeButton();
            this.m_labelNoData = new System.Windows.Forms.Label();
            this.m_panelWarning = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_labelWarning = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_ElementHost = new System.Windows.Forms.Integration.ElementHost();
            this.m_LineListTreeControl = new LineListTreeControl();
            this.m_panelWarning.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cmbDwgTitles
            // 
            this.m_cmbDwgTitles.AllowDrop = true;
            resources.ApplyResources(this.m_cmbDwgTitles, "m_cmbDwgTitles");
            this.m_cmbDwgTitles.BackColor = System.Drawing.Color.FromArgb(59, 68, 83);
            this.m_cmbDwgTitles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cmbDwgTitles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbDwgTitles.FormattingEnabled = true;
            this.m_cmbDwgTitles.Name = "m_cmbDwgTitles";
            this.m_cmbDwgTitles.DropDown += new System.EventHandler(this.Cmb_DwgTitles_DropDown);
            this.m_cmbDwgTitles.SelectedIndexChanged += new System.EventHandler(this.Cmb_DwgTitles_SelectedIndexChanged);
            this.m_cmbDwgTitles.DropDownClosed += new System.EventHandler(this.Cmb_DwgTitles_DropDownClosed);
            // 
            // Btn_Open
            // 
            this.Btn_Open.BackColor = System.Drawing.Color.FromArgb(78, 90, 110);
            resources.ApplyResources(this.Btn_Open, "Btn_Open");
            this.Btn_Open.ForeColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.Btn_Open.Name = "Btn_Open";
            this.Btn_Open.UseVisualStyleBackColor = false;
            this.Btn_Open.Click += new System.EventHandler(this.Btn_Open_Click);
            this.Btn_Open.MouseLeave += new System.EventHandler(this.Btn_Open_MouseLeave);
            this.Btn_Open.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Btn_Open_MouseMove);
            // 
            // Btn_Refresh
            // 
            this.Btn_Refresh.BackColor = System.Drawing.Color.FromArgb(78, 90, 110);
            resources.ApplyResources(this.Btn_Refresh, "Btn_Refresh");
            this.Btn_Refresh.ForeColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.Btn_Refresh.Name = "Btn_Refresh";
            this.Btn_Refresh.UseVisualStyleBackColor = true;
            this.Btn_Refresh.Click += new System.EventHandler(this.Btn_Refresh_Click);
            this.Btn_Refresh.MouseLeave += new System.EventHandler(this.Btn_Refresh_MouseLeave);
            this.Btn_Refresh.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Btn_Refresh_MouseMove);
            // 
            // m_chkZoom
            // 
            resources.ApplyResources(this.m_chkZoom, "m_chkZoom");
            this.m_chkZoom.Name = "m_chkZoom";
            this.m_chkZoom.UseVisualStyleBackColor = true;
            this.m_chkZoom.CheckedChanged += new System.EventHandler(this.m_chkZoom_CheckedChanged);
            // 
            // m_btnPlace
            // 
            resources.ApplyResources(this.m_btnPlace, "m_btnPlace");
            this.m_btnPlace.BackColor = System.Drawing.Color.FromArgb(78, 90, 110);
            this.m_btnPlace.ForeColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.m_btnPlace.Name = "m_btnPlace";
            this.m_btnPlace.UseVisualStyleBackColor = true;
            this.m_btnPlace.Click += new System.EventHandler(this.Btn_Place_Click);
            // 
            // m_labelNoData
            // 
            resources.ApplyResources(this.m_labelNoData, "m_labelNoData");
            this.m_labelNoData.BackColor = System.Drawing.SystemColors.Window;
            this.m_labelNoData.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_labelNoData.Name = "m_labelNoData";
            // 
            // m_panelWarning
            // 
            resources.ApplyResources(this.m_panelWarning, "m_panelWarning");
            this.m_panelWarning.Controls.Add(this.pictureBox1);
            this.m_panelWarning.Controls.Add(this.m_labelWarning);
            this.m_panelWarning.Name = "m_panelWarning";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_labelWarning
            // 
            resources.ApplyResources(this.m_labelWarning, "m_labelWarning");
            this.m_labelWarning.Name = "m_labelWarning";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.Btn_Open);
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.Btn_Refresh);
            this.panel2.Name = "panel2";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_labelNoData);
            this.splitContainer1.Panel2.Controls.Add(this.m_ElementHost);
            // 
            // m_ElementHost
            // 
            resources.ApplyResources(this.m_ElementHost, "m_ElementHost");
            this.m_ElementHost.Name = "m_ElementHost";
            this.m_ElementHost.Child = this.m_LineListTreeControl;
            // 
            // LineListESW
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_panelWarning);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.m_chkZoom);
            this.Controls.Add(this.m_btnPlace);
            this.Controls.Add(this.m_cmbDwgTitles);
            this.Name = "LineListESW";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.LineListESW_HelpRequested);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LineListESW_MouseDown);
            this.m_panelWarning.ResumeLayout(false);
            this.m_panelWarning.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private PnPThemeComboBox m_cmbDwgTitles;
        private PnPThemeButton Btn_Open;
        private PnPThemeButton Btn_Refresh;
        private System.Windows.Forms.CheckBox m_chkZoom;
        private PnPThemeButton m_btnPlace;
        private System.Windows.Forms.Label m_labelNoData;
        private System.Windows.Forms.Panel m_panelWarning;
        /// <summary>
        /// Shows the OK or error image next to the warning text in m_panelWarning.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label m_labelWarning;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Panel1 receives the preview control created at run time, and Panel2 holds the tree host
        /// and the no-data label.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Integration.ElementHost m_ElementHost;
        /// <summary>
        /// WPF tree hosted as the child of m_ElementHost; it calls back into this panel after its
        /// Initialize call in the constructor.
        /// </summary>
        private LineListTreeControl m_LineListTreeControl;
        #endregion
    }
}
