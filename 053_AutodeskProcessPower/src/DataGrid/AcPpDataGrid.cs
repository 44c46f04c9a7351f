/*
 * Hosts the plant data manager palette inside AutoCAD and gathers the static helpers its grid
 * uses. Commands and callers go through ShowPnPDataManager or InitializePnPDataManager, which
 * create one shared palette set and main frame on first use and afterwards only switch project
 * part and mode on them. The static fields ps and m_dataGridMainFrame are that shared state, and
 * many helpers do nothing while the frame is null. Export helpers check a project's sync state,
 * pick and validate a target file, then hand report data sets to ExcelManager; import shows a file
 * dialog and switches the frame to ReportView before the grid takes over. Loading the palette
 * settings installs a thread message hook that clears highlighted grid rows on ESC, and destroying
 * the palette removes it.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using System.Windows.Forms;
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Acquisition;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataGrid;
using System.Security.AccessControl;
using Autodesk.ProcessPower.Common;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using PnPDataGrid.Properties;
using Autodesk.Windows;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Exception = System.Exception;
using TaskDialog = Autodesk.Windows.TaskDialog;
using TaskDialogButton = Autodesk.Windows.TaskDialogButton;
using TaskDialogIcon = Autodesk.Windows.TaskDialogIcon;
namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// Registered as an AutoCAD extension application. All fields are static, so the palette set,
    /// frame, hook handle and dialog flags exist once per loaded assembly, and the instance itself
    /// carries no state.
    /// </summary>
    public class AcPpDataGrid : IExtensionApplication
    {
        #region --- Class data ---

        /// <summary>
        /// Single palette set shared by every command. It is null until InitializePnPDataManager
        /// first runs, and DATAMANAGERCLOSE only hides it, so later calls reuse the same object.
        /// </summary>
        private static Autodesk.AutoCAD.Windows.PaletteSet ps = null;
        /// <summary>
        /// Main frame hosted in ps. It is created together with the palette set and read by almost
        /// every helper here, which mostly treat null as nothing to do.
        /// </summary>
        private static PnPDataGridMainFrame m_dataGridMainFrame = null;
        internal const string PipingProjectPartName = "Piping";
        internal const string PnIDProjectPartName = "PnId";
        /// <summary>
        /// Handle returned by SetWindowsHookEx. IntPtr.Zero means no hook is installed, which lets
        /// SetHook skip a second install and lets UnHook skip a second removal.
        /// </summary>
        private static IntPtr NextHookPtr = IntPtr.Zero;
        private const long ConnectionLostInterval = 10000; //10 s
        /// <summary>
        /// Extensions loaded into the frame's data manager right after the palette set is created.
        /// Terminate removes extensions again by the names the data manager reports, not by this
        /// array.
        /// </summary>
        static DMExtension[] extensions = new DMExtension[] { new DMExtension("PnID", "PnIDDataGrid.dll", "Autodesk.ProcessPower.PnIdDataManager.DataManager"), new DMExtension("Piping", "PnP3dDataManager.dll", "PnP3dDataManager.PnP3dDataManagerApplication")};
        public static bool m_bDataGridViewCellFirstClick = true;
        /// <summary>
        /// Whether the import info dialog appears before the import file dialog. It is cleared when
        /// the user ticks the dialog's checkbox, and ps_Save and ps_Load persist it as
        /// ShowImportInfo.
        /// </summary>
        public static bool m_bShowImportInfoDlg = true;
        /// <summary>
        /// Persisted with the palette as ShowResetColumnOrderInfo. The stored value is 1 when the
        /// dialog is suppressed, so a setting read as 0 means show.
        /// </summary>
        public static bool m_bShowResetColumnOrderDlg = true;
        /// <summary>
        /// Delegate passed to SetWindowsHookEx. Holding it in a static field keeps it from being
        /// garbage-collected while native code can still call it.
        /// </summary>
        private static HookProc MsgHookProc = null;
        //UI
        private static readonly int GetMessageHookType = 3; // WH_GETMESSAGE constant
        private static readonly int ESCCHARCODE = 27;
        private static readonly short WM_KEYDOWN = 256;
        private static readonly int WINDOWHANDLEOFFSET = 0x0;
        private static readonly int MESSAGEOFFSET = IntPtr.Size;
        private static readonly int CHARCODEOFFSET = IntPtr.Size * 2;

        /// <summary>
        /// Environment.TickCount at the last connection-lost message box. HandleException shows no
        /// further box until ConnectionLostInterval has passed since this value.
        /// </summary>
        private static long s_disconnectTs = 0;

        /// <summary>
        /// Button ids of the replace-existing-file task dialog, as returned by ShowReplacingDlg.
        /// CheckFullFileName keeps the chosen path on eReplace, switches to the proposed numbered
        /// name on eKeep, and treats any other value as cancel.
        /// </summary>
        public enum ReplacingDialogReturnValue
        {
            eReplace = 1001,
            eNotReplace = 1002,
            eKeep = 1003,
            eCancel = 2,
        };

        #endregion

        #region --- Class methods ---

        #region --- Entry and exit ---

        public AcPpDataGrid()
        {
        }

        /// <summary>
        /// IExtensionApplication.Initialize method
        /// </summary>
        void IExtensionApplication.Initialize()
        {
        }

        /// <summary>
        /// IExtensionApplication.Terminate method
        /// </summary>
        void IExtensionApplication.Terminate()
        {
            // Extensions are removed only when the frame and its data manager exist, because they
            // are only ever loaded into that data manager during palette creation.
            if (m_dataGridMainFrame != null && m_dataGridMainFrame.DataManager != null)
            {
                TerminateDMExtensions(m_dataGridMainFrame.DataManager);
            }
        }
        private static void InitializeDMExtensions(PnPDataManager.PnPDataManager dm)
        {
            // Extensions load in array order. An exception here reaches the try block in
            // InitializePnPDataManager, which catches and ignores it.
            foreach (DMExtension e in extensions)
            {
                dm.LoadExtension(e);
            }
        }

        private static void TerminateDMExtensions(PnPDataManager.PnPDataManager dm)
        {
            // Removes every extension the data manager currently lists, whether or not it came
            // from the extensions array.
            foreach (string s in dm.ExtensionNames)
            {
                dm.RemoveExtension(s);
            }
        }

        #endregion

        #region --- Utils ---
        public static PnPDataGridMainFrame MainFrame
        {
            get { return m_dataGridMainFrame; }
        }

        /// <summary>
        /// Falls back to DrawingView while no frame exists, so callers get a usable control type
        /// before the palette has ever been opened.
        /// </summary>
        public static PnPControlType ControlType
        {
            get
            {
                if (m_dataGridMainFrame != null)
                {
                    return m_dataGridMainFrame.ControlType;
                }

                // default control type
                return PnPControlType.DrawingView;
            }
        }

        /// <summary>
        /// Project part the frame currently shows, or null before the palette exists.
        /// ShowPnPDataManager compares against it by reference to detect that the palette already
        /// shows the requested part.
        /// </summary>
        public static Project ProjectPart
        {
            get
            {
                if (MainFrame != null)
                {
                    return MainFrame.ProjectPart;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the PnId project part with the piping part's database attached to the PnId
        /// database under the name Piping, so report queries run on the PnId database can also
        /// reach piping tables. It returns null for a null project or when the plant project has no
        /// PnId part. Without a piping part, or when that part has no data links manager or
        /// database, the PnId part comes back without an attachment.
        /// </summary>
        internal static Project PrepareProjectPartForReport(Project prj)
        {
            if (prj == null)
            {
                return null;
            }
            PlantProject plantprj = prj.OwnerPlantProject;
            Project pnidPrj = GetPnIdProjectPart(prj);
            if (pnidPrj == null)
            {
                return null;
            }

            PnPDatabase pandiddb = pnidPrj.DataLinksManager.GetPnPDatabase();
            //merge piping database
            if (plantprj.ProjectParts.Contains(PipingProjectPartName))
            {
                DataLinks.DataLinksManager dlm = plantprj.ProjectParts[PipingProjectPartName].DataLinksManager;
                if (dlm != null)
                {
                    PnPDatabase pipedb = dlm.GetPnPDatabase();
                    if (pipedb != null)
                    {
                        pandiddb.AttachDatabase(PipingProjectPartName, pipedb);
                    }
                }
            }

            return pnidPrj;
        }

        /// <summary>
        /// Finds the project part whose database is the very instance that owns tab, compared by
        /// reference. Returns null when no part of the plant project matches.
        /// </summary>
        internal static Project FindTableProjectPart(PlantProject plantprj, PnPTable tab)
        {
            Project tabPrj = null;
            foreach (Project prj in plantprj.ProjectParts)
            {
                if (prj.DataLinksManager.GetPnPDatabase() == tab.Database)
                {
                    tabPrj = prj;
                    break;
                }
            }
            return tabPrj;
        }


        /// <summary>
        /// Looks the PnId part up among the parts of the owning plant project. Any part of the same
        /// plant project, including the PnId part itself, therefore maps to the same result, and
        /// the result is null when the plant project has no such part.
        /// </summary>
        public static Project GetPnIdProjectPart(Project prj)
        {
            PlantProject plantPrj = prj.OwnerPlantProject;
            Project pnidPrj = null;
            if (plantPrj.ProjectParts.Contains(PnIDProjectPartName))
            {
                pnidPrj = plantPrj.ProjectParts[PnIDProjectPartName];
            }

            return pnidPrj;
        }

        /// <summary>
        /// Show DataGrid Palette
        /// </summary>
        public static void DataGridCommand()
        {
            if (string.Compare(PnPProjectUtils.GetActiveDocumentType(), "Ortho", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return; // Should not show data manager in active ortho drawing
            }
            // display the DataGrid palette
            Project prjDrawing = PnPProjectUtils.GetProjectPartForCurrentDocument();
            // Mode and project part carry over from an existing frame. A frame with a non-empty
            // DataModeId keeps its mode, and when the current document belongs to no project part,
            // the frame's last part is reused. Otherwise the palette opens in DrawingView for the
            // document's part.
            string modeId = "DrawingView";
            if (m_dataGridMainFrame != null && !string.IsNullOrEmpty(m_dataGridMainFrame.DataModeId))
            {
                modeId = m_dataGridMainFrame.DataModeId;
                if (prjDrawing == null && m_dataGridMainFrame.ProjectPart != null)
                {
                    prjDrawing = m_dataGridMainFrame.ProjectPart;
                }
            }
            // A part that is still null here ends in the failed-to-open warning inside
            // ShowPnPDataManager.
            ShowPnPDataManager(prjDrawing, modeId);
        }

        /// <summary>
        /// Session-context command. It does nothing until the palette frame exists and otherwise
        /// leaves the zooming to the frame.
        /// </summary>
        [CommandMethod("PnPDataGrid", "ZOOMTOENTITY", "ZOOMTOENTITY", CommandFlags.Session)]
        public static void zoomToEntity()
        {
            if (m_dataGridMainFrame == null)
            {
                return;
            }

            m_dataGridMainFrame.zoomToEntity();
        }

        /// <summary>
        /// UsePickSet keeps the current pickfirst selection available while the command runs. The
        /// frame does the highlighting, and nothing happens without a frame.
        /// </summary>
        [CommandMethod("PnPDataGrid", "SELECTINDATAGRID", "SELECTINDATAGRID", CommandFlags.Session | CommandFlags.UsePickSet)]
        public static void selectInDatagrid()
        {
            if (m_dataGridMainFrame == null)
            {
                return;
            }

            m_dataGridMainFrame.HighlightSelected();
        }

        /// <summary>
        /// Close the DataGrid palette
        /// </summary>
        [CommandMethod("PnPDataGrid", "DATAMANAGERCLOSE", "DATAMANAGERCLOSE", CommandFlags.Modal)]
        public static void DataGridCloseCommand()
        {
            // Only hides the palette. ps and the frame stay alive, so the next show reuses them
            // with their last part and mode.
            if (ps != null)
            {
                ps.Visible = false;
            }
        }

        public static void RefreshPnPDataManager()
        {
            // Refreshes only while the palette is visible; a hidden palette is left as it is.
            if (ps != null && ps.Visible == true)
            {
                m_dataGridMainFrame.RefreshFrame(true);
            }
        }


        #region Helpers
        /// <summary>
        /// Walks from the named class's table up through BaseTable until some table has an
        /// acquisition definition for its own name plus propertyName. A property acquired on a base
        /// class is therefore found for derived classes too. Returns null for a null project or
        /// when no table in the chain has a definition.
        /// </summary>
        public static PnPAcquisitionDefinition GetAcqDefFromClassName(Project prj, string className, string propertyName)
        {
            if (prj == null)
            {
                return null;
            }

            PnPTable tab = prj.DataLinksManager.GetPnPDatabase().Tables[className];
            while (tab != null)
            {
                PnPAcquisitionDefinition acqDef = prj.GetAcquisitionDefinition(new PnPObjectProperty(tab.Name, propertyName));
                if (acqDef != null)
                {
                    return acqDef;
                }
                tab = tab.BaseTable;

            }

            return null;
        }

        /// <summary>
        /// Returns true only for a non-null, loaded project. The error message naming the project
        /// XML file appears only when bShowMessage is set and a project object exists, so a null
        /// project fails silently.
        /// </summary>
        internal static bool CheckProjectStatus(Project project, bool bShowMessage)
        {
            if (project != null && project.Isloaded() == true)
            {
                return true;
            }

            if (bShowMessage && project != null)
            {
                MessageBox.Show(
                    String.Format(PnPDataGrid.Properties.Resources.IDS_ProjectLoadError_Text, project.ProjectXmlFile),
                    PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }

            return false; // LoadError
        }
        #endregion


        /// <summary>
        /// Show DataGrid
        /// </summary>
        /// <param name="projectPart"></param>
        /// <param name="modeId"></param>
        public static void ShowPnPDataManager(Project projectPart, string modeId)
        {
            // A null part, for example a drawing that belongs to no project part, shows the
            // warning task dialog instead of opening the palette.
            if (projectPart == null)
            {
                ShowFailedToOpenDataManagerWarningDialog();
                return;
            }

            // if the palette already shows this project part and mode, just unroll it
            if (projectPart == ProjectPart
                && m_dataGridMainFrame != null
                && m_dataGridMainFrame.DataModeId == modeId
                && ps != null
                && ps.Visible)
            {
                // Reaching this point means the same part and mode are already visible, so the
                // only change needed is to unroll a rolled-up palette.
                if (ps.RolledUp)
                {
                    ps.RolledUp = false;
                }

                return;
            }

            // check project status
            bool bRet = CheckProjectStatus(projectPart, false);
            // The project must be loaded before the palette is initialized for it. The check runs
            // without its own message because the warning dialog follows.
            if (bRet == false)
            {
                ShowFailedToOpenDataManagerWarningDialog();
                return;
            }

            // init palette
            InitializePnPDataManager(projectPart, modeId, true, DockSides.None, false);
        }

        /// <summary>
        /// Loads the task dialog named PnPDataGrid.FailedToOpenDataManagerWarning from the
        /// PnPTaskDialogs.xaml resource of this assembly, using a relative URI built from the
        /// assembly's full name. It shows the dialog owned by the AutoCAD main window and with that
        /// window's icon.
        /// </summary>
        public static void ShowFailedToOpenDataManagerWarningDialog()
        {
            TaskDialog failedToOpenDataManagerWarning = TaskDialog.CreateFromFile(
                                            new Uri(System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPTaskDialogs.xaml",
                                                                                UriKind.Relative), 
                                                                                "PnPDataGrid.FailedToOpenDataManagerWarning", null);
            failedToOpenDataManagerWarning.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
            failedToOpenDataManagerWarning.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
        }

        /// <summary>
        /// The first call creates the palette set and frame; later calls only pass the new part,
        /// mode and refresh flag to the existing frame. In both cases the palette's visibility is
        /// then set from bMakeVisible, and a rolled-up palette is unrolled. Exceptions during
        /// creation are caught and ignored.
        /// </summary>
        internal static void InitializePnPDataManager(Project projectPart, string modeId,
            bool bMakeVisible, DockSides docside, bool bRefresh)
        {
            if (ps == null)
            {
                try
                {
                    // create and initialize the palette
                    Guid psId = new Guid("{74DEBD16-E8CD-494b-ADF1-3E771BCFA8C6}");
                    // The palette set is created with a fixed id. Its Load and Save events, wired
                    // below, receive a configuration section to read and write settings.
                    ps = new Autodesk.AutoCAD.Windows.PaletteSet("", psId);
                    if (null == ps)
                    {
                        return;
                    }

                    ps.Name = PnPDataGrid.Properties.Resources.IDS_PSNAME;

                    // Load reads the persisted dialog flags and installs the ESC hook, Save writes
                    // the flags back, and destroying the palette set removes the hook.
                    ps.Load += ps_Load;
                    ps.Save += ps_Save;
                    ps.PaletteSetDestroy += ps_PaletteSetDestroy;
                    ps.Style = PaletteSetStyles.ShowPropertiesMenu |
                                      PaletteSetStyles.ShowAutoHideButton |
                                      PaletteSetStyles.ShowCloseButton;

                    ps.DockEnabled = DockSides.Left | DockSides.Right | DockSides.Top | DockSides.Bottom;

                    // The frame wraps the palette set. Its part and mode are assigned before it is
                    // added to the palette, before the extensions are loaded, and before
                    // DMInitializing is fired.
                    m_dataGridMainFrame = new PnPDataGridMainFrame(ps);

                    if (m_dataGridMainFrame == null)
                    {
                        return;
                    }
                    m_dataGridMainFrame.ProjectPart = projectPart;
                    m_dataGridMainFrame.DataModeId = modeId;

                    m_dataGridMainFrame.SyncTheme();

                    ps.Add("PnPDataGrid", m_dataGridMainFrame);
                    ps.StateChanged += ps_StateChanged;
                    // The minimum size is 300 wide and six grid rows high. With a row template
                    // height of 22 pixels, that is 300 by 132.
                    int rowHeight = m_dataGridMainFrame.gridView.GridView.RowTemplate.Height;
                    ps.MinimumSize = new Size(300, rowHeight * 6);
                    // Because docside is reset here, a palette created by this call is never
                    // docked to the bottom below. Only calls on an already existing palette can
                    // request bottom docking.
                    docside = DockSides.None;

                    // Extensions load into the frame's data manager before the DMInitializing
                    // application event is fired.
                    InitializeDMExtensions(m_dataGridMainFrame.DataManager);
                    
                    // Restores the requested mode if the frame's DataModeId is empty at this
                    // point.
                    if (String.IsNullOrEmpty(m_dataGridMainFrame.DataModeId))
                    {
                        m_dataGridMainFrame.DataModeId = modeId;
                    }

                    PnPDataManager.PnPDataManager.FireDataManagerApplicationEvent(m_dataGridMainFrame.DataManager,
                        new PnPDataManagerApplicationEventArgs(m_dataGridMainFrame.DataManager, PnPDMOperationType.DMInitializing));
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // data manager is already initialized, just set the project part/mode
                if (m_dataGridMainFrame != null)
                {
                    // The existing frame switches part and mode itself. bRefresh is forwarded, and
                    // import passes true for it.
                    m_dataGridMainFrame.SetProjectPartAndControl(projectPart, modeId, bRefresh);
                }
            }

            // Runs for both a new and an existing palette. With bMakeVisible false the palette is
            // hidden even if it was visible; export and import initialize it this way.
            ps.Visible = bMakeVisible;

            if (ps.RolledUp)
            {
                ps.RolledUp = false;
            }
            
            // Bottom docking sizes the palette to 300 wide and 19.5 rows high, truncated to an
            // int. A 21-pixel row template gives 409.5, stored as 409.
            if (docside == DockSides.Bottom)
            {
                // Calc width and height
                int rowHeight = m_dataGridMainFrame.gridView.GridView.RowTemplate.Height;
                ps.Size = new Size(300, ((int)(rowHeight *19.5)));
                ps.Dock = DockSides.Bottom;
            }
        }

        /// <summary>
        /// Calls SyncTheme on the frame each time the palette set reports the Show state, in
        /// addition to the call made at creation.
        /// </summary>
        private static void ps_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (e.NewState == StateEventIndex.Show && m_dataGridMainFrame != null)
            {
                m_dataGridMainFrame.SyncTheme();
            }
        }


        /// <summary>
        /// No-op until the frame exists.
        /// </summary>
        public static void SaveGridStatus()
        {
            if (m_dataGridMainFrame != null)
            {
                m_dataGridMainFrame.SaveGridViewStatus();
            }
        }


        /// <summary>
        /// SetPsKeepFocus					
        /// </summary>
        //  Set Palette Alwaye Keep focusOrNot,
        //  call before ShowModalDlg,
        //  call after ShowModalDlg close to reset
        public static void SetPsKeepFocus(bool isKeep)
        {
            ps.KeepFocus = isKeep;
        }

        #region Export Variables

        /// <summary>
        /// Splits the column name at its first dot into a qualifier and the rest. For example,
        /// Piping.Size gives qualifier Piping and name Size, and A.B.C gives A and B.C; with no dot
        /// the qualifier stays null. Both out values are set in every case, and the result says
        /// whether the unqualified name is a column of pnptab.
        /// </summary>
        public static bool ParseQualifiedColumnName(PnPTable pnptab, PnPColumn pnpcol, out string qualifier, 
            out string colname)
        {
            colname = pnpcol.Name;
            qualifier = null;
            int index = colname.IndexOf('.');
            if (index >= 0)
            {
                qualifier =  colname.Substring(0, index);
                colname = colname.Substring(index + 1);
            }

            return pnptab.AllColumns.Contains(colname);
        }

        /// <summary>
        /// Read-only columns include system columns
        /// 
        /// If column is PName or table is PnPDrawings, it is read-only
        /// </summary>
        public static bool IsReadOnlyColumn(DataLinks.DataLinksManager dlm, PnPTable tab, string colname)
        {
            // Checks run in order, and once one marks the column read-only the later checks are
            // skipped. The order is: the column's own IsReadOnly flag, an isReadOnly table
            // attribute equal to true in any case, a system column, and the weight rules below.
            bool ret = false;

            // for collectors to check the read only status
            if (!tab.AllColumns.Contains(colname))
            {
                // A name that is not a column of tab is reported as editable rather than raising
                // an error.
                return false;
            }
            PnPColumn col = tab.AllColumns[colname];

            if (col.IsReadOnly)
            {
                ret = true;
            }

            if (!ret && String.Compare("true", tab.GetColumnAttribute(col.Name, "isReadOnly"),
                StringComparison.OrdinalIgnoreCase) == 0)
            {
                ret = true;
            }

            if (!ret && IsSystemColumn(dlm, col))
            {
                ret = true;
            }

            // Prevent Editing of Related Columns - Adding Weight columns as filters 
            if (ret == false)
            {
                // Weight unit and linear weight unit columns are read-only on every table. Names
                // are lower-cased before comparing, so any casing matches.
                if (col.Name.ToLower().Equals("weightunit") || col.Name.ToLower().Equals("linearweightunit"))
                {
                    ret = true;
                }
                // Weight itself is read-only only on the listed tables, matched by lower-cased
                // name, or on any table that IsKindOf reports as Fasteners. Elsewhere it stays
                // editable.
                if (col.Name.ToLower().Equals("weight"))
                {
                    if (tab.Name.ToLower().Equals("engineeringitems") ||
                        tab.Name.ToLower().Equals("piperuncomponent") ||
                        tab.Name.ToLower().Equals("equipment") ||
                        tab.Name.ToLower().Equals("fasteners") ||
                        tab.Name.ToLower().Equals("pipe") ||
                        tab.Name.ToLower().Equals("pipebend") ||
                        tab.Name.ToLower().Equals("structuremember") ||
                        tab.Name.ToLower().Equals("steelstructure") ||
                        tab.IsKindOf("Fasteners"))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The order of checks decides the result. AcquisitionProperties counts as a system column
        /// on every table, even PnPDrawings, while any other PnPDrawings column does not. For all
        /// other tables, the result is whether the data links manager lists the column's owning
        /// table as a system table, and false when there is no manager.
        /// </summary>
        public static bool IsSystemColumn(DataLinks.DataLinksManager dlm, PnPColumn col)
        {
            if (PnPDatabase.CompareIdentifiers(col.Name, "AcquisitionProperties") == 0)
            {
                return true;
            }

            if (PnPDatabase.CompareIdentifiers(col.Table.Name, "PnPDrawings") == 0)
            {
                return false;
            }

            if (dlm != null)
            {
                return dlm.IsSystemTable(col.Table.Name);
            }

            return false;
        }

        /// <summary>
        /// Starts from the table's isHidden attribute, then lets handlers of the data manager's
        /// column status validation event decide. Unless a handler sets Cancel, the Visible value
        /// replaces the attribute result in either direction. Only a column that is still visible
        /// afterwards goes through the fixed rules, which can hide it but never show it again.
        /// </summary>
        public static bool IsHiddenColumn(Project prj, PnPTable tab, string colname)
        {
            // for collectors to check the read only status
            if (!tab.AllColumns.Contains(colname))
            {
                // Unknown column names are reported as visible.
                return false;
            }
            PnPColumn col = tab.AllColumns[colname];

            bool ret = false;

            string hidden = tab.GetColumnAttribute(col.Name, "isHidden");
            if (!string.IsNullOrEmpty(hidden) && string.Compare("true", hidden, StringComparison.OrdinalIgnoreCase) == 0)
            {
                ret = true;
            }

            // Now, perform column visibility validation
            if (AcPpDataGrid.MainFrame != null
                && AcPpDataGrid.MainFrame.DataManager != null)
            {
                PnPDataManager.PnPDataManager dm = AcPpDataGrid.MainFrame.DataManager;
                PnPDataGridColumnStatusValidationEventArgs args =
                    new PnPDataGridColumnStatusValidationEventArgs(dm, tab.Name, colname);
                dm.FireColumnStatusValidation(dm, args);
                if (args.Cancel == false)
                {
                    // An uncancelled validation overrides the isHidden attribute both ways. For
                    // example, an attribute of true together with Visible true leaves the column
                    // shown.
                    ret = !args.Visible;
                }
            }

            if (!ret)
            {
                // System columns, and columns whose owning table is PnPBase, are hidden. The PnPID
                // column is the exception and stays visible.
                if (IsSystemColumn(prj.DataLinksManager, col) ||
                    PnPDatabase.CompareIdentifiers(PnPDatabase.PnPBase, col.Table.Name) == 0)
                {
                    if (PnPDatabase.CompareIdentifiers(col.Name, PnPDatabase.PnPID) != 0)
                    {
                        ret = true;
                    }
                }
                
                // Piping component column shows Weight and Weight Unit (Linear Weight and Linear Weight Unit)
                if (PnPDatabase.CompareIdentifiers("support", col.Table.Name) == 0)
                {
                    // On columns owned by the support table, linear weight and its unit are
                    // hidden. The table name is matched with CompareIdentifiers, while the column
                    // names are compared lower-cased.
                    if (col.Name.ToLower().Equals("linearweight") || col.Name.ToLower().Equals("linearweightunit"))
                    {
                        ret = true;
                    }
                }

                // Area weight and its unit are hidden on every table.
                if (col.Name.ToLower().Equals("areaweight") || col.Name.ToLower().Equals("areaweightunit"))
                {
                    ret = true;
                }
            }

            return ret;
        }


        /// <summary>
        /// Normalizes an export path in place and decides whether export may go ahead. An empty
        /// directory part becomes the user's documents folder, and a name without a .csv or .xlsx
        /// extension gets .xlsx appended. A missing directory or a reserved name is refused with a
        /// warning, and an existing file must open for writing. For an existing non-csv file the
        /// replace dialog decides, and strFullName may then become the proposed numbered name.
        /// </summary>
        public static bool CheckFullFileName(ref string strFullName)
        {
            // An empty string is rejected before any Path method is called on it.
            if (strFullName.Length == 0)
            {
                return false;
            }

            string strDirName = Path.GetDirectoryName(strFullName).Trim();
            string strFileName = Path.GetFileName(strFullName).Trim();

            if (string.IsNullOrEmpty(strDirName))
            {
                // A bare file name such as report.xlsx therefore lands in the My Documents folder.
                strDirName = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            if (!Directory.Exists(strDirName))
            {
                MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_ENTER_VALID_DIR,
                    PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            try
            {
                FileInfo f = new FileInfo(strFileName);
                // The extension comparison is ordinal and case-sensitive. So report becomes
                // report.xlsx, and report.CSV becomes report.CSV.xlsx.
                if (string.Compare(f.Extension, ".csv", StringComparison.Ordinal) != 0
                    && string.Compare(f.Extension, ".xlsx", StringComparison.Ordinal) != 0)
                {
                    strFileName += ".xlsx";
                }
            }
            catch
            {
                MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_ENTER_VALID_FILENAME,
                    PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The reserved-name check applies to the name without its extension, after .xlsx may
            // already have been appended.
            if (strFileName != null && PnPCommonMgdHelper.IsReservedNames(Path.GetFileNameWithoutExtension(strFileName)))
            {
                MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_EXPORT_REPORT_RESERVED, strFileName),
                    PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }


            //Concat
            string driveName = Path.GetPathRoot(strDirName);
            // A directory that is itself a drive root, such as C:\, already ends in a separator,
            // so the name is appended directly: C:\ plus a.xlsx gives C:\a.xlsx. Any other
            // directory, and a root that starts with a backslash such as a network share, gets a
            // backslash inserted: C:\Reports gives C:\Reports\a.xlsx.
            if (string.Compare(driveName, strDirName, StringComparison.Ordinal) == 0
                && !driveName.StartsWith("\\", StringComparison.Ordinal))
            {
                strFullName = strDirName + strFileName;
            }
            else
            {
                strFullName = strDirName + @"\" + strFileName;
            }

            if (File.Exists(strFullName))
            {
                FileInfo fileInfo = new FileInfo(strFullName);
                try
                {
                    // Opening for write and closing at once tests whether the existing file can be
                    // written, without changing its content.
                    using (FileStream fs = fileInfo.OpenWrite())
                    {
                        // do nothing, just detect the file
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_READ_ONLY,
                       PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // if file extension is csv, user cann't choose to create another file.
                if (fileInfo.Extension != ".csv")
                {
                    string newFullFileName = string.Empty;
                    // The dialog proposes the next free numbered name in newFullFileName, and its
                    // result is matched against ReplacingDialogReturnValue.
                    int result = ShowReplacingDlg(IntPtr.Zero, strFullName, out newFullFileName);

                    if ((int)ReplacingDialogReturnValue.eReplace == result)
                    {
                        return true;
                    }
                    else if ((int)ReplacingDialogReturnValue.eKeep == result)
                    {
                        strFullName = newFullFileName;
                        return true;
                    }

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the replace-existing-file task dialog from resources and fills its placeholders
        /// with the file's name, folder, size in kilobytes, last-write time and a proposed new
        /// name. Returns the id of the button pressed. The proposed name's full path comes back in
        /// newFullFileName whatever the user chooses.
        /// </summary>
        public static int ShowReplacingDlg(IntPtr owner, string fileName, out string newFullFileName)
        {
            TaskDialog replaceExistingFilesDlg =
                TaskDialog.CreateFromFile(
                            new Uri(System.Reflection.Assembly.GetExecutingAssembly().FullName + ";component/Resources/PnPTaskDialogs.xaml",
                                    UriKind.Relative),
                            "PnPDataGrid.ReplaceExistingFiles", null);
            FileInfo fi = new FileInfo(fileName);
            string fileModified = fi.LastWriteTime.ToShortDateString() + " " + fi.LastWriteTime.ToShortTimeString();
            // The size is the byte count divided by 1024, formatted with the culture's N format.
            // For example, 2048 bytes gives 2.00 followed by the kilobyte label under a culture
            // with two decimal digits.
            string fileSize = (((double)fi.Length) / 1024.0).ToString("N") + " " + PnPDataGrid.Properties.Resources.IDS_KiloByte;

            string strNewName = string.Empty;
            // Numbering starts at 2 and rises until no file with that name exists. For data.xlsx,
            // with data (2).xlsx already present, the proposal is data (3).xlsx.
            int i = 2;
            do
            {
                strNewName = Path.GetFileNameWithoutExtension(fileName);
                strNewName = strNewName + " (" + i.ToString() + ")" + Path.GetExtension(fileName);
                newFullFileName = Path.Combine(Path.GetDirectoryName(fileName), strNewName);
                i = i + 1;
            }
            while (System.IO.File.Exists(newFullFileName));

            Dictionary<string, string> newFile = new Dictionary<string, string>();
            newFile.Add("File_Name", Path.GetFileName(fileName));
            newFile.Add("Folder_Name", Path.GetDirectoryName(fileName));
            newFile.Add("File_Size", fileSize);
            newFile.Add("Date_Modified", fileModified);
            newFile.Add("New_File_Name", strNewName);
            newFile.Add("n", "0");
            replaceExistingFilesDlg.VerificationText = null;
            replaceExistingFilesDlg.Load(newFile);
            replaceExistingFilesDlg.WindowIcon = Autodesk.AutoCAD.Windows.WindowExtension.GetIcon(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow);
            // A zero owner falls back to the AutoCAD main window.
            return replaceExistingFilesDlg.Show(owner == IntPtr.Zero ? Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle : owner);
        }

        /// <summary>
        /// A null project gives null; otherwise the project supplies the default property order for
        /// the mode and class.
        /// </summary>
        public static DataGridPersistNode GetDefaultOrderNode(Project prj, string modeid, string classname)
        {
            if (prj == null)
            {
                return null;
            }

            return prj.GetDefaultPropertyOrder(modeid, classname);
        }

        /// <summary>
        /// Show dialog to export data.
        /// Support merge all report files of the project, or export data grid view data.
        /// </summary>
        public static void ShowExportDataDlg(Project host, string filter,
                                    PnPControlType ctrlType, string sheetName)
        {
            try
            {
                // Maps the control type to a mode id. DrawingView and ProjectView keep their
                // names, and every other type, including custom views, exports as ReportView.
                string modeId = string.Empty;
                if (ctrlType == PnPControlType.DrawingView)
                {
                    modeId = "DrawingView";
                }
                else if (ctrlType == PnPControlType.ProjectView)
                {
                    modeId = "ProjectView";
                }
                else
                {
                    modeId = "ReportView";
                }

                // A cancelled sync prompt stops the export before any dialog appears. Export
                // continues when no sync is needed or after a download was attempted.
                bool bRet = SyncDataIfNeeded(host);
                if (!bRet)
                {
                    return; // Cancel export
                }

                // Export all reports of the project part to excel file
                if (ExcelManager.ExportControl == ExcelManager.ExportType.AllReport)
                {
                    // In all-report mode the dialog picks the sheets and the target file. Each
                    // chosen report name becomes one data set, read from its resolved report file
                    // with no extra filter.
                    ExportReportDataDlg dlg = new ExportReportDataDlg(host, ctrlType);

                    DialogResult dlgResult = DialogResult.None;
                    dlgResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg);
                    if (DialogResult.OK == dlgResult)
                    {
                        Hashtable hashNameFile = null;

                        string prjPartName = host.OwnerPlantProject.ProjectPartName(host);
                        // Create a list of Report DataSets (data sheets in the excel file)
                        List<ExportDataSet> exportDataSetsList = new List<ExportDataSet>();
                        // Fills hashNameFile with report names mapped to resolved file paths. A
                        // sheet name missing from the table yields a null file name for its data
                        // set.
                        ReportNodeNames(host, ref hashNameFile);
                        for (int i = 0; i < dlg.ExportSheetName.Count; i++)
                        {
                            string nodeName = dlg.ExportSheetName[i];
                            string strReportFileName = (string)hashNameFile[nodeName];
                            ReportDataSet dataSet = new ReportDataSet(nodeName, nodeName, host, strReportFileName, null);
                            exportDataSetsList.Add(dataSet);
                        }

                        // Export uses the static data manager. If none exists yet, the palette is
                        // initialized hidden in ReportView for the host part.
                        if (PnPDataManager.PnPDataManager.DataManager == null)
                        {
                            InitializePnPDataManager(host, "ReportView", false, DockSides.None, false);
                        }

                        ExcelManager excelManager = new ExcelManager(host, modeId, dlg.ExportFileName);
                        // This local ps shadows the palette set field. It holds the user's saved
                        // column order for this project and part, and its entry for modeId, when
                        // present, becomes the Excel manager's persisted view.
                        DataGridViewProjectPartState ps = new DataGridViewProjectPartState(host.ProjectName, prjPartName);
                        PnPDataGridColumnPersist dlColumnPersist = ps.GetUserColumnOrder();
                        if (dlColumnPersist != null)
                        {
                            excelManager.PersistView = dlColumnPersist[modeId];
                        }

                        excelManager.ExportDataSets(exportDataSetsList, false, PnPDataManager.PnPDataManager.DataManager);
                    }
                }
                else if (ExcelManager.ExportControl == ExcelManager.ExportType.ListReport)
                {
                    // List-report mode exports one sheet. Without an explicit sheetName the
                    // frame's current node is used, and without either one the method returns
                    // silently.
                    if (sheetName == null)
                    {
                        if (m_dataGridMainFrame == null || m_dataGridMainFrame.CurrentNodeName == null)
                        {
                            return;
                        }
                        sheetName = m_dataGridMainFrame.CurrentNodeName;
                    }

                    // Captures the mouse to the AutoCAD main window before the export file dialog
                    // is shown.
                    SetCapture(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);

                    string fileName = string.Empty;
                    if (ExportFileDialogShow(host, ctrlType, out fileName, sheetName))
                    {
                        Hashtable hashNameFile = null;

                        // Create a list of Report DataSets (data sheets in the excel file)
                        List<ExportDataSet> exportDataSetsList = new List<ExportDataSet>();
                        ReportNodeNames(host, ref hashNameFile);

                        // The report file is looked up by sheet name, and the caller's filter is
                        // passed to the data set, unlike the all-report path.
                        string strReportFileName = (string)hashNameFile[sheetName];
                        ReportDataSet dataSet = new ReportDataSet(sheetName, sheetName, host, strReportFileName, filter);
                        exportDataSetsList.Add(dataSet);

                        ExcelManager excelManager = new ExcelManager(host, modeId, fileName, sheetName);
                        excelManager.ExportDataSets(exportDataSetsList, false, PnPDataManager.PnPDataManager.DataManager);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Proposes the given name, or the project name followed by - SelectionList, and returns
        /// true only when the save dialog confirms a writable file; fileName then holds the chosen
        /// path. A null project returns false with an empty name.
        /// </summary>
        public static bool ExportFileDialogForSelectionList(Project project, string inputfileName, out string fileName)
        {
            bool ret = false;
            fileName = string.Empty;
            if (project == null)
            {
                return ret;
            }

            try
            {
                if (string.IsNullOrEmpty(inputfileName))
                    fileName = project.ProjectName + "- SelectionList";
                else
                    fileName = inputfileName;

                if (ShowExportToDialog(ref fileName))
                {
                    ret = true;
                }
            }
            catch (Exception)
            { }
            return ret;
        }

        /// <summary>
        /// Builds a default export file name and shows the save dialog. The base name is the active
        /// drawing's name without extension for DrawingView, the current data manager mode's text
        /// for CustomView, and otherwise the project name, which requires a loaded project. A sheet
        /// name is appended after a dash, as the class display name for drawing and project views.
        /// Without a sheet name, a localized report-data suffix is appended instead.
        /// </summary>
        public static bool ExportFileDialogShow(Project project, PnPControlType ctltype,
                                               out string fileName, string sheetName)
        {
            bool ret = false;
            fileName = string.Empty;
            if (project == null)
            {
                return ret;
            }

            try
            {
                if (ctltype == PnPControlType.DrawingView)
                {
                    fileName = Path.GetFileNameWithoutExtension(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name);
                }
                else if (ctltype == PnPControlType.CustomView)
                {
                    fileName = PnPDataManager.PnPDataManager.DataManager.DMModes.CurrentMode.ModeText;
                }
                else
                {
                    if (project == null || project.Isloaded() == false)
                    {
                        MessageBox.Show(
                            String.Format(PnPDataGrid.Properties.Resources.IDS_ProjectLoadError_Text, project.ProjectXmlFile),
                            PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;

                    }
                    fileName = project.ProjectName;
                }
                if (!string.IsNullOrEmpty(sheetName))
                {
                    if (ctltype == PnPControlType.DrawingView ||
                        ctltype == PnPControlType.ProjectView)
                    {
                        fileName = fileName + "-" + project.GetUniqueClassDisplayName(sheetName);
                    }
                    else
                    {
                        string displayName = string.Empty;
                        if (ctltype == PnPControlType.DrawingView
                            && project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(
                                AppStringTableReader.StringTableType.TableColumnName, sheetName, ref displayName) == true)
                        {
                            // for report data view, need to change the sheet name to display name.
                            sheetName = displayName;
                        }

                        fileName = fileName + "-" + sheetName;
                    }
                }
                else
                {
                    fileName = fileName + "-" + PnPDataGrid.Properties.Resources.IDS_ReportData;
                }

                // ShowExportToDialog may replace fileName with the chosen full path. Any exception
                // on the way leaves the result false.
                if (ShowExportToDialog(ref fileName))
                {
                    ret = true;
                }
            }
            catch (Exception)
            { }
            return ret;
        }


        /// <summary>
        /// Get the new file name and path
        /// </summary>
        public static bool ShowExportToDialog(ref string fileName)
        {
            // Save dialog restricted to xlsx and csv files, starting from the proposed name.
            PnPDatrGridNavDlg fileDlg = new PnPDatrGridNavDlg(PnPDataGrid.Properties.Resources.IDS_EXPORT_DlgTitle,
                fileName, "xlsx;csv",
                "Export", PnPDatrGridNavDlg.NavFileDialogFlags.SaveDialog);

            if (fileDlg.ShowDialog() == DialogResult.OK)
            {
                fileName = fileDlg.Filename;
                // check the file writable
                if (!IsWritable(fileDlg.Filename))
                {
                    // A chosen file that cannot be opened for writing is proposed again with the
                    // localized copy-of prefix, and the dialog reopens. This recursion continues
                    // until a writable file is chosen or the user cancels.
                    fileName = PnPDataGrid.Properties.Resources.IDS_COPY_OF + fileName;
                    return ShowExportToDialog(ref fileName);
                }

                return true;
            }
            return false;
        }


        /// <summary>
        /// Always returns a new collection and replaces the caller's hashtable with a new one
        /// mapping each report name to its resolved file path. Both stay empty for a null or
        /// unloaded project. An exception partway through leaves all the names but only the
        /// mappings added before it.
        /// </summary>
        internal static StringCollection ReportNodeNames(Project prj, ref Hashtable nodeNameFileName)
        {
            StringCollection scNodeNames = new StringCollection();
            nodeNameFileName = new Hashtable();
            try
            {
                if (prj != null && prj.Isloaded())
                {
                    scNodeNames = prj.GetReportNames();
                    foreach (string str in scNodeNames)
                    {
                        string strReportFileName = prj.GetReportResolvedPathName(str);
                        nodeNameFileName.Add(str, strReportFileName);
                    }
                }
            }
            catch (Exception)
            {
            }

            return scNodeNames;
        }

        /// <summary>
        /// A file that does not exist yet counts as writable. An existing file is tested by opening
        /// it for writing and closing it; a failure shows the read-only warning and returns false.
        /// </summary>
        internal static bool IsWritable(string Filename)
        {
            if (File.Exists(Filename))
            {
                FileInfo fileInfo = new FileInfo(Filename);
                FileSecurity fileSec = fileInfo.GetAccessControl();
                bool ret = fileInfo.IsReadOnly;

                try
                {
                    using (FileStream fs = fileInfo.OpenWrite())
                    {
                        // do nothing, just detect the file
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_READ_ONLY,
                       PnPDataGrid.Properties.Resources.IDS_EXPORT_ERROR,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Wraps the collection overload for a single name. A null or empty name is rejected
        /// without a prompt, and a name fixed after the user's choice is written back.
        /// </summary>
        internal static bool ValidSheetName(ref string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            StringCollection names = new StringCollection();
            names.Add(name);

            bool result = ValidSheetName(ref names);

            name = names[0];
            return result;
        }

        /// <summary>
        /// A name is invalid when it is longer than 31 characters or contains a character that Path
        /// reports as invalid in file names. At the first invalid name the user is asked once. Yes
        /// fixes every name in the collection with MakeValidSheetName and returns true, while No
        /// returns false at once. When all names are valid, true is returned with nothing changed.
        /// </summary>
        internal static bool ValidSheetName(ref StringCollection names)
        {
            bool isValid = true;
            foreach (string name in names)
            {
                if (name.Length > 31 || (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
                {
                    if (DialogResult.Yes ==
                        MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_ExportMessage_InvalidSheetName,
                        PnPDataGrid.Properties.Resources.IDS_Title_Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        isValid = false;
                        break;
                    }
                    else
                    {
                        return false; // Cancel
                    }
                }
            }

            if (!isValid)
            {
                for (int i = 0; i < names.Count; ++i)
                {
                    string name = names[i];
                    MakeValidSheetName(ref name);
                    names[i] = name;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes invalid file-name characters one at a time, then keeps only the last 31
        /// characters. For example, a 40-character name loses its first 9.
        /// </summary>
        private static void MakeValidSheetName(ref string name)
        {
            // remove invalid characters
            int pos = -1;
            while ((pos = name.IndexOfAny(Path.GetInvalidFileNameChars())) >= 0)
            {
                name = name.Remove(pos, 1);
            }

            // now remove excessive characters at beginning
            if (name.Length <= 31)
                return;

            name = name.Substring(name.Length - 31, 31);
        }
        #endregion Exert Varaiables

        #region operate database
        /// <summary>
        /// show import dlg, and import data from excel file
        /// </summary>
        public static void ImportReports(Project projectPart)
        {
            try
            {
                // save current mode id
                string curModeId = string.Empty;
                if (m_dataGridMainFrame != null)
                {
                    curModeId = m_dataGridMainFrame.DataModeId;
                }

                string fileName = string.Empty;
                SetCapture(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                // Only a confirmed file dialog starts the import. The mode id saved above restores
                // the frame if the grid's post-import work reports failure.
                if (ShowImportDlg(out fileName))
                {
                    // Unless the frame is already in ReportView, the palette is switched to that
                    // mode, hidden and refreshed. The project part is then set on the grid
                    // directly in either case.
                    if ((null == m_dataGridMainFrame) || m_dataGridMainFrame.DataModeId != "ReportView")
                    {
                        InitializePnPDataManager(projectPart, "ReportView", false, DockSides.None, true);
                    }
                    m_dataGridMainFrame.gridView.ProjectPart = projectPart;
                        
                    // operate in data grid view
                    if (!m_dataGridMainFrame.gridView.OperateAfterImport(null, fileName, String.Empty))
                    {
                        // DMV operations failed after import
                        // reset the original mode name
                        InitializePnPDataManager(projectPart, curModeId, false, DockSides.None, true);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Shows the import info dialog first unless the user has suppressed it, then an open
        /// dialog for xlsx and csv files. Returns true with the chosen path only on OK; cancel or
        /// any exception returns false with an empty name.
        /// </summary>
        internal static bool ShowImportDlg(out string fileName)
        {
            if (m_bShowImportInfoDlg)
            {
                DataGridInfoDialog importInfoDlg = new DataGridInfoDialog(InfoDialogs.ImportInfoDialog);
                // remember state of 'don't show again' checkbox, show info only when checkbox not checked 
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, importInfoDlg, false); // If the dialog is closed with esc/alt + f4, then checkbox state will be false and info will shown next time.
                // A ticked checkbox suppresses the info dialog on later imports, and ps_Save
                // persists that choice.
                m_bShowImportInfoDlg = !importInfoDlg.Checked;
                importInfoDlg.Dispose();
            }

            fileName = string.Empty;
            try
            {
                PnPDatrGridNavDlg fileDlg = new PnPDatrGridNavDlg(PnPDataGrid.Properties.Resources.IDS_ImportFromDlg_Title,
                    string.Empty, "xlsx;csv",
                    "Import", PnPDatrGridNavDlg.NavFileDialogFlags.OpenDialog);

                if (fileDlg.ShowDialog() == DialogResult.OK)
                {
                    fileName = fileDlg.Filename;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion operate database
        /// <summary>
        /// Looks for an installed Excel under HKLM Software\Microsoft\Office and, if none is found,
        /// under the 32-bit view Software\Wow6432Node\Microsoft\Office. It returns the version
        /// ExcelProductVersion reports; -1 means nothing was found or reading the registry failed.
        /// </summary>
        internal static decimal OfficeProductVersion
        {
            get
            {
                decimal version = -1.0M;
                try
                {
                    RegistryKey rk = Autodesk.AutoCAD.Runtime.Registry.LocalMachine.OpenSubKey("Software");
                    RegistryKey hk = rk.OpenSubKey("Microsoft");

                    if (hk != null)
                    {
                        hk = hk.OpenSubKey("Office");
                        if (hk != null)
                        {
                            version = ExcelProductVersion(hk);
                        }
                    }
                    if (version < 0.0M)
                    {
                        hk = rk.OpenSubKey("Wow6432Node");
                        if (hk != null)
                        {
                            hk = hk.OpenSubKey("Microsoft");
                            if (hk != null)
                            {
                                hk = hk.OpenSubKey("Office");
                                if (hk != null)
                                {
                                    version = ExcelProductVersion(hk);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //Do nothing.
                }

                return version;
            }
        }

        /// <summary>
        /// Scans the version subkeys of an Office key for one with Excel\InstallRoot whose Path
        /// value plus EXCEL.EXE exists as a file. A subkey name that parses as a decimal, such as
        /// 16.0, ends the scan at once. Otherwise Common\ProductVersion\LastProduct is read, its
        /// first two dotted parts are parsed, and the value is kept if it is larger than the
        /// current one. Any exception returns the value reached so far.
        /// </summary>
        internal static decimal ExcelProductVersion(RegistryKey rk)
        {
            RegistryKey verKey;
            RegistryKey excelKey;
            RegistryKey rkExcelExeKey;

            decimal officeVer = -1.0M;
            try
            {
                string[] names = rk.GetSubKeyNames();
                for (int i = 0; i < rk.SubKeyCount; ++i)
                {
                    verKey = rk.OpenSubKey(names[i]);
                    if (verKey != null)
                    {
                        excelKey = verKey.OpenSubKey("Excel");
                        if (excelKey != null)
                        {
                            rkExcelExeKey = excelKey.OpenSubKey("InstallRoot");

                            if (rkExcelExeKey != null && File.Exists((string)rkExcelExeKey.GetValue("Path") + "EXCEL.EXE"))
                            {
                                officeVer = 10.0M;
                                if (decimal.TryParse(names[i], out officeVer))
                                {
                                    break;
                                }

                                //Otherwise get product version as specified in Common/ProductVersion/LastProduct
                                else if (null != (excelKey = verKey.OpenSubKey("Common")))
                                {
                                    if (null != (rkExcelExeKey = excelKey.OpenSubKey("ProductVersion")))
                                    {
                                        string fullExcelVersion = (string)rkExcelExeKey.GetValue("LastProduct");
                                        int firstDotLoc = fullExcelVersion.IndexOf('.');
                                        // majorVerEnd is the position of the second dot, so the
                                        // substring keeps major and minor: 16.0.4266.1001 gives
                                        // 16.0.
                                        int majorVerEnd = fullExcelVersion.IndexOf('.', firstDotLoc + 1);
                                        decimal value = string.IsNullOrEmpty(fullExcelVersion) ? officeVer : decimal.Parse(fullExcelVersion.Substring(0, majorVerEnd));

                                        if (value > officeVer)
                                            officeVer = value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }
            return officeVer;
        }

        /// <summary>
        /// Setup QueryDefinition
        /// </summary>
        /// <param name="tab">table</param>
        /// <returns>QueryDefinition</returns>
        public static PnPQueryDefinition MakeProjectViewQueryDefinition(PnPTable tab)
        {
            // The query joins the table with drawing information, and its filter comes from
            // Utils.NotInPipeBendFilter for the table's database.
            PnPQuerySpecification qs = DataLinks.DataLinksManager.JoinWithDrawingInfo(new PnPTableQuerySpecification(tab.Name, null));

            PnPQueryDefinition d = new PnPQueryDefinition();
            d.Filter = Utils.NotInPipeBendFilter(tab.Database);
            d.QuerySpecification = qs;
            StringCollection sc = new StringCollection();

            // Selects every column of the table, and an extra PnID entry is added right after the
            // PnPID column. When PnPID is present, the select list therefore has one more name
            // than the table has columns.
            foreach (PnPColumn col in tab.AllColumns)
            {
                sc.Add(col.Name);
                if (PnPDatabase.CompareIdentifiers(PnPDatabase.PnPID, col.Name) == 0)
                {
                    sc.Add("PnID");
                }
            }
            d.SelectList = sc;

            return d;
        }

        /// <summary>
        /// Loads a saved query definition from the XML file and runs it against the PnId part's
        /// database, with the piping database attached by PrepareProjectPartForReport. Returns null
        /// when no database is found or on any exception.
        /// </summary>
        public static PnPDataView MakeReportDataView(Project p, string filename, string filter)
        {
            try
            {
                Project prj = PrepareProjectPartForReport(p);

                PnPQueryDefinition qd = PnPQueryDefinition.FromXmlFile(filename);

                PnPDatabase db = null;
                if (prj != null)
                {
                    db = prj.DataLinksManager.GetPnPDatabase();
                }
                if (db == null)
                {
                    return null;
                }

                // Build composite filter
                string resultFilter = null;
                // A caller filter is ANDed with the file's filter, so A=1 and B=2 give (A=1) and
                // (B=2). With no file filter the caller's filter is used alone, and an empty
                // caller filter leaves the file's filter as it is.
                if (!string.IsNullOrEmpty(filter))
                {
                    resultFilter = qd.Filter;
                    if (!string.IsNullOrEmpty(resultFilter))
                    {
                        resultFilter = String.Format("({0}) and ({1})", resultFilter, filter);
                    }
                    else
                    {
                        resultFilter = filter;
                    }
                }
                if (!string.IsNullOrEmpty(resultFilter))
                {
                    qd.Filter = resultFilter;
                }

                // Create a view - using a fresh query, with the new filter
                return new PnPDataView(new PnPQuery(db, qd));
            }
            catch (Exception)
            { }

            return null;
        }

        /// <summary>
        /// Destroying the palette removes the message hook that ps_Load installed.
        /// </summary>
        private static void ps_PaletteSetDestroy(Object sender, EventArgs e)
        {
            UnHook();
        }

        /// <summary>
        /// First notifies data manager handlers with the configuration section, then reads the two
        /// dialog flags, where 0 means show, and finally installs the ESC hook.
        /// </summary>
        private static void ps_Load(Object sender, PalettePersistEventArgs e)
        {
            if (MainFrame != null)
            {
                PnPDataManager.PnPDataManager.FireDataManagerApplicationEvent(MainFrame, new PnPDataManagerApplicationEventArgs(MainFrame.DataManager, PnPDMOperationType.DMLoad, e.ConfigurationSection));
            }

            m_bShowImportInfoDlg = (((int)e.ConfigurationSection.ReadProperty("ShowImportInfo", 0)) == 0);
            m_bShowResetColumnOrderDlg = (((int)e.ConfigurationSection.ReadProperty("ShowResetColumnOrderInfo", 0)) == 0);
            SetHook();
        }

        /// <summary>
        /// Mirrors ps_Load. Handlers are notified with the section first, then each flag is written
        /// as 1 when its dialog is suppressed and 0 when it is shown.
        /// </summary>
        private static void ps_Save(Object sender, PalettePersistEventArgs e)
        {
            if (MainFrame != null)
            {
                PnPDataManager.PnPDataManager.FireDataManagerApplicationEvent(MainFrame, new PnPDataManagerApplicationEventArgs(MainFrame.DataManager, PnPDMOperationType.DMSave, e.ConfigurationSection));
            }
            e.ConfigurationSection.WriteProperty("ShowImportInfo", !m_bShowImportInfoDlg ? 1 : 0);
            e.ConfigurationSection.WriteProperty("ShowResetColumnOrderInfo", !m_bShowResetColumnOrderDlg ? 1 : 0);
        }

        /// <summary>
        /// Decides whether export may proceed for a project managed by a document service. No
        /// service, a service named Default, or a signed-out service needs no sync. Otherwise any
        /// difference reported by GetToLocalDiffs triggers the prompt, and confirming downloads the
        /// head revision. A download error is only reported, so export still proceeds; false is
        /// returned only when the user cancels.
        /// </summary>
        internal static bool SyncDataIfNeeded(Project prj)
        {
            if (prj.OwnerPlantProject == null || prj.OwnerPlantProject.DocumentService == null
                || string.Compare(prj.OwnerPlantProject.DocumentService.Name, "Default", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            DocumentServer ds = prj.OwnerPlantProject.DocumentService;
            if (ds.SignedIn == false)
            {
                return true;
            }

            ProjectDifferences diffs = ds.GetToLocalDiffs(prj);
            if (diffs.AddedFiles.Count > 0 ||
                diffs.RemovedFiles.Count > 0 ||
                diffs.UpdatedFiles.Count > 0 ||
                diffs.AddedFolders.Count > 0 ||
                diffs.RemovedFolders.Count > 0 ||
                diffs.UpdatedFolders.Count > 0)
            {
                // Have data modifications, need to sync
                if (SyncTaskDialog(prj))
                {
                    try
                    {
                        PnPSyncConflicts conflicts = null;
                        ds.DownloadHeadRevision(prj, false, false, null, ref conflicts, default(System.Threading.CancellationToken));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(String.Format("Error {0}", ex.Message));
                    }
                }
                else
                {
                    return false; 
                }
            }

            return true;
        }


        /// <summary>
        /// Builds a warning task dialog with two custom buttons, 1001 for cancel and 1002 for
        /// export. Any result other than 1001 counts as consent.
        /// </summary>
        internal static bool SyncTaskDialog(Project prj)
        {
            TaskDialog dlg = new TaskDialog();

            dlg.WindowTitle = String.Format(PnPDataGrid.Properties.Resources.IDS_VAULT_EXPORT_TITLE, prj.OwnerPlantProject.Name);
            dlg.MainInstruction = PnPDataGrid.Properties.Resources.IDS_VAULT_EXPORT_MAIN;
            dlg.MainIcon = TaskDialogIcon.Warning;
            dlg.EnableHyperlinks = true;

            dlg.ContentText = PnPDataGrid.Properties.Resources.IDS_VAULT_EXPORT_CONTENT;


            TaskDialogButton btnCancel = new TaskDialogButton();
            btnCancel.ButtonId = 1001;
            btnCancel.ButtonText = PnPDataGrid.Properties.Resources.IDS_VAULT_EXPORT_BTN_CANCEL;
            TaskDialogButton btnOK = new TaskDialogButton();
            btnOK.ButtonId = 1002;
            btnOK.ButtonText = PnPDataGrid.Properties.Resources.IDS_VAULT_EXPORT_BTN_EXPORT;

            dlg.Buttons.Add(btnCancel);
            dlg.Buttons.Add(btnOK);

            if (dlg.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle) == 1001)
            {
                return false;
            }

            return true;
        }

        private static void ps_Close(Object sender, PalettePersistEventArgs e)
        {
            UnHook();
        }

        /// <summary>
        /// Reports AutoCAD as busy only when at least one drawing is open and the application is
        /// not quiescent. The warning, when requested, is parented to wnd.
        /// </summary>
        public static bool IsAcadBusy(bool bShowWarning, IWin32Window wnd)
        {
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 0)
            {
                // No open drawings, no danger here
                return false;
            }

            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.IsQuiescent == true)
            {
                // Acad is not busy
                return false;
            }

            if (bShowWarning == true)
            {
                MessageBox.Show(wnd,
                    PnPDataGrid.Properties.Resources.IDS_AutoCADBusy_Text,
                    PnPDataGrid.Properties.Resources.IDS_Title_Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            return true;
        }

        #region Keyboard hook to handle ESC key
        /// <summary>
        /// Installs a WH_GETMESSAGE hook for the current thread only, with no module handle. A
        /// second call while a hook is installed does nothing.
        /// </summary>
        private static void SetHook()
        {
            if (NextHookPtr != IntPtr.Zero)
            {
                return;
            }

            MsgHookProc = new HookProc(GetMsgProc);
            NextHookPtr = SetWindowsHookEx(GetMessageHookType, MsgHookProc, IntPtr.Zero, GetCurrentThreadId());
        }

        // Free Windows resource when program unload
        private static void UnHook()
        {
            // Resetting the handle to zero lets a later ps_Load install the hook again.
            if (NextHookPtr != IntPtr.Zero)
            {
                UnhookWindowsHookEx(NextHookPtr);
                NextHookPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Runs for every message retrieved on the AutoCAD main thread. lparam points to a MSG
        /// structure, read by offsets scaled to the pointer size: window handle at 0, message at
        /// one pointer size, wParam at two pointer sizes, matching the MSG layout of the running
        /// process. CallNextHookEx must always be reached so other hooks in the chain
        /// still see the message.
        /// </summary>
        private static IntPtr GetMsgProc(int code, IntPtr wparam, IntPtr lparam)
        {
            // Only an ESC key-down whose target window is a child of the active document's window
            // clears the grid's row highlighting. Messages are examined only while a document is
            // active.
            if (Marshal.ReadInt16(lparam, MESSAGEOFFSET) == WM_KEYDOWN
                && Marshal.ReadInt32(lparam, CHARCODEOFFSET) == ESCCHARCODE
                && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != null)
            {
                IntPtr acdbMainWin = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Window.Handle;
                IntPtr hwnd = Marshal.ReadIntPtr(lparam, WINDOWHANDLEOFFSET);
                if (acdbMainWin == GetParent(hwnd))
                {
                    if (m_dataGridMainFrame != null)
                    {
                        m_dataGridMainFrame.gridView.UnHighlightSelectedRows();
                    }
                }
            }
            return CallNextHookEx(NextHookPtr, code, wparam, lparam);
        }
        #endregion

        /// <summary>
        /// Signature shared by GetMsgProc and the function pointer marshalled to SetWindowsHookEx.
        /// </summary>
        internal delegate IntPtr HookProc(int code, IntPtr wparam, IntPtr lparam); // DLL callback prototype

        [DllImport("user32", EntryPoint = "SetCapture")]
        public static extern int SetCapture(IntPtr hWnd);
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        [DllImport("User32.dll")]
        internal static extern void UnhookWindowsHookEx(IntPtr handle);

        [DllImport("User32.dll")]
        internal static extern IntPtr SetWindowsHookEx(int idHook, [MarshalAs(UnmanagedType.FunctionPtr)] HookProc lpfn, IntPtr hinstance, int threadID);

        [DllImport("User32.dll")]
        internal static extern IntPtr CallNextHookEx(IntPtr handle, int code, IntPtr wparam, IntPtr lparam);

        [DllImport("User32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        #region Exceptions Handling
        /// <summary>
        /// Connection-lost errors get a message box with the main text and each inner exception
        /// message on its own line. A new box appears only after ConnectionLostInterval has passed
        /// since the last one, and repeats inside that interval are dropped. Every other exception,
        /// including other PnPException codes, is only written to the trace.
        /// </summary>
        internal static void HandleException(Exception ex)
        {
            if (ex is PnPException)
            {
                PnPException pnpEx = ex as PnPException;
                if (pnpEx.ErrorCode == PnPCompletionStatus.ConnectionLost)
                {
                    if (System.Environment.TickCount - s_disconnectTs > ConnectionLostInterval)
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
                        sb.Append(PnPDataGrid.Properties.Resources.IDS_ERR_CONNECTION_LOST);
                        Exception innerEx = ex.InnerException;
                        while (innerEx != null)
                        {
                            sb.Append("\n");
                            sb.Append(innerEx.Message);
                            innerEx = innerEx.InnerException;
                        }
                        MessageBox.Show(sb.ToString(), PnPDataGrid.Properties.Resources.IDS_ERR_CONNECTION_LOST_TITLE);
                        s_disconnectTs = Environment.TickCount;
                    }
                    return;
                }
            }

            Trace.WriteLine(String.Format("DM Exception <{0}>", ex.Message));
        }
        #endregion
        #endregion
        #endregion
    }
}
