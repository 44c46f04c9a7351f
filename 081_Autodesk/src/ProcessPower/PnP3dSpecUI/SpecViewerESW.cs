/*
 * Hosts a spec viewer palette that lists the rows of a piping spec, shows the part sizes of the
 * selected row with their properties and a preview, and lets the user insert a part into the
 * active drawing, add it to a tool palette, or build a tool palette for the whole spec. The spec
 * name picked in the title bar drives GetSpecification, which opens or reuses a
 * PipePartSpecification. SpecTitleBarRefresh then fills the spec list and the size combo.
 * Selection events from the two hosted list views arrive through their own SpecAndCatalogManager
 * handlers and feed UpdatePartSizeListView and UpdatePartProperties. The insert and add actions
 * resolve the part from the current selections through the GetCurrent helpers, and all three
 * actions take the spec name from m_SpecFileName. Document, project and system variable events
 * hide or reshow the parent palette set, and m_bCloseByCode records whether that hiding was done
 * here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public partial class SpecViewerESW : UserControl
    {
        /// <summary>
        /// Shared UI settings that supply CurrentSize, CurrentSpec and DisplayNativeSize to the
        /// lookups here; it is created in ExtraInitializeComponent.
        /// </summary>
        Autodesk.ProcessPower.P3dUI.UISettings m_UISetting;
        #region Private Variables
        /// <summary>
        /// Drawing id recorded when a piping drawing that can accept 3D parts is active; -1 means
        /// none has been recorded. DocumentManager_DocumentActivated compares against it before it
        /// reshows the palette.
        /// </summary>
        int m_iDrawingId = -1;
        /// <summary>
        /// Full path of the spec used by the insert, add and create commands; its file name without
        /// extension is the spec name passed on. NewSpecFileOpened can set it before any spec is
        /// opened, and it is emptied when the path can't be resolved or the file is missing.
        /// </summary>
        string m_SpecFileName = string.Empty;
        /// <summary>
        /// The full path of the file behind m_PartSpecification. It is empty when no spec is open.
        /// </summary>
        string m_OpenSpecFileName = string.Empty;
        /// <summary>
        /// Palette set that hosts this control; the document and project handlers toggle its
        /// Visible property.
        /// </summary>
        PaletteSet m_ParentSet = null;
        /// <summary>
        /// Tooltip shared by the four detail labels, created in ExtraInitializeComponent.
        /// </summary>
        Autodesk.AutoCAD.Internal.Windows.NameDescriptionToolTip m_tip = null;
        /// <summary>
        /// True only while the palette set is hidden by the handlers here rather than by the user.
        /// The handlers reshow the palette only when this flag is set, and they clear it when they
        /// do. Project close also resets it so the viewer stays hidden.
        /// </summary>
        private bool m_bCloseByCode;
        #endregion
        #region Contructor and Initializer
        /// <summary>
        /// InitializeComponent must run first because ExtraInitializeComponent adds the hosted list
        /// views to panels the designer creates. Spec names are loaded into the title bar before
        /// NewSpecFileOpened, since that method only selects a spec the title bar already holds.
        /// SpecTitleBarRefresh then opens that spec and fills the size combo.
        /// </summary>
        public SpecViewerESW(PaletteSet ps, string specName)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            ExtraInitializeComponent();
            
            Autodesk.ProcessPower.PnP3dCustomControlLibrary.Helper_SpecViewer.Clear();
            this.m_ParentSet = ps;
            m_SpecViewerTitleBar.ParentPaletteSet = ps;

            //Register TitleBar events
            m_SpecViewerTitleBar.DrpDwnLstValChanged = new SpecViewerTitleBar.DropDownListValueChangedEventHandler(SpecTitleBarRefresh);
            // The title bar calls SpecTitleBarRefresh when another spec is picked and
            // SpecSizeChanged when the size combo changes.
            m_SpecViewerTitleBar.SpecSizeChanged = new SpecViewerTitleBar.SpecSizeChangeEventHandler(SpecSizeChanged);

            //Register Help Event
            this.HelpRequested += new HelpEventHandler(SpecViewerESW_HelpRequested);

            //Register for the DocumentManager_DocumentActivated
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);        
            // Adding or removing a drawing in the project runs the same visibility checks as
            // activating a document.
            Autodesk.ProcessPower.ProjectManager.Project.AddOrRemoveDrawingEvent += new AddOrRemoveDrawingEventHandler(Project_AddOrRemoveDrawingEvent);
            
            //Call this function to Prepare over all spec file list
            PrepareSpecFiles();

            //Call this function to Prepare the TitleBar
            NewSpecFileOpened(specName);

            //initial the default option setting.
            SpecTitleBarRefresh(null,true);

            // ColorTheme sysvar
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
        }
        /// <summary>
        /// Reads the current palette theme and applies its tab background and active text colors to
        /// this control and the detail group box.
        /// </summary>
        public void updateColorTheme()
        {
            var theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = theme.PaletteTabBackgroundColor.FromMediaColor();
            this.ForeColor = theme.ControlActiveTextColor.FromMediaColor();

            m_DetailGroupBox.ForeColor = theme.ControlActiveTextColor.FromMediaColor();
        }

        void acadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // Only the ColorTheme variable triggers a recolor, and its name is compared without
            // regard to case.
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                updateColorTheme();
            }
        }

        /// <summary>
        /// Hides the palette set when the active document is not a piping drawing or cannot accept
        /// 3D parts. It shows the palette again only if it was hidden here and the active drawing
        /// has an id other than -1. Unlike DocumentManager_DocumentActivated, this handler neither
        /// compares that id with m_iDrawingId nor records it.
        /// </summary>
        void Project_AddOrRemoveDrawingEvent(object sender, AddOrRemoveDrawingEventArgs args)
        {
            string currentActiveDocType = PnPProjectUtils.GetActiveDocumentType();
            bool bIs3DPDwg = false;
            //get the currentactivedocType
            if (!string.IsNullOrEmpty(currentActiveDocType) && string.Compare(currentActiveDocType, "Piping", StringComparison.Ordinal) == 0)
            {
                bIs3DPDwg = true;                
            }

            // A non-piping document hides a visible palette set, and m_bCloseByCode marks that the
            // hiding came from here.
            if(false == bIs3DPDwg)
            {
                if (m_ParentSet != null && m_ParentSet.Visible)
                {
                    m_ParentSet.Visible = false;
                    m_bCloseByCode = true;
                }
            }


            //Acquire the document manager
            Autodesk.AutoCAD.ApplicationServices.Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // With no active document the part check can't run, so the palette keeps whatever
            // visibility was set above.
            if (null == activeDoc)
            {
                return;
            }
            bool bCanAcceptParts = PnP3dSpecCheckUpdateUtilMgd.DrawingCanAccept3dParts(activeDoc.Database);
            if (!bCanAcceptParts)
            {
                if (m_ParentSet != null && m_ParentSet.Visible)
                {
                    m_ParentSet.Visible = false;
                    m_bCloseByCode = true;
                }
            }

            //change the dialogs visibility
            if (bIs3DPDwg & bCanAcceptParts)
            {
                // Both checks must pass before a reshow; the id comes from the 3D links manager
                // for the active database.
                int id = PnP3dSpecCheckUpdateUtilMgd.Get3dLinksManager().GetDrawingId(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                if (id != -1)
                {
                    // A palette set the user closed stays closed, because only code-driven hiding
                    // sets this flag.
                    if (m_bCloseByCode)
                    {
                        if (m_ParentSet != null && !m_ParentSet.Visible)
                        {
                            m_ParentSet.Visible = true;
                            m_bCloseByCode = false;
                        }
                    }
                }
            }
        }
        private void SpecViewerESW_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // F1 opens the help topic for the spec viewer.
            HelpHookup.InvokeHelp("plantspecviewer");
        }
        /// <summary>
        /// Sets up what the designer does not. There are two separate SpecAndCatalogManager
        /// instances, one per list view, each wired to its own selection handler. It also wires the
        /// title bar arrow callbacks, the ElementHost wrappers that embed the two list views in the
        /// top and bottom panels, the settings object, the tooltip, and the project close handler.
        /// </summary>
        private void ExtraInitializeComponent()
        {            
            //Initialize private variables
            m_FormerSizePartSizes = new Size();
            
            //Initialize SpecAndCatalogManager
            m_SnCManager_SpecListView = new SpecAndCatalogManager(null);
            m_SnCManager_PartSizesListView = new SpecAndCatalogManager(null);
            //Register Events
            m_SnCManager_SpecListView.AddHandler(this.SpecListView_SelectionChangedEventHandler);
            m_SnCManager_PartSizesListView.AddHandler(this.PartSizesListView_SelectionChangedEventHandler);
            m_PartSizesTitleBar.CallerFuncUp = new Func(this.PartSizesGoUp);
            m_PartSizesTitleBar.CallerFuncDown = new Func(this.PartSizesGoDown);
            m_SpecViewerTitleBar.CallerFuncUp = new Func(this.SpecListGoUp);
            m_SpecViewerTitleBar.CallerFuncDown = new Func(this.SpecListGoDown);
            
            //Initiallize spec listview contorl host
            m_ctrlHost_SpecListView = new System.Windows.Forms.Integration.ElementHost();
			m_ctrlHost_SpecListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Panel_Top.Controls.Add(m_ctrlHost_SpecListView);
            m_SpecListView = new SpecListView(ref m_SnCManager_SpecListView, SpecListView.ParentType.Window, true);
            this.m_ctrlHost_SpecListView.Child = m_SpecListView;
            
            
            //Initiallize part sizes listview control host
            m_ctrlHost_PartSizesListView = new System.Windows.Forms.Integration.ElementHost();
            m_ctrlHost_PartSizesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Panel_Bottom_PartsListView.Controls.Add(m_ctrlHost_PartSizesListView);
            m_PartSizesListView = new PartSizesListView(ref m_SnCManager_PartSizesListView);
            m_ctrlHost_PartSizesListView.Child = m_PartSizesListView;

            m_UISetting = new UISettings();
            
            //Initiallize the mouse hover events
            m_tip = new Autodesk.AutoCAD.Internal.Windows.NameDescriptionToolTip();
            m_tip.TitleIsBold = false;
            m_tip.ShowDetails = true;
            m_tip.Title = string.Empty;

            //Register the CurrentProjectToBeClosedEventH
            PlantApplication.CurrentProjectToBeClosedEvent += new PlantApplication.CurrentProjectToBeClosedEventHandler(CurrentProjectToBeClosedEvent);
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// This method gets the specfile full path
        /// </summary>
        /// <returns></returns>
        private string MakeSpecFileName(string specname)
        {
            // Returns the full spec file path for a spec name from the current piping project. The
            // result is an empty string when there is no project or the project gives no path, and
            // in that case an alert naming the spec is shown, so callers only need to check for
            // empty.
            string strSpecFileName = String.Empty;
            PipingProject filePart    = PnP3dSpecUIHelper.PlantProjectPart;
            if ( null != filePart )
            {
                strSpecFileName = filePart.GetSpecFileName(specname);
            }
            
            if( String.IsNullOrEmpty( strSpecFileName ) )
            {
                TaskDialogs.ShowPipeSpecificationNotLoadedAlertDialog(null, specname);
            }
            return strSpecFileName;
        }
        /// <summary>
        /// This function will return the current spec file
        /// </summary>
        /// <returns></returns>
        private PipePartSpecification GetSpecification(string specname)
        {
            // Returns the open spec for a name, reusing it when its path matches
            // m_OpenSpecFileName (ignoring case) and otherwise releasing it and opening the new
            // file. An empty name gives null. A name that can't be resolved leaves the current
            // spec in place and returns it.
            if (string.IsNullOrEmpty(specname))
            {
                return null;
            }
            string specFileName = MakeSpecFileName(specname);
            if (string.IsNullOrEmpty(specFileName))
            {
                return m_PartSpecification;
            }
            // In the reuse case only m_SpecFileName is refreshed, so later commands use this path.
            if (0 == string.Compare(m_OpenSpecFileName, specFileName, StringComparison.OrdinalIgnoreCase) && null != m_PartSpecification)
            {
                m_SpecFileName = specFileName;
                return m_PartSpecification;
            }
            // The old spec is disposed before the new one is opened. If the open throws, the
            // swallowed exception leaves m_PartSpecification null and both names empty, and null
            // is returned.
            ReleaseSpecification();
            try
            {
                PipingProject filePart = PnP3dSpecUIHelper.PlantProjectPart;
                // Project units map to the units used for sizes and the spec sheet: Metric to
                // Metric, English and English_Meter to English, and any other value to Any.
                Autodesk.ProcessPower.PartsRepository.Units displayUnit = Units.English;
                switch (filePart.ProjectUnitsType)
                {
                    case  Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Metric:
                        displayUnit = Units.Metric;
                        break;
                    case Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.English:
                    case Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.English_Meter:
                        displayUnit = Units.English;
                        break;
                    default:
                        displayUnit = Units.Any;
                        break;
                }
                m_PartSpecification = PipePartSpecification.OpenSpecification(specFileName, false);
                m_PartSpecification.SizeUnits = displayUnit;
                m_PartSpecification.SpecSettings.SpecSheetUnits = displayUnit;
                // Both names are set only after the spec has opened and its units have been
                // applied.
                m_SpecFileName = specFileName;
                m_OpenSpecFileName = specFileName;
            }
            catch (System.Exception)
            {
            }
            return m_PartSpecification;
        }
        
        /// <summary>
        /// This method is releases the current spec file
        /// </summary>
        private void ReleaseSpecification()
        {
            // Disposes the open spec and empties both file names. This marks that no spec is open
            // and forces the next GetSpecification call to reopen the file.
            if (m_PartSpecification != null)
            {
                m_PartSpecification.Dispose();
                m_PartSpecification = null;
            }
            m_SpecFileName = string.Empty;
            m_OpenSpecFileName = string.Empty;
        }

        /// <summary>
        /// This method gets the current spec Name
        /// </summary>
        /// <returns></returns>
        private string GetCurrentSpecName()
        {
            return PnP3dSpecUIHelper.CurrentSpec;
        }
        /// <summary>
        /// This method gets the current part type
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPartType()
        {
            // The part type comes from the selected size row. With no size selected it falls back
            // to the first part row of the family selected in the spec list, and to an empty
            // string when neither exists.
            ArrayList alist = this.m_PartSizesListView.GetSelectedRow();
            if (alist.Count < 1)
            {
                ArrayList partRows = GetPartSizeFamily();
                if (partRows != null && partRows.Count > 0)
                {
                    return ((PartRow)partRows[0]).PartType;
                }
                return string.Empty;
            }

            return ((PartRow)alist[0]).PartType;
        }

        /// <summary>
        /// The method get the current part family id
        /// </summary>
        /// <returns></returns>
        private string GetCurrentPartFamilyId()
        {
            // Family id of the first selected spec row that passes the row-type filter; empty when
            // none does.
            ArrayList alist = getFilteredSpecListViewRowSelections();
            if (alist.Count <= 0)
            {
                return string.Empty;
            }
            return ((SpecSheetEditorRow)alist[0]).PartFamilyId.ToString();
        }

        private NominalDiameter GetCurrentPartNomialDiameter()
        {
            // A selected size row gives its diameter directly. Otherwise the size in
            // m_UISetting.CurrentSize is matched to the nearest size the spec holds for this type
            // and family, and a Value of -1 means there is no match.
            ArrayList alist = this.m_PartSizesListView.GetSelectedRow();
            if (alist.Count < 1)
            {
                return GetNearestNominalDiameter(m_UISetting.CurrentSize, GetCurrentPartType(), GetCurrentPartFamilyId());
            }
            return ((PartRow)alist[0]).Part.NominalDiameter;
        }

        private int GetCurrentPartPnPId()
        {
            // Returns -1 when no size row is selected or the first selection is not a PartRow;
            // callers treat only values above 0 as a real part id.
            ArrayList alist = this.m_PartSizesListView.GetSelectedRow();
            if (alist.Count < 1)
            {
                return -1;
            }
            PartRow row = alist[0] as PartRow;
            if (row == null)
            {
                return -1;
            }
            return row.PartId;
        }

        private string GetCurrentPartGUID()
        {
            // Size record id of the selected size row, or empty when nothing is selected.
            ArrayList alist = this.m_PartSizesListView.GetSelectedRow();
            if (alist.Count < 1)
            {
                return string.Empty;
            }
            return ((PartRow)alist[0]).SizeRecordId;
        }

        private ArrayList GetPartSizeFamily()
        {
            // Fetches all part rows of the family in the first valid spec selection from the open
            // spec; returns null when nothing valid is selected.
            ArrayList alist = getFilteredSpecListViewRowSelections();
            if (alist.Count <= 0)
            {
                return null;
            }
            SpecSheetEditorRow row = (SpecSheetEditorRow)alist[0];
            return PnP3dSpecUIHelper.FetchPartRows(this.m_PartSpecification, row.PartFamilyId.ToString(), m_UISetting.DisplayNativeSize);
        }

        /// <summary>
        /// This method is to insert the part in the spec into the model
        /// </summary>
        private void InsertSpecPartInModel()
        {
            // First focuses the AutoCAD window and briefly locks the document to check whether
            // AutoCAD is busy; a busy AutoCAD gets a warning and the insert stops. The lock is
            // released in the finally block on both paths. The method then resolves family, type
            // and size, sets ParameterForInsert, and sends the internal insert command.
            if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
            {
                IntPtr pHandle = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle;
                PnP3dSpecUIHelper.SetFocus(pHandle);
                DocumentLock acadDocLocker = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                try
                {
                    if (PnP3dSpecCheckUpdateUtilMgd.IsAcadBusy())
                    {
                        MessageBox.Show(this, LocalResources.IDS_AUTOCAD_BUSY, LocalResources.IDS_WARNING, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                finally
                {
                    if (acadDocLocker != null)
                    {
                        acadDocLocker.Dispose();
                    }
                }
                
            }
            

            // A negative index means no spec is selected in the title bar.
            if (this.m_SpecViewerTitleBar.SelectedIndex < 0)
            {
                return;
            }

            string partFamilyId = GetCurrentPartFamilyId();
            if (string.IsNullOrEmpty(partFamilyId))
            {
                return;
            }
            string partType = GetCurrentPartType();
            if (string.IsNullOrEmpty(partType))
            {
                return;
            }
                        
            NominalDiameter size = GetCurrentPartNomialDiameter();
            // A Value below 0 is the no-size marker from GetNearestNominalDiameter.
            if (size.Value < 0)
            {
                return;
            }

            // A selected size row gives an exact part id. Without one, the part is looked up by
            // type, family and diameter, and the first result is used.
            int pnpPartId = GetCurrentPartPnPId();
            if (pnpPartId > 0)
            {
                PnP3dSpecUIHelper.ParameterForInsert.SelectedPart = m_PartSpecification.FindPart(pnpPartId);
            }
            else
            {
                PartQueryResults results = m_PartSpecification.SelectPartByFamilyGuidNominalDiameter(partType, partFamilyId, size);
                PnP3dSpecUIHelper.ParameterForInsert.SelectedPart = results.NextPart();
            }

            try
            {
                if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                {
                    DocumentLock acadDocLocker = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                    try
                    {
                        // Nothing is sent when no spec path is known; the spec name passed on is
                        // the file name without its extension.
                        if (!String.IsNullOrEmpty(m_SpecFileName))
                        {
                            ShowSpecViewerESW.IsBusy = true;
                            string specName = Path.GetFileNameWithoutExtension(m_SpecFileName);
                            // The spec name is stored in the settings only when it differs from
                            // the current one, compared ignoring case.
                            if (string.Compare(specName, m_UISetting.CurrentSpec, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                m_UISetting.CurrentSpec = specName;
                            }
                            PnP3dSpecUIHelper.ParameterForInsert.FileName = specName;
                            PnP3dSpecUIHelper.ParameterForInsert.PartFamilyId = partFamilyId;
                            PnP3dSpecUIHelper.ParameterForInsert.PartType = partType;
                            PnP3dSpecUIHelper.ParameterForInsert.Size = size.ToDisplayString(null);
                            // Guid is set to null on every insert, so no value from an earlier
                            // insert carries over.
                            PnP3dSpecUIHelper.ParameterForInsert.Guid = null;
                            if (!Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.IsQuiescent)
                            {
                                // if current command is not quiescent, cancel it.
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_." + ((Char)(3)) + ((Char)(3)), true, false, false);
                            }
                            // IsInsertCmdInternal is set just before the internal insert command
                            // string is sent; the trailing newline ends the command input.
                            PnP3dSpecUIHelper.IsInsertCmdInternal = true;
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.INTERNALPLANTINSERTPART\n", true, false, false);
                        }
                    }
                    finally
                    {
                        if (acadDocLocker != null)
                        {
                            acadDocLocker.Dispose();
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // IsBusy is reset here also when an exception was swallowed or the spec path was
                // empty.
                ShowSpecViewerESW.IsBusy = false;
            }
        }

        /// <summary>
        /// While pipe routing is active, the part is passed straight to the routing inserts instead
        /// of going through the command path; outside routing this defers to the parameterless
        /// overload. The same spec, family, type and size checks apply. No busy check, document
        /// lock or part-id lookup is done here.
        /// </summary>
        private void InsertSpecPartInModel(bool IsInRouting)
        {
            if (!IsInRouting)
            {
                InsertSpecPartInModel();
                return;
            }

            if (this.m_SpecViewerTitleBar.SelectedIndex < 0)
            {
                return;
            }

            string partFamilyId = GetCurrentPartFamilyId();
            if (string.IsNullOrEmpty(partFamilyId))
            {
                return;
            }
            string partType = GetCurrentPartType();
            if (string.IsNullOrEmpty(partType))
            {
                return;
            }
            NominalDiameter size = GetCurrentPartNomialDiameter();
            if (size.Value < 0)
            {
                return;
            }
            
            try
            {
                if (!String.IsNullOrEmpty(m_SpecFileName))
                {
                    ShowSpecViewerESW.IsBusy = true;
                    string specName = Path.GetFileNameWithoutExtension(m_SpecFileName);

                    // The part type must equal "Pipe" exactly (case-sensitive) to take the pipe
                    // route; every other type goes through the fitting insert, with the type
                    // passed along.
                    if (0 != string.Compare(partType, "Pipe", StringComparison.Ordinal))
                    {
                        PnP3dInsertPartsWhileRouting.InsertFittingWhileRouting(specName, partType, partFamilyId, size.ToDisplayString(null), null);
                    }
                    else
                    {
                        PnP3dInsertPartsWhileRouting.InsertPipeWhileRouting(specName, partFamilyId, size.ToDisplayString(null), null);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                ShowSpecViewerESW.IsBusy = false;
            }
        }

        /// <summary>
        /// Only rows whose SpecialRow is Regular, Tee, Branch or Xunion count as selections. Null
        /// rows and rows of any other special type are dropped, so callers get an empty list rather
        /// than those rows.
        /// </summary>
        private ArrayList getFilteredSpecListViewRowSelections()
        {
            ArrayList ValidSelections = new ArrayList();
            ValidSelections.Add(SpecialRowType.Regular);
            ValidSelections.Add(SpecialRowType.Tee);
            ValidSelections.Add(SpecialRowType.Branch);
            ValidSelections.Add(SpecialRowType.Xunion);

            ArrayList SelectedRows = this.m_SpecListView.GetSelectedRows();
            ArrayList filteredSpecRows = new ArrayList();
            foreach (SpecSheetEditorRow sr in SelectedRows)
            {
                if (sr != null && ValidSelections.Contains(sr.SpecialRow))
                {
                    filteredSpecRows.Add(sr);
                }
            }
            return filteredSpecRows;
        }
        /// <summary>
        /// This function prepares the spec file list and update the data shown on the TitleBar
        /// </summary>
        private void PrepareSpecFiles()
        {
            // Project spec names are copied into a list and sorted with
            // AlphaNumericSorting.CompareAlphaNumericStrings before the title bar is refilled.
            StringCollection files = ((PipingProject)(PnP3dSpecUIHelper.PlantProjectPart)).GetSpecNames();
            List<string> sortedFiles = new List<string>();
            foreach (string item in files)
            {
                sortedFiles.Add(item);
            }

            sortedFiles.Sort(AlphaNumericSorting.CompareAlphaNumericStrings);
            
            // The title bar list is rebuilt from scratch. Each name is added only once, and an
            // error on one name skips just that name.
            m_SpecViewerTitleBar.ClearItems();

            foreach (string file in sortedFiles)
            {
                try
                {
                    if (!m_SpecViewerTitleBar.HasItem(file))
                    {
                        m_SpecViewerTitleBar.AddItem(file);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// This method gets the current spec file and stores in the member var
        /// It initializes the current part speciifcation ,
        /// </summary>
        /// <param name="specName"></param>
        private void NewSpecFileOpened(string specName = null)
        {

            // Resolves the spec path for the given name, or for the helper's current spec when no
            // name is given, and selects that spec in the title bar. It does not open the spec;
            // SpecTitleBarRefresh does that through GetSpecification.
            try
            {
                if (String.IsNullOrEmpty(specName))
                {
                    specName = PnP3dSpecUIHelper.CurrentSpec;
                    if (String.IsNullOrEmpty(specName))
                    {
                        return;
                    }
                }
                // m_SpecFileName is cleared first, so a swallowed error from MakeSpecFileName
                // leaves it empty rather than pointing at the previous spec.
                m_SpecFileName = string.Empty;
                m_SpecFileName = MakeSpecFileName(specName);
                if (string.IsNullOrEmpty(m_SpecFileName) || !File.Exists(m_SpecFileName))
                {
                    m_SpecFileName = string.Empty;
                    return;
                }
                // Only a name already in the title bar list is selected, which is why
                // PrepareSpecFiles runs before this method.
                if (m_SpecViewerTitleBar.HasItem(specName))
                {
                    m_SpecViewerTitleBar.SetCurrentItem = specName;
                    m_SpecViewerTitleBar.InitSpecIndex();
                }
                // The drawing id used later by DocumentManager_DocumentActivated is recorded only
                // when the active drawing is a piping drawing that accepts 3D parts.
                if (IsCurrentDwg3DPipingDwg() && PnP3dSpecCheckUpdateUtilMgd.DrawingCanAccept3dParts(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database))
                {
                   m_iDrawingId = PnP3dSpecCheckUpdateUtilMgd.Get3dLinksManager().GetDrawingId(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This method refresh the part spec views
        /// </summary>
        private void RefreshSpecListView()
        {
            // The changed flag compares the current spec path with the one shown last, before
            // m_LastOpenFileName is updated to it.
            m_SpecListView.LastOpenSpecChanged = (m_SpecFileName != m_LastOpenFileName);
            // m_SpecData keeps the full, unfiltered spec rows; both the size filter and the size
            // combo read from it.
            m_SpecData = SpecHelper.FetchSpecRowsForSpecViewer(m_SpecFileName, this.m_PartSpecification, m_UISetting.DisplayNativeSize);
            m_LastOpenFileName = m_SpecFileName;
            //SetDataContext will set the spec view
            m_SpecListView.SetDataContext(m_SpecData);
        }

        /// <summary>
        /// This method clears the part sizes listview
        /// </summary>
        private void ClearPartListView()
        {
            // Empties the existing part row list in place and rebinds it, so the list view shows
            // no rows.
            if (m_PartData != null)
            {
                m_PartData.Clear();
            }            
            m_PartSizesListView.SetDataContext(m_PartData);
        }
        
        #region Event handlers
        /// <summary>
        /// Handler of part spec view up button click
        /// </summary>
        private void SpecListGoUp()
        {
            // When the part sizes title bar is not up, its display status is switched first. The
            // splitter then moves up by the top panel's current height.
            if(!m_PartSizesTitleBar.IsUp)
            {
                m_PartSizesTitleBar.ChangeDisplayStatus();
            }
            m_FormerSizePartSizes = this.m_Panel_Top.Size;
            m_SplitContainer.SplitterDistance -= m_FormerSizePartSizes.Height;
        }
        /// <summary>
        /// Handler of part spec view down button click
        /// </summary>
        private void SpecListGoDown()
        {
            // Resets the splitter to half the container height.
            m_SplitContainer.SplitterDistance = m_SplitContainer.Height / 2 ;
        }
        /// <summary>
        /// Handler of part sizes view up button click
        /// </summary>
        private void PartSizesGoUp()
        {
            // When the spec title bar is not up, its display status is switched first. The
            // splitter then moves down by the height of the part sizes panel.
            if (!m_SpecViewerTitleBar.IsUp)
            {
                m_SpecViewerTitleBar.ChangeDisplayStatus();
            }
            m_FormerSizePartSizes = m_Panel_Bottom_PartsListView.Size;
            m_SplitContainer.SplitterDistance += m_FormerSizePartSizes.Height;
        }
        /// <summary>
        /// Handler of part sizes view down button click
        /// </summary>
        private void PartSizesGoDown()
        {
            // Same half-height reset as SpecListGoDown.
            m_SplitContainer.SplitterDistance = m_SplitContainer.Height / 2;
        }

        /// <summary>
        /// This method populates the part size list view control for the current part spec
        /// </summary>
        private void UpdatePartSizeListView()
        {
            // Nothing changes without an open spec or a valid spec selection.
            if (null == this.m_PartSpecification)
            {
                return;
            }
            try
            {
                ArrayList alist = getFilteredSpecListViewRowSelections();
                if (alist.Count <= 0)
                {
                    return;
                }
                SpecSheetEditorRow row = (SpecSheetEditorRow)alist[0];
                // Branch and Xunion rows show no part sizes here; the list and the properties are
                // cleared instead.
                if ((row.SpecialRow == SpecialRowType.Branch) || (row.SpecialRow == SpecialRowType.Xunion))
                {
                    ClearPartListView();
                    ClearPartProperties();
                    return;
                }
                else
                {
                    // m_PartData holds every size of the family. When a size other than "all" is
                    // chosen in the title bar, only the list view gets a filtered copy; for
                    // example, with "8" selected, rows "8" and "8x6" stay and "6" is hidden.
                    m_PartData = PnP3dSpecUIHelper.FetchPartRows(this.m_PartSpecification, row.PartFamilyId.ToString(), m_UISetting.DisplayNativeSize);
                    if (m_SpecViewerTitleBar.CurrentSecSize != LocalResources.IDS_ENDTYPE_ALL)
                    {
                        var partDataOfSize = m_PartData.ToArray().OfType<PartRow>().Where(c => CheckSize(c.Size, m_SpecViewerTitleBar.CurrentSecSize)).ToArray();
                        m_PartSizesListView.SetDataContext(new System.Collections.ArrayList(partDataOfSize));
                    }
                    else
                    {
                        m_PartSizesListView.SetDataContext(m_PartData);
                    }
                    //Update properties only when relevant available
                    if (m_PartData != null)
                    {
                        // The properties come from the first row of the unfiltered family list,
                        // which can differ from the first row shown when a size filter is active.
                        PartRow selectedRow = m_PartData[0] as PartRow;
                        UpdatePartProperties(selectedRow);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private bool CheckSize(string size, string currentSize)
        {
            // A part size matches when its text before the first "x", after lowercasing, equals
            // currentSize exactly. For example, "8X6" becomes "8x6", splits to "8", and matches
            // "8"; "18" does not match "8". An empty value on either side never matches.
            if (string.IsNullOrEmpty(size) || string.IsNullOrEmpty(currentSize))
            {
                return false;
            }
            return (size.ToLower().Split('x').FirstOrDefault() ?? size) == currentSize;
        }

        /// <summary>
        /// This method updates the part properteries for the selected part
        /// </summary>
        /// <param name="SelectedRow"></param>
        private void UpdatePartProperties(PartRow SelectedRow)
        {            
            // Fills the detail labels from the row, then lists each distinct end condition of the
            // part's ports, then asks the content adapter for the part's geometry domain for a
            // preview image. Any failure leaves what was already set, since the exceptions are
            // swallowed.
            try
            {
                if (SelectedRow == null)
                {
                    return;
                }
                // Each label's text is its resource prefix plus the row's value;
                // ClearPartProperties restores just the prefixes.
                m_Label_PartType.Text = LocalResources.IDS_SPECVIEWERESW_PART_TYPE_TXT + SelectedRow.ShortDescription;
                m_Label_Rating.Text = LocalResources.IDS_SPECVIEWERESW_RATING_TXT + SelectedRow.PressureRating;
                m_Label_MaterialGrade.Text = LocalResources.IDS_SPECVIEWERESW_MATERIAL_GRADE + SelectedRow.MaterialGrade;
                // Without an open spec, or without a Part object on the row, the preview is
                // cleared and the end connection label keeps only its prefix.
                if (this.m_PartSpecification == null)
                {
                    m_PreviewPicBox.Image = null;
                    m_Label_EndCon.Text = LocalResources.IDS_SPECVIEWERESW_END_CONNECTION_TXT;
                    return;
                }

                Part part = SelectedRow.Part;
                if (part == null)
                {
                    m_PreviewPicBox.Image = null;
                    m_Label_EndCon.Text = LocalResources.IDS_SPECVIEWERESW_END_CONNECTION_TXT;
                    return;
                }

                PortCollection portCol = part.Ports;
                StringCollection strList = new StringCollection();
                string endCon = string.Empty;
                // Each end condition is added once, in port order, each followed by a space; ports
                // with conditions A, A and B give "A B ".
                foreach (Autodesk.ProcessPower.PartsRepository.Port port in portCol)
                {
                    if (!strList.Contains(port.EndCondition))
                    {
                        strList.Add(port.EndCondition);
                        endCon = endCon + port.EndCondition + " ";
                    }
                }
                m_Label_EndCon.Text = LocalResources.IDS_SPECVIEWERESW_END_CONNECTION_TXT + endCon;
                
                PnP3dContentAdapter adapter = PnP3dContentManager.getContentManager().findAdapterByContentDomain(part.Geometry.Domain);
                // With no adapter for the geometry domain there is no preview. An error from the
                // adapter itself is ignored and leaves the previous image in place.
                if (adapter == null)
                {
                    m_PreviewPicBox.Image = null;
                    return;
                }
                try
                {
                    m_PreviewPicBox.Image = adapter.getPreviewImage(part) as Image;
                }
                catch 
                {                
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Clear part properties textblock information
        /// </summary>
        private void ClearPartProperties()
        {
            // Resets the four labels to their bare resource prefixes and removes the preview
            // image.
            m_Label_PartType.Text = LocalResources.IDS_SPECVIEWERESW_PART_TYPE_TXT;
            m_Label_EndCon.Text = LocalResources.IDS_SPECVIEWERESW_END_CONNECTION_TXT;
            m_Label_Rating.Text = LocalResources.IDS_SPECVIEWERESW_RATING_TXT;
            m_Label_MaterialGrade.Text = LocalResources.IDS_SPECVIEWERESW_MATERIAL_GRADE;
            m_PreviewPicBox.Image = null;
        }

        /// <summary>
        /// This method enables or disables all the buttons on the form
        /// </summary>
        /// <param name="bEnable"></param>
        private void EnableAllButton(bool bEnable)
        {
            // All three action buttons share one state. FormLoad and SpecTitleBarRefresh disable
            // them until a spec row is selected.
            this.m_btnAdd.Enabled = bEnable;
            this.m_btnCreate.Enabled = bEnable;            
            this.m_btnInsert.Enabled = bEnable;
        }

        /// <summary>
        /// This method is to enable/disable buttons based on if the selected part is fasteners
        /// </summary>
        private void HandleFastenersButtonState()
        {
            // Fastener rows, and rows whose part type can't be found, only allow building a tool
            // palette for the whole spec; insert and add stay disabled.
            this.m_btnAdd.Enabled = false;
            this.m_btnCreate.Enabled = true;            
            this.m_btnInsert.Enabled = false;
        }

        /// <summary>
        /// This method returns if the current document is 3d pipe design document
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentDwg3DPipingDwg()
        {
            // The document type must equal "Piping" exactly (ordinal comparison); an empty or null
            // type counts as not piping.
            string currentActiveDocType = PnPProjectUtils.GetActiveDocumentType();
            if (string.IsNullOrEmpty(currentActiveDocType))
            {
                return false;
            }
            if (0 == string.Compare(currentActiveDocType, "Piping", StringComparison.Ordinal))
                return true;           
            return false;
        }

        private NominalDiameter GetNearestNominalDiameter(string curSize, string strPartType, string strPartFamilyId)
        {
            // Picks the spec size for this type and family that is nearest to curSize. Each
            // candidate is scaled to curSize's units before the absolute difference is taken, and
            // the strict less-than keeps the first of equal candidates. For curSize 5 and sizes 4,
            // 6 and 8 in the same units, the differences are 1, 1 and 3, so 4 is returned. An
            // empty curSize, no open spec, or no candidates give the Value -1 marker.
            NominalDiameter nd = new NominalDiameter();
            nd.Value = -1;
            if (string.IsNullOrEmpty(curSize))
            {
                return nd;
            }

            NominalDiameter szSelected = NominalDiameter.FromDisplayString(null, curSize);
            double dNearestD = szSelected.Value;
            double dNearestDif = double.MaxValue;

            if (m_PartSpecification == null)
            {
                return nd;
            }

            NominalDiameter[] NominalDiameterValues = m_PartSpecification.GetPartTypePartFamilyIDNominalSizes(strPartType, strPartFamilyId);
            for (int i = 0; i < NominalDiameterValues.Length; ++i)
            {
                double dCurD = NominalDiameterValues[i].Value * NominalDiameter.GetScale(NominalDiameterValues[i].EUnits, szSelected.EUnits);
                if (Math.Abs(dNearestD - dCurD) < dNearestDif)
                {
                    nd = NominalDiameterValues[i];
                    dNearestDif = Math.Abs(dNearestD - dCurD);
                }
            }
            return nd;
        }

        /// <summary>
        /// This function will close the spec viewer when the current project is about to be closed
        /// </summary>
        private void CurrentProjectToBeClosedEvent()
        {            
            // The flag is cleared before hiding, so later document events don't reshow the viewer
            // for a closed project.
            m_bCloseByCode = false;
            ShowSpecViewerESW.HideSpecViewer();
        }
        #endregion

        #region Controls Event
        /// <summary>
        /// This method is called when the current spec file is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="initialSizeCombobox"></param>
        private void SpecTitleBarRefresh(object sender,bool initialSizeCombobox)
        {
            // Opens or reuses the spec selected in the title bar and reloads the spec list. With
            // initialSizeCombobox set, it also rebuilds m_Parts and the size combo from every part
            // row of every spec row. It ends by clearing the search text, the part list and the
            // properties, and by disabling the buttons, so a new selection is needed.
            m_PartSpecification = GetSpecification(m_SpecViewerTitleBar.SelectedItem);
            // With no spec available, the lists keep their previous contents.
            if (null == m_PartSpecification)
            {
                return;
            }
            RefreshSpecListView();
            var sizeS = new HashSet<string>();

            if (initialSizeCombobox)
            {
                // m_Parts maps each family id to the full size strings of its parts;
                // SpecSizeChangedRefresh later tests these against the chosen size.
                m_Parts.Clear();
                var PartRows = new List<PartRow>();
                foreach (SpecSheetEditorRow item in m_SpecData.OfType<SpecSheetEditorRow>())
                {
                    var rows = PnP3dSpecUIHelper.FetchPartRows(this.m_PartSpecification, item.PartFamilyId, m_UISetting.DisplayNativeSize);
                    PartRows.AddRange(rows.OfType<PartRow>());
                }

                foreach(PartRow item in PartRows)
                {
                    string size = item.Size;
                    if (m_Parts.ContainsKey(item.PartFamilyId))
                    {
                        m_Parts[item.PartFamilyId].Add(size);
                    }
                    else
                    {
                        m_Parts[item.PartFamilyId] = new HashSet<string>() { size };
                    }
                    // The combo gets only the first size of a multi-size value, so "8X6" and "8x4"
                    // both add "8"; the HashSet keeps each entry once.
                    if (size.Contains("X") || size.Contains("x"))
                    {
                        size = size.Split('X', 'x').FirstOrDefault();
                    }
                    sizeS.Add(size);
                }
                m_SpecViewerTitleBar.SetSpecSizeCombobox(sizeS);
            }
            m_SpecListView.ClearSearchText();
            ClearPartListView();
            ClearPartProperties();
            EnableAllButton(false);
        }

        /// <summary>
        /// Last size passed from the title bar's size combo, starting as the "all" resource value.
        /// Part filtering reads the title bar's CurrentSecSize instead of this field.
        /// </summary>
        string m_currentSize = LocalResources.IDS_ENDTYPE_ALL;

        private void SpecSizeChanged(string size)
        {
            m_currentSize = size;
            SpecSizeChangedRefresh(size);
        }

        /// <summary>
        /// This method filters the spec list view when the selected size is changed
        /// </summary>
        /// <param name="size"></param>
        private void SpecSizeChangedRefresh(string size)
        {
            // Rows with an empty family id act as group headers. With a size chosen, the first row
            // is always kept; each later header opens a new group, and rows in the group are kept
            // when any of their family's sizes passes CheckSize. A group is emitted only if it has
            // at least one such row besides its header. Rows whose family id is missing from
            // m_Parts are dropped.
            if (m_SpecData == null)
            {
                return;
            }

            var parts = m_SpecData.OfType<SpecSheetEditorRow>();
            var data = new List<SpecSheetEditorRow>();
            
            if (size != LocalResources.IDS_ENDTYPE_ALL)
            {
                var temp = new List<SpecSheetEditorRow>();
                
                // For rows [first, H1, A(8), B(6), H2, C(6)] and size "8": H1 starts [H1], A
                // joins, and B is skipped. H2 then flushes [H1, A] and starts [H2], C is skipped,
                // and the final [H2] alone is dropped, giving [first, H1, A].
                data.Add(parts.ElementAt(0));
                foreach (SpecSheetEditorRow item in parts.Skip(1))
                {
                    if (string.IsNullOrEmpty(item.PartFamilyId))
                    {
                        if (temp.Count > 1)
                        {
                            data.AddRange(temp);
                        }
                        temp.Clear();
                        temp.Add(item);
                    }
                    else if (m_Parts.ContainsKey(item.PartFamilyId))
                    {
                        if (m_Parts[item.PartFamilyId].Count(c => CheckSize(c,size)) > 0)
                        {
                            temp.Add(item);
                        }
                    }
                }
                if (temp.Count > 1)
                {
                    data.AddRange(temp);
                }
            }
            else
            {
                // The "all" value shows every row unfiltered.
                data.AddRange(parts);
            }
            m_SpecListView.SetDataContext(new System.Collections.ArrayList(data));
            // The part sizes list is refreshed from the spec list selection after the rows are
            // rebound.
            UpdatePartSizeListView();
        }

        private void FormLoad(object sender, EventArgs e)
        {
            // Buttons start disabled until a spec row is selected.
            EnableAllButton(false);
        }
        private void ShowPartDetailToolTip(object sender, System.EventArgs e)
        {
            Label label = sender as Label;
            // The tooltip details show the hovered label's whole text, and the tooltip is shown
            // again on every mouse move.
            m_tip.Details = label.Text;
            m_tip.Show();
        }
        private void HidePartDetailToolTip(object sender, System.EventArgs e)
        {
            if (m_tip.IsOpen())
            {
                m_tip.Close(true);
            }
        }
        private void m_btnAdd_Click(object sender, System.EventArgs e)
        {
            // Adds the selected part to a tool palette under a document lock. It uses the selected
            // size row's part id; without one, it looks the part up by type, family and nearest
            // diameter and uses the first result's id.
            try
            {
                if (this.m_SpecViewerTitleBar.SelectedIndex < 0)
                {
                    return;
                }
                if (string.IsNullOrEmpty(m_SpecFileName))
                {
                    return;
                }
                int pnpPartId = GetCurrentPartPnPId();
                if (pnpPartId <= 0)
                {
                    string partFamilyId = GetCurrentPartFamilyId();
                    if (string.IsNullOrEmpty(partFamilyId))
                    {
                        return;
                    }
                    string partType = GetCurrentPartType();
                    if (string.IsNullOrEmpty(partType))
                    {
                        return;
                    }
                    NominalDiameter size = GetCurrentPartNomialDiameter();
                    if (size.Value < 0)
                    {
                        return;
                    }
                    PartQueryResults results = m_PartSpecification.SelectPartByFamilyGuidNominalDiameter(partType, partFamilyId, size);
                    pnpPartId = results.NextPart().PartId;
                    if (pnpPartId <= 0)
                    {
                        return;
                    }
                    results.Dispose();
                }
                if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
                {
                    using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        string specName = Path.GetFileNameWithoutExtension(m_SpecFileName);
                        PnP3dSpecUIHelper.AddSpecPartToToolPalette(specName, pnpPartId);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void m_btnInsert_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Chooses the routing insert while pipe routing is active and the command insert
                // otherwise.
                InsertSpecPartInModel(PnP3dInsertPartsWhileRouting.IsPipeRoutingActive());
            }
            catch (Exception)
            {
            }
        }

        private void m_btnCreate_Click(object sender, System.EventArgs e)
        {
            // Builds a tool palette from the whole current spec under a document lock. It needs a
            // spec selected in the title bar and a known spec path.
            try
            {
                if (this.m_SpecViewerTitleBar.SelectedIndex < 0)
                {
                    return;
                }
                if (string.IsNullOrEmpty(m_SpecFileName))
                {
                    return;
                }
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null != doc)
                {
                    using (doc.LockDocument())
                    {
                        string specName = Path.GetFileNameWithoutExtension(m_SpecFileName);
                        PnP3dSpecUIHelper.Create3DToolPaletteSpec(specName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void SpecListView_SelectionChangedEventHandler(object sender, SpecAndCatalog_EventArgs e)
        {
            // The part type is taken from the first part row of the selected family before the
            // event type is checked.
            string partType = string.Empty;
            ArrayList partRows = GetPartSizeFamily();
            if (partRows != null && partRows.Count > 0)
            {
                partType = ((PartRow)partRows[0]).PartType;
            }

            // A double-click inserts the part unless the type is empty or a fastener.
            if (e.EventType == SnCEventType.OnDataGridDoubleClickEvent)
            {
                if (string.IsNullOrEmpty(partType))
                {
                    return;
                }
                if (PnP3dSpecUIHelper.IsPipeProjectPartType(partType, "Fasteners"))
                {
                    return;
                }
                InsertSpecPartInModel();
            }
            else if (e.EventType == SnCEventType.OnDataGridSelectionChangedEvent)
            {
                // A selection change refreshes the sizes list first, then sets the buttons:
                // fasteners and unknown types only allow create, and all other types enable all
                // three buttons.
                UpdatePartSizeListView();
                if (string.IsNullOrEmpty(partType))
                {
                    HandleFastenersButtonState();
                    return;
                }
                if (PnP3dSpecUIHelper.IsPipeProjectPartType(partType, "Fasteners"))
                {
                    HandleFastenersButtonState();
                    return;
                }
                EnableAllButton(true);
            }
        }
        private void PartSizesListView_SelectionChangedEventHandler(object sender, SpecAndCatalog_EventArgs e)
        {
            // Without a selected size row, both events are ignored.
            ArrayList alist = this.m_PartSizesListView.GetSelectedRow();
            if (alist.Count < 1)
            {
                return;
            }
            string partType = GetCurrentPartType();
            if (e.EventType == SnCEventType.OnDataGridDoubleClickEvent)
            {
                if (string.IsNullOrEmpty(partType))
                {
                    return;
                }
                if (PnP3dSpecUIHelper.IsPipeProjectPartType(partType, "Fasteners"))
                {
                    return;
                }
                InsertSpecPartInModel();
            }
            else if (e.EventType == SnCEventType.OnDataGridSelectionChangedEvent)
            {
                // A selection change in the sizes list only refreshes the detail labels and the
                // preview.
                PartRow currentSelectedRow = (PartRow)alist[0];
                UpdatePartProperties(currentSelectedRow);
            }
        }
        #endregion
        #region DocumentManager Events
        /// <summary>
        /// This function will be called, when a drawing is activated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            //If there are no open documents then there is no point in updating
            if (e.Document == null)
            {
                // Hides the palette set when no document, a non-piping document, or a drawing that
                // can't accept parts becomes active, and marks that hiding with m_bCloseByCode.
                if (m_ParentSet.Visible)
                {
                    m_ParentSet.Visible = false;
                    m_bCloseByCode = true;
                }
                return;
            }
            string currentActiveDocType = PnPProjectUtils.GetActiveDocumentType();
            bool bIs3DPDwg = false;
            //get the currentactivedocType
            if (!string.IsNullOrEmpty(currentActiveDocType) && string.Compare(currentActiveDocType, "Piping", StringComparison.Ordinal) == 0)
            {
                bIs3DPDwg = true;
            }
            if (!bIs3DPDwg)
            {
                if (m_ParentSet != null && m_ParentSet.Visible)
                {
                    m_ParentSet.Visible = false;
                    m_bCloseByCode = true;
                }
            }


            //Acquire the document manager
            bool bCanAcceptParts = PnP3dSpecCheckUpdateUtilMgd.DrawingCanAccept3dParts(e.Document.Database);
            if (!bCanAcceptParts)
            {
                if (m_ParentSet != null && m_ParentSet.Visible)
                {
                    m_ParentSet.Visible = false;
                    m_bCloseByCode = true;
                }
            }
            //change the dialogs visibility
            if (bIs3DPDwg & bCanAcceptParts)
            {
                int id = PnP3dSpecCheckUpdateUtilMgd.Get3dLinksManager().GetDrawingId(e.Document.Database);
                // The palette reshows only when the newly active drawing has the same id as the
                // last recorded one and the hiding was done here. Example: hidden while switching
                // from piping drawing 5 to a non-piping file, it returns when drawing 5 is active
                // again. The id is then recorded, so activating a different piping drawing makes
                // it the new reference without a reshow.
                if (m_iDrawingId != -1 && m_iDrawingId == id)
                {
                    if (m_bCloseByCode)
                    {
                        if (m_ParentSet != null && !m_ParentSet.Visible)
                        {
                            m_ParentSet.Visible = true;
                            m_bCloseByCode = false;
                        }
                    }
                }
                m_iDrawingId = id;
            }
        }
        #endregion
        #endregion

        #region Public functions
        /// <summary>
        /// This will re-initialize the part spec viewer
        /// </summary>
        public void OpenNewSpecFileAndRefresh(string specName = null)
        {            
            // Clears the cached spec data in the settings, reloads the spec names, selects the
            // spec, and reopens it with a fresh size combo, in the same order as the constructor.
            m_UISetting.ClearSpecsCache();
            PrepareSpecFiles();
            this.NewSpecFileOpened(specName);
            SpecTitleBarRefresh(null, true);
        }

        public void SaveSettings()
        {
            // Saves the column settings of both list views.
            m_SpecListView.SaveColumnSetting();
            m_PartSizesListView.SaveColumnSettings();
        }
        
        /// <summary>
        /// This function does the cleanup work for spec sheet editor
        /// </summary>
        public void ClearESW()
        {
            // Clears the displays and buttons, then disposes the open spec and empties its file
            // names; the next refresh opens the spec again.
            ClearPartListView();
            ClearPartProperties();
            EnableAllButton(false);
            ReleaseSpecification();
        }
        /// <summary>
        /// This property returns the current spec file
        /// </summary>
        public PipePartSpecification CurrentSpecificiation
        {
            get
            {
                // Null when no spec is open, including after ClearESW.
                return m_PartSpecification;
            }
        }
        #endregion
    }
}
