using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The plug-in start of the project manager UI: the host makes one Commands, whose Initialize registers it (the
    /// commands find it in CmdInstances), follows the application's current project and keeps the palette's three
    /// tabs (project manager, ortho, iso), made when first asked for (GetProjectManager).
    /// </summary>
    public partial class Commands
    {
        #region Settings: system variables and their values
        internal const string PLANTP360SYNCNOTIFICATIONS = "PLANTP360SYNCNOTIFICATIONS";
        internal const string PLANTP360SYNCXREFINTERVAL = "PLANTP360SYNCXREFINTERVAL";
        internal const string PLANTP360SYNCPROJECTINTERVAL = "PLANTP360SYNCPROJECTINTERVAL";
        internal const string PLANTP360AUTOCHECKOUT = "PLANTP360AUTOCHECKOUT";
        internal const string PLANTP360AUTOCHECKIN = "PLANTP360AUTOCHECKIN";
        internal const string PLANTP360ENFORCEWORKINGFOLDER = "PLANTP360ENFORCEWORKINGFOLDER";
        internal const string PLANTP360WORKINGFOLDER = "PLANTP360WORKINGFOLDER";
        internal const string PLANTVAULTSYNCNOTIFICATIONS = "PLANTVAULTSYNCNOTIFICATIONS";
        internal const string PLANTVAULTSYNCXREFINTERVAL = "PLANTVAULTSYNCXREFINTERVAL";
        internal const string PLANTVAULTSYNCPROJECTINTERVAL = "PLANTVAULTSYNCPROJECTINTERVAL";
        internal const string PLANTVAULTVIZCREATE = "PLANTVAULTVIZCREATE";
        internal const string PLANTVAULTVIZAPPLYTOALL = "PLANTVAULTVIZAPPLYTOALL";
        internal const string PLANTVAULTVIZCONTENT = "PLANTVAULTVIZCONTENT";
        internal const string PLANTDATABASEGRANT = "PLANTDATABASEGRANT";

        // Notification settings are bit sets (0..7): NotifyAlways refreshes without asking, the default 4 shows the tray.
        internal const int NotifyAlways = 1;
        public const int PNP_VAULT_SETTING_ERROR = 0;
        public const int PNP_VAULT_SETTING_NOTIFY = 4;
        public const int PNP_VAULT_SETTING_PROMPT_ALWAYS = 7;

        // Vault visualization content (PLANTVAULTVIZCONTENT), see VisualizationAttachment.
        internal const int PNP_VAULT_VIZ_EMPTY = 0;
        internal const int PNP_VAULT_VIZ_REFERENCE_LAYOUT_ONLY = 1;
        internal const int PNP_VAULT_VIZ_ONLY = 2;
        internal const int PNP_VAULT_VIZ_FULL_INSERT = 3;

        // Sync check intervals in seconds.
        public const int MinXrefSyncInterval = 30;
        internal const int DefaultProjectSyncInterval = 900;
        #endregion

        /// <summary>When drawings of a cloud project are checked in: 1 when saved, 2 when closed, 0 by hand (the default).</summary>
        public static int P360AutoCheckInMode
        {
            get
            {
                try
                {
                    object value = Application.GetSystemVariable(PLANTP360AUTOCHECKIN);
                    return value == null ? 0 : Convert.ToInt32(value);
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
            set
            {
                if (value < 0 || value > 2)
                    return;
                try { Application.SetSystemVariable(PLANTP360AUTOCHECKIN, value); }
                catch (System.Exception) { }
            }
        }

        /// <summary>Whether cloud projects must be kept in the working folder below (off by default).</summary>
        public static bool P360EnforceWorkingFolder
        {
            get
            {
                try
                {
                    object value = Application.GetSystemVariable(PLANTP360ENFORCEWORKINGFOLDER);
                    return value != null && Convert.ToBoolean(value);
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            set
            {
                try { Application.SetSystemVariable(PLANTP360ENFORCEWORKINGFOLDER, Convert.ToInt32(value)); }
                catch (System.Exception) { }
            }
        }

        /// <summary>The folder cloud projects are kept in on this machine (empty when none is set).</summary>
        public static string P360WorkingFolder
        {
            get
            {
                try
                {
                    return Convert.ToString(Application.GetSystemVariable(PLANTP360WORKINGFOLDER)) ?? string.Empty;
                }
                catch (System.Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try { Application.SetSystemVariable(PLANTP360WORKINGFOLDER, value ?? string.Empty); }
                catch (System.Exception) { }
            }
        }

        #region The instance and the palette
        /// <summary>The Commands instances the host made, by command group.</summary>
        public static readonly Hashtable CmdInstances = new Hashtable();

        /// <summary>The Commands instance the host made (null before Initialize).</summary>
        public static Commands m_PMCommands;

        internal static PaletteSet s_paletteSet;
        internal static PrjMgrMainTab s_frmProjectManager;
        internal static PrjMgrOrthoTab s_frmOrtho;
        internal static PrjMgrIsoTab s_frmIso;

        /// <summary>The project manager tab of the palette, made (with the palette) when first asked for.</summary>
        public static PrjMgrBaseUsrCtrl GetProjectManager()
        {
            if (s_frmProjectManager == null)
            {
                s_paletteSet = new PaletteSet("Project Manager", new Guid("9B1C8C59-3A0E-4C55-8C3E-5C1E4C7A2F10"));
                s_frmProjectManager = new PrjMgrMainTab(s_paletteSet);
                s_frmOrtho = new PrjMgrOrthoTab(s_paletteSet);
                s_frmIso = new PrjMgrIsoTab(s_paletteSet);
                s_paletteSet.Add("Project Manager", s_frmProjectManager);
                s_paletteSet.Add("Orthographic DWG", s_frmOrtho);
                s_paletteSet.Add("Isometric DWG", s_frmIso);
                AdjustTreeViewSize();
            }
            return s_frmProjectManager;
        }

        /// <summary>The name the cloud document service goes by (a project's DocumentServer setting).</summary>
        public const string CloudServiceName = "P360";

        /// <summary>The current sign-ins to the vault and to the cloud service (null before one).</summary>
        public static DocLogIn VaultLogIn { get; set; }
        public static DocLogIn CloudLogIn { get; set; }

        /// <summary>The current sign-in to the document service of that name.</summary>
        public static DocLogIn ServiceLogIn(string serviceName)
        {
            return IsCloudService(serviceName) ? CloudLogIn : VaultLogIn;
        }

        /// <summary>True for the name of a cloud document service; the other kind of service is the vault.</summary>
        public static bool IsCloudService(string serviceName)
        {
            return !string.IsNullOrEmpty(serviceName) && string.Compare(serviceName, "Vault", StringComparison.OrdinalIgnoreCase) != 0;
        }
        #endregion

        #region Audit state (project_AuditEvents)
        private static StreamWriter s_logstream;
        private static PnPAuditObjectType s_auditType;
        private static string s_auditName = string.Empty;
        private static int s_nCount;
        private static int s_nTotalCount;
        private static int s_nErrors;
        private static int s_nDeleted;
        private static int s_nTagDeleted;
        private static int s_nTagAdded;
        private static int s_nAcqColAdded;
        private static bool s_nRefreshNeeded;
        #endregion

        #region Sync state (CheckProjectSync, the trays)
        private enum BubbleReason
        {
            OutOfSync,
            ProjectMergeConflicts
        }

        private readonly string VaultOutOfSyncTray = TrayItemManager.VaultOutOfSyncId;
        private readonly string VaultOutOfSyncBubble = TrayItemManager.VaultOutOfSyncId + "BUBBLE";
        private readonly string VaultXrefOutOfSyncTray = TrayItemManager.VaultXRefOutOfSyncId;
        private readonly string VaultXrefOutOfSyncBubble = TrayItemManager.VaultXRefOutOfSyncId + "BUBBLE";

        private readonly Stopwatch m_sw = new Stopwatch();
        private readonly Stopwatch m_xRefsw = new Stopwatch();
        private readonly Dictionary<string, ProjectDifferences> m_diffs = new Dictionary<string, ProjectDifferences>();
        private PnPProjectFile[] m_xrefs = new PnPProjectFile[0];
        private BubbleReason m_bubbleReason = BubbleReason.OutOfSync;
        private string m_logfile;
        private bool m_displayMergeErrorTray;
        private bool m_bSettingChanged;
        private bool m_bRefreshRequired;
        private int m_bForcePrologue;
        internal bool m_bIsProjectSetupCommandInProgress;

        // Whether the project manager comes back from editing an iso or ortho setup (Internal.Utilities reads them; nothing in the first commit sets them).
        internal static bool m_bReturnedFromIsometricEdit;
        internal static bool m_bReturnedFromOrthographicEdit;

        private static bool IsCurrentProjectP360
        {
            get { return DocumentServerUtils.IsP360Project(PlantApplication.CurrentProject); }
        }

        /// <summary>The current project's notification setting (the cloud one or the vault one).</summary>
        private static int NotificationMode
        {
            get { return IsCurrentProjectP360 ? P360NotificationMode : VaultNotificationMode; }
        }

        private static long ProjectSyncCheckInterval
        {
            get { return IsCurrentProjectP360 ? P360ProjectSyncCheckInterval : VaultProjectSyncCheckInterval; }
        }

        private static long XRefSyncCheckInterval
        {
            get { return IsCurrentProjectP360 ? P360XRefSyncCheckInterval : VaultXRefSyncCheckInterval; }
        }

        private static string IDS_SYNC_BUBBLE_TOOLTIP
        {
            get { return IsCurrentProjectP360 ? LocalResources.IDS_P360_SYNC_BUBBLE_TOOLTIP : LocalResources.IDS_VAULT_SYNC_BUBBLE_TOOLTIP; }
        }

        private static string IDS_SYNC_BUBBLE_HEADER
        {
            get { return IsCurrentProjectP360 ? LocalResources.IDS_P360_SYNC_BUBBLE_HEADER : LocalResources.IDS_VAULT_SYNC_BUBBLE_HEADER; }
        }

        private static string IDS_SYNC_BUBBLE_LINK
        {
            get { return LocalResources.IDS_VAULT_SYNC_BUBBLE_LINK; }
        }

        private static string IDS_SYNC_BUBBLE_TEXT
        {
            get { return LocalResources.IDS_VAULT_SYNC_BUBBLE_TEXT; }
        }

        private static string IDS_SYNC_CONFLICTS_BUBBLE_TOOLTIP
        {
            get { return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_TOOLTIP; }
        }

        private static string IDS_SYNC_CONFLICTS_HEADER
        {
            get { return LocalResources.IDS_P360_SYNC_CONFLICTS_HEADER; }
        }

        private static string IDS_SYNC_CONFLICTS_BUBBLE_LINK
        {
            get { return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_LINK; }
        }

        private static string IDS_SYNC_CONFLICTS_BUBBLE_TEXT
        {
            get { return LocalResources.IDS_P360_SYNC_CONFLICTS_BUBBLE_TEXT; }
        }
        #endregion

        #region IExtensionApplication
        private ProjectEventHandlers m_projectEventHandlers;

        public void Initialize()
        {
            CmdInstances["PnPProjectManagerUI"] = this;
            m_PMCommands = this;
            ForcePrologue = true;
            m_sw.Start();
            m_xRefsw.Start();
            // The handlers follow the application's current project and call back CurrentProjectOpened/ToBeClosed.
            m_projectEventHandlers = new ProjectEventHandlers();
        }

        public void Terminate()
        {
            if (m_projectEventHandlers != null)
            {
                m_projectEventHandlers.Dispose();
                m_projectEventHandlers = null;
            }
            if (s_paletteSet != null)
            {
                s_paletteSet.Close();
                s_paletteSet = null;
            }
            s_frmProjectManager = null;
            s_frmOrtho = null;
            s_frmIso = null;
            CmdInstances.Remove("PnPProjectManagerUI");
            if (m_PMCommands == this)
                m_PMCommands = null;
            ForcePrologue = false;
        }

        /// <summary>
        /// The current project was opened: its document service, back signed out, signs in with this session's sign-in
        /// to that service when there is one (refused, it stays signed out); follow its downloads and start its sync
        /// checks afresh.
        /// </summary>
        internal void CurrentProjectOpened()
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null)
                return;
            DocumentServer server = project.DocumentService;
            DocLogIn login = server == null || server.SignedIn ? null : ServiceLogIn(server.Name);
            try
            {
                if (login != null && login.LoggedIn)
                    server.SignIn(login);
            }
            catch (DocumentServiceException)
            {
            }
            project.ShowDownloadProgress += CurrentProject_ShowDownloadProgress;
            project.HideDownloadProgress += CurrentProject_HideDownloadProgress;
            project.DocFileDownloading += CurrentProject_DocFileDownloading;
            m_diffs.Clear();
            m_xrefs = new PnPProjectFile[0];
        }

        /// <summary>The current project is about to close: stop following it and take its trays away.</summary>
        internal void CurrentProjectToBeClosed()
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null)
                return;
            project.ShowDownloadProgress -= CurrentProject_ShowDownloadProgress;
            project.HideDownloadProgress -= CurrentProject_HideDownloadProgress;
            project.DocFileDownloading -= CurrentProject_DocFileDownloading;
            RemoveVaultOutOfSyncTray();
            RemoveVaultXrefOutOfSyncTray();
        }

        /// <summary>A project setup (the project's settings dialog) has ended: the sync checks run again.</summary>
        internal void EndEditProjectSetup()
        {
            m_bIsProjectSetupCommandInProgress = false;
        }
        #endregion

        #region The current project's drawings
        /// <summary>The current project's drawing that the database is (by its fingerprint guid), or null.</summary>
        public static PnPProjectDrawing FindProjectDrawingByDatabase(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            PlantProject project = PlantApplication.CurrentProject;
            if (project == null || db == null)
                return null;
            foreach (Project part in project.ProjectParts)
            {
                PnPProjectDrawing dwg = part == null ? null : part.GetDwgFile(db.FingerprintGuid);
                if (dwg != null)
                    return dwg;
            }
            return null;
        }

        public static PnPProjectDrawing FindProjectDrawingByDocument(Document doc)
        {
            return doc == null ? null : FindProjectDrawingByDatabase(doc.Database);
        }

        public static PnPProjectDrawing FindProjectDrawingByActiveDocument()
        {
            return FindProjectDrawingByDocument(Application.DocumentManager.MdiActiveDocument);
        }
        #endregion

        #region Project node icons (the trays' state shown in the tabs)
        private static void UpdateProjectNodeSyncStateIcons(PlantProject project, bool bOutOfSync)
        {
            foreach (PrjMgrBaseUsrCtrl tab in new PrjMgrBaseUsrCtrl[] { s_frmProjectManager, s_frmOrtho, s_frmIso })
            {
                if (tab != null)
                    tab.UpdateProjectNodeSysnStateIcon(project, bOutOfSync);
            }
        }

        private static void UpdateProjectNodeIcons(PlantProject project)
        {
            UpdateProjectNodeSyncStateIcons(project, false);
        }
        #endregion

        #region Acquire Property (PlantRefreshAcqProperty)
        internal const string DWGKWRD = "Drawing";
        internal const string PRJKWRD = "Project";
        internal const string PNIDKWRD = "PnId";
        internal const string P3DKWRD = "Piping";

        /// <summary>Asks what to refresh: the current drawing or a whole project part. Empty when cancelled.</summary>
        private static string PromptScope(Editor editor)
        {
            PromptKeywordOptions options = new PromptKeywordOptions(LocalResources.IDS_RAQ_CMD_SCOPE_PROMPT);
            options.Keywords.Add(DWGKWRD, LocalResources.IDS_RAQ_CMD_DWGKWRD);
            options.Keywords.Add(PRJKWRD, LocalResources.IDS_RAQ_CMD_PRJKWRD);
            options.Keywords.Default = DWGKWRD;
            options.AllowNone = true;
            PromptResult result = editor.GetKeywords(options);
            if (result.Status == PromptStatus.None)
                return DWGKWRD;
            return result.Status == PromptStatus.OK ? result.StringResult : string.Empty;
        }

        /// <summary>Refreshes the acquired properties of the rows linked to the current drawing; true when any changed.</summary>
        private static bool UpdateCurrentDrawing(Editor editor)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Project part = PnPProjectUtils.GetProjectPartForCurrentDocument();
            int dwgId = part == null || part.DataLinksManager == null ? -1 : part.DataLinksManager.GetDrawingId(doc.Database);
            if (dwgId <= 0)
            {
                editor.WriteMessage(LocalResources.IDS_RAQ_CMD_NOT_PROJECT_DWG);
                editor.WriteMessage(Environment.NewLine);
                return false;
            }
            editor.WriteMessage(LocalResources.IDS_RAQ_CMD_WORKING);
            editor.WriteMessage(Environment.NewLine);
            return RefreshAcquiredProperties(part, part.DataLinksManager.SelectAcPpRowIds(dwgId));
        }

        /// <summary>Asks for the part (P&amp;ID or Plant 3D) and refreshes the acquired properties of all its linked rows.</summary>
        private static bool UpdateProjectPart(Editor editor)
        {
            PromptKeywordOptions options = new PromptKeywordOptions(LocalResources.IDS_RAQ_CMD_PRJTYPE_PROMPT);
            options.Keywords.Add(PNIDKWRD, LocalResources.IDS_RAQ_PNIDKWRD);
            options.Keywords.Add(P3DKWRD, LocalResources.IDS_RAQ_3DKWRD);
            PromptResult result = editor.GetKeywords(options);
            if (result.Status != PromptStatus.OK)
                return false;
            Project part = PlantApplication.ProjectPart(result.StringResult);
            if (part == null || part.DataLinksManager == null)
                return false;
            editor.WriteMessage(LocalResources.IDS_RAQ_CMD_WORKING);
            editor.WriteMessage(Environment.NewLine);
            PnPRowIdArray rows = new PnPRowIdArray();
            foreach (PnPProjectDrawing dwg in part.GetPnPDrawingFiles())
            {
                int dwgId = part.DataLinksManager.GetDrawingId(dwg.Guid);
                if (dwgId > 0)
                {
                    foreach (int rowId in part.DataLinksManager.SelectAcPpRowIds(dwgId))
                        rows.AddLast(rowId);
                }
            }
            return RefreshAcquiredProperties(part, rows);
        }

        /// <summary>Sets each acquired property of the rows to its source's value and saves; true when any changed.</summary>
        private static bool RefreshAcquiredProperties(Project part, PnPRowIdArray rowIds)
        {
            PnPDatabase db = part.CacheDatabase;
            bool anyUpdated = false;
            foreach (int rowId in rowIds)
            {
                PnPRow row = db.GetRow(rowId);
                if (row == null)
                    continue;
                foreach (PnPColumn column in row.Table.AllColumns)
                {
                    if (part.IsAcquisitionProperty(row.Table.Name, column.Name) && part.RefreshAcquisitionValue(rowId, column.Name))
                        anyUpdated = true;
                }
            }
            if (anyUpdated)
                db.AcceptChanges();
            return anyUpdated;
        }
        #endregion
    }
}
