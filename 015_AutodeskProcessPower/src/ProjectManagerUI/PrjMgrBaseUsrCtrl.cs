/*
 * Abstract Windows Forms base control for the Plant Project Manager palette, holding the state and
 * control references that every concrete project manager view shares. The root node of m_treeView
 * stands for the open project: ProjectLoaded, ProjectName and ProjectDescription all read from it,
 * and ProjectLoaded also needs m_sPlantPrjXmlFileName to be set. CheckReadOnly recomputes the two
 * read-only flags from the loaded parts of PlantApplication.CurrentProject and warns the user with
 * a list of the read-only part files. LoadToolPalette hands a command string to the active AutoCAD
 * document, and subclasses must supply IsPartTypeFromTab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Security.Cryptography;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dManagers.Custom;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Recovery;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dCommonDbxMgd;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dPartUpdate;
using Autodesk.ProcessPower.P3dCommonValidators;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantProjectSettings;
using Autodesk.ProcessPower.SpecAppData;
using Autodesk.ProcessPower.PnIDProjectParts;
using PnID.P3D.Graph;

using Autodesk.ProcessPower.PnP3dDataLinkManager;

using MultiSelectTreeView;
using System.Threading;
using System.Net.NetworkInformation;
using Autodesk.ProcessPower.ProjectManagerUIData;
using Autodesk.ProcessPower.P3dDrawingPUV;


namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// This is an base CS file for the Project manager ui usercontrol. 
    /// This class consist of all the common methods and properties for the projectmanager ui. 
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        protected internal bool m_bRefreshUI;
        protected internal PaletteSet m_PaletteSet;
        /// <summary>
        /// Path of the project XML file; ProjectXML returns it as is, and ProjectLoaded treats a
        /// null or empty value as no project loaded, whatever the tree view holds.
        /// </summary>
        protected internal String m_sPlantPrjXmlFileName;
        /// <summary>
        /// True when at least one loaded project part reports ReadOnly; CheckReadOnly resets and
        /// recomputes it, while the ProjectReadOnly setter writes it directly with no checks or
        /// message.
        /// </summary>
        protected internal bool m_bProjectReadOnly;
        /// <summary>
        /// Set by CheckReadOnly only from Piping and P&amp;ID parts; it never feeds the warning
        /// message or m_bProjectReadOnly.
        /// </summary>
        protected internal bool m_bSchemaOrPssReadOnly;

        /// <summary>
        /// Untyped list, so any code reading an entry must cast it to the type that was stored.
        /// </summary>
        protected internal ArrayList m_arrMRU = new ArrayList(); // MRU List.

        protected internal bool m_bIsComboLoading;
        protected internal int m_ComboPrevIndex;       

        protected internal string m_sTemplate;
        protected internal string m_sFolderPath;

        /// <summary>
        /// hash table to hold file path and last modify time
        /// </summary>
        protected internal Dictionary<String, DrawingHistoryHelper> m_docDataMap;
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned, so any comparison against a real write
        /// time treats it as older.
        /// </summary>
        protected internal DateTime m_LastWriteWHTime;

        /// <summary>
        /// Not created here; null until a list is assigned.
        /// </summary>
        protected List<TreeNode> m_lastExpandedNodes;

        /// <summary>
        /// String-to-string map, not created here; null until assigned.
        /// </summary>
        protected internal Dictionary<String, String> oDictState;

        /// <summary>
        /// Like the other two events, it is null while nobody has subscribed, so raising it needs a
        /// null check.
        /// </summary>
        public event ProjectSetupEndedEventHandler ProjectSetupEnded;
        public event SyncDwgsEventHandler SyncDrawings;
        public event SyncOrthoDwgsEventHandler SyncOrthoDrawings;
       
        /// <summary>What tree nodes does user select in Project Manager</summary>
        protected internal ArrayList m_nodesSelected;

        /// <summary>
        /// These three flags start false and are exposed read-only through ProjectHasDrawings,
        /// ProjectHasPnidDrawings and ProjectHasPipingDrawings.
        /// </summary>
        protected internal bool m_bProjectHasDrawings;
        protected internal bool m_bProjectHasPnidDrawings;
        protected internal bool m_bProjectHasPipingDrawings;

        protected internal Project m_curPrjPart;    // needed to avoid calling the Plant App property
        protected bool m_bIsPnIdSpecDriven;

        protected bool m_bIsTextSearchHide;

        /// <summary>
        /// True only when both a project XML path is set and the tree has at least one root node;
        /// for example, a set path with an empty tree gives false, as does a populated tree with an
        /// empty path.
        /// </summary>
        public bool ProjectLoaded
        {
            get
            {
                if (!String.IsNullOrEmpty(m_sPlantPrjXmlFileName)
                    && m_treeView.Nodes != null && m_treeView.Nodes.Count > 0)
                    return true;

                return false;
            }
        }
      
        /// <summary>
        /// The setter stores the value without checking project parts or showing a message, and the
        /// next CheckReadOnly call that finds a current project overwrites it.
        /// </summary>
        public bool ProjectReadOnly
        {
            get
            {
                return m_bProjectReadOnly;
            }
            set
            {
                m_bProjectReadOnly = value;
            }
        }

        public bool ProjectHasDrawings
        {
            get
            {
                return m_bProjectHasDrawings;
            }
        }
        public bool ProjectHasPnidDrawings
        {
            get
            {
                return m_bProjectHasPnidDrawings;
            }
        }

        public bool ProjectHasPipingDrawings
        {
            get
            {
                return m_bProjectHasPipingDrawings;
            }
        }

        /// <summary>
        /// Gets the Project File Name.
        /// </summary>
        public String ProjectXML
        {
            get
            {
                return m_sPlantPrjXmlFileName;
            }
        }

        /// <summary>
        /// Gets the Project Name.
        /// </summary>
        public String ProjectName
        {
            // Returns the text of the first root node, which stands for the project; with no root
            // nodes it returns string.Empty instead of throwing.
            get
            {
                if (m_treeView.Nodes.Count > 0)
                {
                    return m_treeView.Nodes[0].Text;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the Project Description.
        /// </summary>
        public String ProjectDescription
        {
            // Reads the extended property named "ProjectDescription" from the first root node
            // through GetTreeNodeExtendedProperty; with no root nodes it returns string.Empty.
            get
            {
                if (m_treeView.Nodes.Count > 0)
                {
                    return GetTreeNodeExtendedProperty((TreeNode)m_treeView.Nodes[0], "ProjectDescription");
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Check for Read only.
        /// </summary>
        public void CheckReadOnly()
        {
            // With no current project the method returns before the reset below, so both read-only
            // flags keep whatever values they held before.
            if (null == PlantApplication.CurrentProject)
                return;

            // Both flags are cleared first so they reflect only the parts examined in this pass
            // and not an earlier project.
            m_bProjectReadOnly = false;
            m_bSchemaOrPssReadOnly = false;

            string strReadOnlyProjects = String.Empty;

            foreach (Project projectPart in PlantApplication.CurrentProject.ProjectParts)
            {
                // Null or unloaded parts are skipped entirely: they neither set a flag nor appear
                // in the warning list.
                if (projectPart == null || !projectPart.Isloaded())
                {
                    continue;
                }

                if (projectPart.ReadOnly)
                {
                    m_bProjectReadOnly = true;
                    // Each read-only part adds its XML path plus a newline, so two read-only parts
                    // a.xml and b.xml give "a.xml\nb.xml\n" for the message.
                    strReadOnlyProjects += projectPart.ProjectXmlFile; // to be displayed in a message box
                    strReadOnlyProjects += "\n";
                }

                // for P&ID and Piping, check the SchemaOrPssReadOnly prop as well
                if (projectPart is PipingProject
                    || projectPart is PnIdProject)
                {
                    // This flag alone never adds text to the list, so a part that is only schema
                    // or PSS read-only raises no message box.
                    if (projectPart.SchemaOrPssReadOnly)
                    {
                        m_bSchemaOrPssReadOnly = true;
                    }
                }
            }

            // The warning appears only when at least one loaded part is read-only, and only once
            // per call, listing every such part together.
            if (String.IsNullOrEmpty(strReadOnlyProjects) == false)
            {
                // The joined list of paths is inserted into the localized format string, and the
                // box offers just OK with a warning icon.
                MessageBox.Show(String.Format(LocalResources.IDS_ProjectReadOnly, strReadOnlyProjects),
                            LocalResources.IDS_ProjectReadOnlyDlgTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// This function is for sending the command to load the tool pallette. 
        /// </summary>
        public void LoadToolPalette()
        {
            // MdiActiveDocument is null when no drawing is open; then no command is sent and
            // nothing else happens.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // SendStringToExecute queues the text to run once the editor is idle, so the
                // palette loads after this method returns; the trailing carriage return acts as
                // Enter, the "_." prefix selects the global, non-redefined command name, and the
                // three false arguments mean no document activation, no wrap-up of an inactive
                // document and no echo.
                doc.SendStringToExecute("_.PlantLoadTP\r", false, false, false);
            }
            return;
        }

        /// <summary>
        /// Declares shell32's FindExecutable under the managed name FindExecutableA; it looks up
        /// the program associated with lpFile and writes that program's path into lpResult, so the
        /// caller must give the StringBuilder enough capacity before the call.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        public static extern long FindExecutableA(string lpFile, string lpDirectory, StringBuilder lpResult);

        /// <summary>
        /// Every concrete subclass must implement this check, which answers true or false for a
        /// given part type string.
        /// </summary>
        protected abstract bool IsPartTypeFromTab(string parttype);

        /// <summary>
        /// The fields from here on hold the menu items, separators, toolbar buttons and other child
        /// controls of this palette; they are not created in this file, so each is null until
        /// assigned.
        /// </summary>
        protected internal ToolStripMenuItem closeProjectToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator1;
        protected internal ToolStripMenuItem newDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem newFolderToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator2;
        protected internal ToolStripMenuItem archiveToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator3;
        protected internal ToolStripSeparator toolStripSeparator4;
        protected internal ToolStripMenuItem propertiesToolStripMenuItem;
        /// <summary>
        /// Combo box of project files, used together with m_bIsComboLoading and m_ComboPrevIndex
        /// declared above.
        /// </summary>
        protected internal SeparatorComboBox m_comboPrjFiles;
        protected internal ToolStripMenuItem collapseToolStripMenuItem;
        protected internal ToolStripMenuItem renameFolderToolStripMenuItem;
        protected internal ToolStripMenuItem removeFolderToolStripMenuItem;
        protected internal ToolStripMenuItem removeDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem openToolStripMenuItem;
        protected internal ToolStripMenuItem openReadonlyToolStripMenuItem;
        protected internal AdditionalInfoUserCtrl m_AdditionalInfoUserCtrl;
        protected internal ToolStrip m_ButtonCollection;       
        protected internal ToolStripDropDownButton m_DropDownBtn_Report;
        protected internal ToolStripMenuItem showDataGridToolStripMenuItem;
        protected internal ToolStripMenuItem exportDataToExcelToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator5;
        protected internal ToolStripMenuItem importDataFromExcelToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator7;
        protected internal ToolStripSeparator toolStripSeparator6;
        protected internal ToolStripMenuItem reportsToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator8;
        protected internal ToolStripMenuItem showDataGridToolStripMenuItem1;
        protected internal ToolStripSeparator toolStripSeparator9;
        protected internal ToolStripMenuItem exportDataToExcelToolStripMenuItem1;
        protected internal ToolStripMenuItem importDataFromExcelToolStripMenuItem1;
        protected internal ToolStripSeparator toolStripSeparator10;
        protected internal ToolStripMenuItem validateToolStripMenuItem1;
        protected internal ToolStripMenuItem DrawingAutogenPropertiesToolStripMenuItem;
        protected internal ToolStripMenuItem validateSettingsToolStripMenuItem1;
        protected internal ToolStripMenuItem projectPropertiesToolStripMenuItem1;
        protected internal ToolStripMenuItem drawingPropertiesToolStripMenuItem1;
        protected internal ToolStripMenuItem addWorkHistoryToolStripMenuItem;
        /// <summary>
        /// The two link labels and the image list make up the info area shown beside the tree.
        /// </summary>
        protected internal LinkLabel m_linkInfoIcon;
        protected internal ImageList m_imageList;
        protected internal LinkLabel m_linkInfoLabel;
        protected internal ToolStripMenuItem locateDrawingtoolStripMenuItem;
        protected internal ToolTip m_toolTip;
        protected internal ToolTip m_cmbToolTip;        
        protected internal ToolStripMenuItem m_MenuItemPublishBox;
        protected internal ToolStripSeparator toolStripSeparator11;
        protected internal ToolStripButton m_DropDownBtn_Publish;
        protected internal ToolStripSeparator toolStripSeparator12;
        protected internal ToolStripMenuItem m_MenuItemExportToACAD;
        protected internal ToolStripSeparator toolStripSeparator13;
        protected internal ToolStripMenuItem auditProjectToolStripMenuItem;
        protected internal ToolStripMenuItem compressDatabaseToolStripMenuItem;
        protected internal ToolStripMenuItem validateSummaryToolStripMenuItem;
        protected internal ToolStripMenuItem linkToFileToolStripMenuItem;
        protected internal ToolStripMenuItem copyFileToProjectToolStripMenuItem;
        protected internal ToolStripMenuItem openFileToolStripMenuItem;
        protected internal ToolStripMenuItem removeFileToolStripMenuItem;
        protected internal ToolStripMenuItem renameFileToolStripMenuItem;
        protected internal ToolStripMenuItem linkToDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem copyDrawingToolStripMenuItem;
        /// <summary>
        /// Private, unlike most control fields here, so subclasses cannot reach this label or the
        /// timer below directly.
        /// </summary>
        private Label mCurrentProjLbl;
        private System.Windows.Forms.Timer timerPublish;
        protected internal ToolStripMenuItem validateProjectToolStripMenuItem;
        /// <summary>
        /// Theme text colors stored as hex strings, which must be parsed into a Color before they
        /// can be applied to a control.
        /// </summary>
        public const string DarkThemeForeColor = "#cccccc";
        public const string LightThemeForeColor = "#646464";
        /// <summary>
        /// Single asterisk string, kept as a public constant so callers can share the same marker
        /// text.
        /// </summary>
        public const string Asterisk = "*";
        /// <summary>
        /// Public upper bound of 5 entries for a history list.
        /// </summary>
        public const int HistoryMaxLength = 5;

        protected internal ToolStripMenuItem CopyXrefFileToPrjToolStripMenuItem;
        protected internal ToolStripMenuItem RefreshXrefListtoolStripMenuItem;
        protected internal ToolStripMenuItem ShowXrefsInUsetoolStripMenuItem;
        protected internal ToolStripMenuItem renameDrawingtoolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator14;
        protected internal ToolStripMenuItem checkOutToolStripMenuItem;
        protected internal ToolStripMenuItem checkInToolStripMenuItem;
        protected internal ToolStripMenuItem checkOutUndotoolStripMenuItem;
        protected internal ToolStripMenuItem enableVaultToolStripMenuItem;
        protected internal ToolStripMenuItem disableVaultToolStripMenuItem;
        protected internal ToolStripMenuItem refreshFromProjectToolStripMenuItem;
        protected internal ToolStripMenuItem submitToVaultToolStripMenuItem;
        protected internal ToolStripMenuItem checkInSettings;
        protected internal ToolStripMenuItem checkOutSettings;
        protected internal ToolStripMenuItem toolStripSubmitSettings;
        protected internal ToolStripMenuItem toolStripDownloadSettings;

        /// <summary>
        /// General context menu; the context menu strips that follow each serve one kind of tree
        /// node: project root, P&amp;ID, piping, misc, folder, misc folder, pipe specs and spec
        /// file.
        /// </summary>
        protected internal ContextMenuStrip m_ContextMenuStrip;
        protected ToolStripMenuItem ReviseToolStripMenuItem;
        protected ToolStripMenuItem GetRevisionToolStripMenuItem;

        /// <summary>
        /// Context menu for the project root node, holding properties, validation, audit, close and
        /// collaboration commands.
        /// </summary>
        protected internal ContextMenuStrip m_ProjectNodeContextMenuStrip;
        protected internal ToolStripSeparator ProjectNodeToolStripSeparator2;
        protected internal ToolStripSeparator ProjectNodeToolStripSeparator1;
        protected internal ToolStripSeparator ProjectNodeToolStripSeparator3;
        protected internal ToolStripMenuItem ProjectNodePropertiesToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeValidationSummaryToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeValidationSettingsToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeValidateProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeCloseProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeAuditProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeAuditDatabaseToolStripMenuItem;

        /// <summary>
        /// Context menu for the P&amp;ID node, holding drawing, folder, data, validation and
        /// publish commands.
        /// </summary>
        protected internal ContextMenuStrip m_PnIDContextMenuStrip;
        protected internal ToolStripMenuItem PnIDNewDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDNewFolderToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDCopyDrawingToolStripMenuItem;
        protected internal ToolStripSeparator PnIDToolStripSeparator1;
        protected internal ToolStripSeparator PnIDToolStripSeparator2;
        protected internal ToolStripMenuItem PnIDDataManagerToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDValidateToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDPublishToolStripMenuItem;
        protected internal ToolStripSeparator PnIDToolStripSeparator3;
        protected internal ToolStripMenuItem PnIDExportDataToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDImportDataToolStripMenuItem;
        protected internal ToolStripMenuItem PnIDLinkToDrawingToolStripMenuItem;

        /// <summary>
        /// Context menu for the piping node, mirroring the P&amp;ID menu's drawing, folder, data,
        /// validation and publish commands.
        /// </summary>
        protected internal ContextMenuStrip m_PipingContextMenuStrip;
        protected internal ToolStripMenuItem PipingNewDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem PipingNewFolderToolStripMenuItem;
        protected internal ToolStripMenuItem PipingLinkToDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem PipingCopyDrawingToolStripMenuItem;
        protected internal ToolStripSeparator PipingToolStripSeparator3;
        protected internal ToolStripSeparator PipingToolStripSeparator2;
        protected internal ToolStripMenuItem PipingDataManagerToolStripMenuItem;
        protected internal ToolStripMenuItem PipingValidateToolStripMenuItem;
        protected internal ToolStripMenuItem PipingPublishToolStripMenuItem;
        protected internal ToolStripSeparator PipingToolStripSeparator1;
        protected internal ToolStripMenuItem PipingExportDataToolStripMenuItem;
        protected internal ToolStripMenuItem PipingImportDataToolStripMenuItem;

        protected internal ContextMenuStrip m_MiscContextMenuStrip;
        protected internal ToolStripMenuItem MiscNewFolderToolStripMenuItem;
        protected internal ToolStripMenuItem MiscLinkToFileToolStripMenuItem;
        protected internal ToolStripMenuItem toolStripMenuItem1;

        /// <summary>
        /// Context menu for drawing folders; the misc folder menu below covers plain file folders.
        /// </summary>
        protected internal ContextMenuStrip m_FolderContextMenuStrip;
        protected internal ToolStripSeparator m_FolderToolStripSeparator1;
        protected internal ToolStripMenuItem m_FolderNewDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderNewFolderToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderLinkToDrawingToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderCopyDrawingToProjectToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderRenameFolderToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderRemoveFolderToolStripMenuItem;
        protected internal ToolStripSeparator FolderToolStripSeparator2;
        protected internal ToolStripSeparator m_FolderToolStripSeparator3;
        protected internal ToolStripMenuItem m_FolderValidateToolStripMenuItem;
        protected internal ToolStripMenuItem m_FolderPublishToolStripMenuItem;
        protected internal ToolStripSeparator m_FolderToolStripSeparator4;
        protected internal ToolStripMenuItem m_FolderPropertyToolStripMenuItem;

        protected internal ContextMenuStrip m_MiscFolderContextMenuStrip;
        protected internal ToolStripMenuItem m_MiscNewFolderToolStripMenuItem;
        protected internal ToolStripMenuItem m_MiscFolderLinkToFileToolStripMenuItem;
        protected internal ToolStripMenuItem m_MiscFolderCopyFileToProjectToolStripMenuItem;      
        protected internal ToolStripSeparator m_MiscFolderToolStripSeparator1;
        protected internal ToolStripMenuItem m_MiscFolderRenameFolderToolStripMenuItem;
        protected internal ToolStripMenuItem m_MiscFolderRemoveFolderToolStripMenuItem;

        protected internal ToolStripMenuItem m_FolderCollapseToolStripMenuItem;

        protected internal ToolStripMenuItem removeFromWorkspaceToolStripMenuItem;
        protected internal ToolStripMenuItem removeFilesFromWorkspacetoolStripMenuItem;       

        protected internal ToolStripMenuItem ProjectNodeGetLatestRevisionToolStripMenuItem;
        
        protected internal ToolStripMenuItem getCheckOutToolStripMenuItem;
        protected internal ToolStripSeparator MiscToolStripSeparator1;

        /// <summary>
        /// Context menu for the pipe specs node, holding the new spec, copy specs and spec update
        /// commands.
        /// </summary>
        protected internal ContextMenuStrip m_pipeSpecsContextMenuStrip;
        protected internal ToolStripMenuItem m_newPipeSpecToolStripMenuItem;
        protected internal ToolStripMenuItem m_copySpecsToProjectToolStripMenuItem;
        protected internal ToolStripMenuItem m_checkForSpecUpdatesToolStripMenuItem;
        protected internal ToolStripMenuItem m_specUpdateSettingsToolStripMenuItem;
        protected internal ToolStripSeparator toolStripSeparator26;
        protected internal ToolStripSeparator toolStripSeparator27;

        /// <summary>
        /// Context menu for a single spec file node, holding view, set current, edit, remove and
        /// rename commands.
        /// </summary>
        protected internal ContextMenuStrip m_specNodeContextMenuStrip;
        protected internal ToolStripMenuItem m_showInSpecViewerToolStripMenuItem;
        protected internal ToolStripMenuItem m_setAsCurrentSpecToolStripMenuItem;
        protected internal ToolStripSeparator SpecFileToolStripSeparator1;
        protected internal ToolStripMenuItem m_editSpecToolStripMenuItem;
        protected internal ToolStripMenuItem m_removeSpecToolStripMenuItem;
        protected internal ToolStripSeparator SpecFileToolStripSeparator2;
        protected internal ToolStripMenuItem m_renameSpecToolStripMenuItem;
        internal CollapsiblePanel m_collapsiblePanelAdditionalInfo;

        /// <summary>
        /// Multi-select tree whose first root node represents the project; ProjectLoaded,
        /// ProjectName and ProjectDescription all depend on it.
        /// </summary>
        protected internal MultiSelectTreeview m_treeView;
        protected internal CollapsiblePanel m_collapsiblePanelTreeView;
        protected internal SplitContainer splitContainer1;
        /// <summary>
        /// Search text box; m_bSearching and m_searchImageState track the search state, and the
        /// results list below shows matches.
        /// </summary>
        protected internal TextBox m_TextBoxSearch;
        protected bool m_bSearching;
        protected SearchBoxStatus m_searchImageState;
        /// <summary>
        /// Private flag, out of reach of subclasses, for marking work done inside the tree's
        /// after-select handling.
        /// </summary>
        private bool m_bProcessingAfterSelect;
        private Button m_btnSearch;
        private ListBox m_listBoxSearchResults;
        /// <summary>
        /// Designer-style container for components owned by this control, such as the timer and
        /// tool tips.
        /// </summary>
        private IContainer components;

        protected internal ToolStripMenuItem ProjectNodeCheckInProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeCheckOutProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeUndoCheckOutProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeRefreshFromProjectToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodeCleanupCachedFilesToolStripMenuItem;
        protected internal ToolStripMenuItem ProjectNodePublishToolStripMenuItem;
        /// <summary>
        /// Fields declared with no access modifier, like these three, are private by default in C#,
        /// so subclasses cannot reach them.
        /// </summary>
        ToolStripMenuItem ProjectNodeAdminstrationLabel;
        ToolStripMenuItem ProjectNodeCreateBackup;
        ToolStripMenuItem ProjectNodeCompareToolStripMenuItem;

        protected internal ToolStripMenuItem FolderCheckInAllToolStripMenuItem;
        protected internal ToolStripMenuItem FolderCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem FolderUndoCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem FolderRefreshFromProjectMenuItem;
        protected internal ToolStripMenuItem m_FolderDatamanagerMenuItem;

        protected internal ToolStripMenuItem PnIdCheckInAllToolStripMenuItem;
        protected internal ToolStripMenuItem PnIdCheckOutPnIDToolStripMenuItem;
        protected internal ToolStripMenuItem PnIdUndoCheckOutPnIDToolStripMenuItem;
        protected internal ToolStripMenuItem PnIdRefreshFromProjectMenuItem;
        protected internal ToolStripMenuItem PnIdCleanupCachedFilesMenuItem;

        protected internal ToolStripMenuItem PipingCheckInMenuItem;
        protected internal ToolStripMenuItem PipingCheckOutMenuItem;
        protected internal ToolStripMenuItem PipingUndoCheckOutMenuItem;
        protected internal ToolStripMenuItem PipingRefreshFromProjectMenuItem;
        protected internal ToolStripMenuItem PipingCleanupCachedFilesMenuItem;
        protected internal ToolStripMenuItem PipingOptionsMenuItem;

        protected internal ToolStripMenuItem SpecProjectCollaborationMenuItem;
        protected internal ToolStripMenuItem SpecCheckInToolStripMenuItem;
        protected internal ToolStripMenuItem SpecCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem SpecUndoCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem SpecRefreshFromProjectToolStripMenuItem;
        protected internal ToolStripMenuItem SpecCleanupCachedFilesMenuItem;
        protected internal ToolStripMenuItem SpecFileCheckInToolStripMenuItem;
        protected internal ToolStripMenuItem SpecFileCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem SpecFileUndoCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem SpecFileRefreshFromProjectToolStripMenuItem;
        protected internal ToolStripMenuItem SpecFileOptionMenuItem;
        protected internal ToolStripMenuItem ProjectNodeOptions;

        protected internal ToolStripMenuItem ProjectNodeCollaborationMenuItem;
        protected internal ToolStripMenuItem PnIdCollaborationMenuItem;
        protected internal ToolStripMenuItem PipingCollaborationMenuItem;
        protected internal ToolStripMenuItem FolderCollaborationMenuItem;
        protected internal ToolStripMenuItem SpecFileCollaborationMenuItem;

        protected internal ToolStripMenuItem PnIdOptionsMenuItem;
        protected internal ToolStripMenuItem SpecOptionsMenuItem;
        protected internal ToolStripMenuItem FolderOptionsMenuItem;

        protected internal ToolStripMenuItem ProjectCollaborationMenuItem;
        protected internal ToolStripMenuItem optionMenuItem;
        /// <summary>
        /// Private by default as well, unlike the neighboring protected internal menu items.
        /// </summary>
        ToolStripMenuItem ProjectNodeDataManager;
        protected internal ToolStripMenuItem cleanupCachedFilesMenuItem;
        protected internal ToolStripMenuItem ProjectAdminMenuItem;
        protected internal ToolStripMenuItem CreateProjectBackupMenuItem;

        protected internal ToolStripMenuItem MiscProjectCollaboration;
        protected internal ToolStripMenuItem MiscCheckInAllToolStripMenuItem;
        protected internal ToolStripMenuItem MiscCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem MiscUndoCheckOutToolStripMenuItem;
        protected internal ToolStripMenuItem MiscRefreshFromProjectToolStripMenuItem;

        protected internal ToolStripMenuItem MiscFolderCheckInAllToolStripMenuItem;
        protected internal ToolStripMenuItem MiscCheckOutFolderMiscToolStripMenuItem;
        protected internal ToolStripMenuItem MiscUndoCheckOutFolderMiscToolStripMenuItem;
        protected internal ToolStripMenuItem MiscFolderRefreshFromProjectToolStripMenuItem;
        protected internal ToolStripMenuItem MiscFolderOptionstoolStripMenuItem;
        protected internal ToolStripMenuItem MiscCleanupCachedFiles;
        protected internal ToolStripMenuItem MiscOptinsToolStripMenuItem;
        protected internal ToolStripMenuItem MiscFolderProjectCollaborationMenuItem;

        protected internal ToolStripMenuItem XrefToCurDWGtoolStripMenuItem;
        protected internal ToolStripMenuItem forceUndoCheckOutMenuItem;
        protected internal ToolStripMenuItem SpecFileForceUndoCheckOutToolStripMenuItem;

        /// <summary>
        /// Private limit of 7 on how many files are displayed.
        /// </summary>
        private const int MAX_DISPLAYED_FILES = 7;
        /// <summary>
        /// Private field, starting false; per its note, it makes the conflict message box appear
        /// only once when files are overwritten.
        /// </summary>
        bool m_bConflictDlgShowed = false; // when ower writes, show "Conflict" msg dlg only once.
    }
}
