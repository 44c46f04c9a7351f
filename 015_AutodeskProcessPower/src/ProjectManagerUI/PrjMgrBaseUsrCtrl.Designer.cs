namespace Autodesk.ProcessPower.ProjectManagerUI {
    using System;

    public abstract partial class PrjMgrBaseUsrCtrl : System.Windows.Forms.UserControl {
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrjMgrBaseUsrCtrl));
            this.m_ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.closeProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.newDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.archiveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.DrawingAutogenPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addWorkHistoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.projectPropertiesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.drawingPropertiesToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableVaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GetRevisionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.disableVaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ReviseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkOutUndotoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cleanupCachedFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectAdminMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CreateProjectBackupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.submitToVaultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkInSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.checkOutSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSubmitSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDownloadSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RefreshXrefListtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.XrefToCurDWGtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowXrefsInUsetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.locateDrawingtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CopyXrefFileToPrjToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openReadonlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDataGridToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.getCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.m_MenuItemPublishBox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.m_MenuItemExportToACAD = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.exportDataToExcelToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.importDataFromExcelToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.linkToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.validateSettingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.validateProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.validateToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.compressDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.validateSummaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.auditProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyFileToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.removeFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linkToDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameDrawingtoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFromWorkspaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFilesFromWorkspacetoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.m_listBoxSearchResults = new System.Windows.Forms.ListBox();
            this.m_btnSearch = new System.Windows.Forms.Button();
            this.m_TextBoxSearch = new System.Windows.Forms.TextBox();
            this.m_linkInfoLabel = new System.Windows.Forms.LinkLabel();
            this.m_linkInfoIcon = new System.Windows.Forms.LinkLabel();
            this.m_imageList = new System.Windows.Forms.ImageList(this.components);
            this.m_collapsiblePanelTreeView = new CollapsiblePanel();
            this.m_treeView = new MultiSelectTreeView.MultiSelectTreeview();
            this.m_collapsiblePanelAdditionalInfo = new CollapsiblePanel();
            this.m_AdditionalInfoUserCtrl = new AdditionalInfoUserCtrl();
            this.m_ButtonCollection = new System.Windows.Forms.ToolStrip();
            this.m_DropDownBtn_Publish = new System.Windows.Forms.ToolStripButton();
            this.m_DropDownBtn_Report = new System.Windows.Forms.ToolStripDropDownButton();
            this.showDataGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.exportDataToExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importDataFromExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_cmbToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mCurrentProjLbl = new System.Windows.Forms.Label();
            this.timerPublish = new System.Windows.Forms.Timer(this.components);
            this.m_ProjectNodeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ProjectNodeCloseProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ProjectNodeCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeCheckInProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeCheckOutProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeRefreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ProjectNodeDataManager = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodePublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeValidateProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeValidationSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeValidationSummaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ProjectNodeAdminstrationLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeAuditProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeAuditDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeCreateBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeCompareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodePropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ProjectNodeGetLatestRevisionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PnIDContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.PnIDNewDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDNewFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDLinkToDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDCopyDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.PnIdCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdCheckInAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdCheckOutPnIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdUndoCheckOutPnIDToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdRefreshFromProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdCleanupCachedFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIdOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.PnIDDataManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDPublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDValidateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.PnIDExportDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PnIDImportDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_PipingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.PipingNewDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingNewFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingLinkToDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingCopyDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.PipingCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingCheckInMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingCheckOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingUndoCheckOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingRefreshFromProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingCleanupCachedFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.PipingDataManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingPublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingValidateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.PipingExportDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PipingImportDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MiscNewFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscLinkToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MiscProjectCollaboration = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscCheckInAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscUndoCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscRefreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscCleanupCachedFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscOptinsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscNewFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_FolderCollapseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_FolderNewDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderNewFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderLinkToDrawingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderCopyDrawingToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderRenameFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderRemoveFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.FolderCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderCheckInAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderUndoCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderRefreshFromProjectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FolderOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderToolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_FolderDatamanagerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderPublishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderValidateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_FolderToolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_FolderPropertyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscFolderContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MiscFolderLinkToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscFolderCopyFileToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscFolderRenameFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscFolderRemoveFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MiscFolderToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MiscFolderProjectCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscFolderCheckInAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscCheckOutFolderMiscToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscUndoCheckOutFolderMiscToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscFolderRefreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MiscFolderOptionstoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_pipeSpecsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_newPipeSpecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_copySpecsToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator26 = new System.Windows.Forms.ToolStripSeparator();
            this.SpecProjectCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecCheckInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecUndoCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecRefreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecCleanupCachedFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator27 = new System.Windows.Forms.ToolStripSeparator();
            this.m_checkForSpecUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_specUpdateSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_specNodeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_showInSpecViewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_setAsCurrentSpecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileToolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_editSpecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_removeSpecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_renameSpecToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileToolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.SpecFileCollaborationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileCheckInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileUndoCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileRefreshFromProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileOptionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_comboPrjFiles = new Autodesk.ProcessPower.PnP3dManagers.Custom.SeparatorComboBox();
            this.forceUndoCheckOutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SpecFileForceUndoCheckOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ContextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.m_collapsiblePanelTreeView.SuspendLayout();
            this.m_collapsiblePanelAdditionalInfo.SuspendLayout();
            this.m_ButtonCollection.SuspendLayout();
            this.m_ProjectNodeContextMenuStrip.SuspendLayout();
            this.m_PnIDContextMenuStrip.SuspendLayout();
            this.m_PipingContextMenuStrip.SuspendLayout();
            this.m_MiscContextMenuStrip.SuspendLayout();
            this.m_FolderContextMenuStrip.SuspendLayout();
            this.m_MiscFolderContextMenuStrip.SuspendLayout();
            this.m_pipeSpecsContextMenuStrip.SuspendLayout();
            this.m_specNodeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ContextMenuStrip
            // 
            this.m_ContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeProjectToolStripMenuItem,
            this.toolStripSeparator1,
            this.newDrawingToolStripMenuItem,
            this.newFolderToolStripMenuItem,
            this.toolStripSeparator2,
            this.archiveToolStripMenuItem,
            this.toolStripSeparator3,
            this.toolStripSeparator4,
            this.DrawingAutogenPropertiesToolStripMenuItem,
            this.addWorkHistoryToolStripMenuItem,
            this.projectPropertiesToolStripMenuItem1,
            this.drawingPropertiesToolStripMenuItem1,
            this.propertiesToolStripMenuItem,
            this.enableVaultToolStripMenuItem,
            this.GetRevisionToolStripMenuItem,
            this.disableVaultToolStripMenuItem,
            this.ReviseToolStripMenuItem,
            this.ProjectCollaborationMenuItem,
            this.checkInToolStripMenuItem,
            this.optionMenuItem,
            this.forceUndoCheckOutMenuItem,
            this.checkOutUndotoolStripMenuItem,
            this.cleanupCachedFilesMenuItem,
            this.ProjectAdminMenuItem,
            this.CreateProjectBackupMenuItem,
            this.submitToVaultToolStripMenuItem,
            this.checkInSettings,
            this.checkOutSettings,
            this.toolStripSubmitSettings,
            this.toolStripDownloadSettings,
            this.collapseToolStripMenuItem,
            this.renameFolderToolStripMenuItem,
            this.removeFolderToolStripMenuItem,
            this.RefreshXrefListtoolStripMenuItem,
            this.XrefToCurDWGtoolStripMenuItem,
            this.ShowXrefsInUsetoolStripMenuItem,
            this.removeDrawingToolStripMenuItem,
            this.locateDrawingtoolStripMenuItem,
            this.openToolStripMenuItem,
            this.CopyXrefFileToPrjToolStripMenuItem,
            this.openReadonlyToolStripMenuItem,
            this.showDataGridToolStripMenuItem1,
            this.getCheckOutToolStripMenuItem,
            this.checkOutToolStripMenuItem,
            this.toolStripSeparator8,
            this.toolStripSeparator9,
            this.m_MenuItemPublishBox,
            this.toolStripSeparator11,
            this.m_MenuItemExportToACAD,
            this.toolStripSeparator13,
            this.exportDataToExcelToolStripMenuItem1,
            this.importDataFromExcelToolStripMenuItem1,
            this.toolStripSeparator10,
            this.linkToFileToolStripMenuItem,
            this.validateSettingsToolStripMenuItem1,
            this.validateProjectToolStripMenuItem,
            this.validateToolStripMenuItem1,
            this.compressDatabaseToolStripMenuItem,
            this.validateSummaryToolStripMenuItem,
            this.toolStripSeparator12,
            this.auditProjectToolStripMenuItem,
            this.copyFileToProjectToolStripMenuItem,
            this.openFileToolStripMenuItem,
            this.toolStripSeparator14,
            this.removeFileToolStripMenuItem,
            this.renameFileToolStripMenuItem,
            this.linkToDrawingToolStripMenuItem,
            this.copyDrawingToolStripMenuItem,
            this.renameDrawingtoolStripMenuItem,
            this.refreshFromProjectToolStripMenuItem,
            this.removeFromWorkspaceToolStripMenuItem,
            this.removeFilesFromWorkspacetoolStripMenuItem});
            this.m_ContextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.m_ContextMenuStrip, "m_ContextMenuStrip");
            // 
            // closeProjectToolStripMenuItem
            // 
            this.closeProjectToolStripMenuItem.Name = "closeProjectToolStripMenuItem";
            resources.ApplyResources(this.closeProjectToolStripMenuItem, "closeProjectToolStripMenuItem");
            this.closeProjectToolStripMenuItem.Click += new System.EventHandler(this.closeProject_MenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // newDrawingToolStripMenuItem
            // 
            this.newDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.new_sheet;
            this.newDrawingToolStripMenuItem.Name = "newDrawingToolStripMenuItem";
            resources.ApplyResources(this.newDrawingToolStripMenuItem, "newDrawingToolStripMenuItem");
            this.newDrawingToolStripMenuItem.Click += new System.EventHandler(this.newDrawing_MenuItem_Click);
            // 
            // newFolderToolStripMenuItem
            // 
            this.newFolderToolStripMenuItem.Name = "newFolderToolStripMenuItem";
            resources.ApplyResources(this.newFolderToolStripMenuItem, "newFolderToolStripMenuItem");
            this.newFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // archiveToolStripMenuItem
            // 
            this.archiveToolStripMenuItem.Name = "archiveToolStripMenuItem";
            resources.ApplyResources(this.archiveToolStripMenuItem, "archiveToolStripMenuItem");
            this.archiveToolStripMenuItem.Click += new System.EventHandler(this.archive_MenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // DrawingAutogenPropertiesToolStripMenuItem
            // 
            this.DrawingAutogenPropertiesToolStripMenuItem.Name = "DrawingAutogenPropertiesToolStripMenuItem";
            resources.ApplyResources(this.DrawingAutogenPropertiesToolStripMenuItem, "DrawingAutogenPropertiesToolStripMenuItem");
            this.DrawingAutogenPropertiesToolStripMenuItem.Click += new System.EventHandler(this.DrawingAutogenProperties_MenuItem_Click);
            // 
            // addWorkHistoryToolStripMenuItem
            // 
            this.addWorkHistoryToolStripMenuItem.Name = "addWorkHistoryToolStripMenuItem";
            resources.ApplyResources(this.addWorkHistoryToolStripMenuItem, "addWorkHistoryToolStripMenuItem");
            this.addWorkHistoryToolStripMenuItem.Click += new System.EventHandler(this.addWorkHistory_MenuItem_Click);
            // 
            // projectPropertiesToolStripMenuItem1
            // 
            this.projectPropertiesToolStripMenuItem1.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_project_setup_16;
            this.projectPropertiesToolStripMenuItem1.Name = "projectPropertiesToolStripMenuItem1";
            resources.ApplyResources(this.projectPropertiesToolStripMenuItem1, "projectPropertiesToolStripMenuItem1");
            this.projectPropertiesToolStripMenuItem1.Click += new System.EventHandler(this.projectProperties_MenuItem_Click);
            // 
            // drawingPropertiesToolStripMenuItem1
            // 
            this.drawingPropertiesToolStripMenuItem1.Name = "drawingPropertiesToolStripMenuItem1";
            resources.ApplyResources(this.drawingPropertiesToolStripMenuItem1, "drawingPropertiesToolStripMenuItem1");
            this.drawingPropertiesToolStripMenuItem1.Click += new System.EventHandler(this.drawingProperties_MenuItem_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            resources.ApplyResources(this.propertiesToolStripMenuItem, "propertiesToolStripMenuItem");
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.properties_MenuItem_Click);
            // 
            // enableVaultToolStripMenuItem
            // 
            this.enableVaultToolStripMenuItem.Name = "enableVaultToolStripMenuItem";
            resources.ApplyResources(this.enableVaultToolStripMenuItem, "enableVaultToolStripMenuItem");
            this.enableVaultToolStripMenuItem.Click += new System.EventHandler(this.enableVaultToolStripMenuItem_Click);
            // 
            // GetRevisionToolStripMenuItem
            // 
            this.GetRevisionToolStripMenuItem.Name = "GetRevisionToolStripMenuItem";
            resources.ApplyResources(this.GetRevisionToolStripMenuItem, "GetRevisionToolStripMenuItem");
            this.GetRevisionToolStripMenuItem.Click += new System.EventHandler(this.GetRevisionToolStripMenuItem_Click);
            // 
            // disableVaultToolStripMenuItem
            // 
            this.disableVaultToolStripMenuItem.Name = "disableVaultToolStripMenuItem";
            resources.ApplyResources(this.disableVaultToolStripMenuItem, "disableVaultToolStripMenuItem");
            this.disableVaultToolStripMenuItem.Click += new System.EventHandler(this.disableVaultToolStripMenuItem_Click);
            // 
            // ReviseToolStripMenuItem
            // 
            this.ReviseToolStripMenuItem.Name = "ReviseToolStripMenuItem";
            resources.ApplyResources(this.ReviseToolStripMenuItem, "ReviseToolStripMenuItem");
            this.ReviseToolStripMenuItem.Click += new System.EventHandler(this.ReviseToolStripMenuItem_Click);
            // 
            // ProjectCollaborationMenuItem
            // 
            resources.ApplyResources(this.ProjectCollaborationMenuItem, "ProjectCollaborationMenuItem");
            this.ProjectCollaborationMenuItem.Name = "ProjectCollaborationMenuItem";
            // 
            // checkInToolStripMenuItem
            // 
            this.checkInToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.checkInToolStripMenuItem.Name = "checkInToolStripMenuItem";
            resources.ApplyResources(this.checkInToolStripMenuItem, "checkInToolStripMenuItem");
            this.checkInToolStripMenuItem.Click += new System.EventHandler(this.CheckInToolStripMenuItem_Click);
            // 
            // optionMenuItem
            // 
            this.optionMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.optionMenuItem.Name = "optionMenuItem";
            resources.ApplyResources(this.optionMenuItem, "optionMenuItem");
            this.optionMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // checkOutUndotoolStripMenuItem
            // 
            this.checkOutUndotoolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.checkOutUndotoolStripMenuItem.Name = "checkOutUndotoolStripMenuItem";
            resources.ApplyResources(this.checkOutUndotoolStripMenuItem, "checkOutUndotoolStripMenuItem");
            this.checkOutUndotoolStripMenuItem.Click += new System.EventHandler(this.checkOutUndotoolStripMenuItem_Click);
            // 
            // cleanupCachedFilesMenuItem
            // 
            this.cleanupCachedFilesMenuItem.Name = "cleanupCachedFilesMenuItem";
            resources.ApplyResources(this.cleanupCachedFilesMenuItem, "cleanupCachedFilesMenuItem");
            this.cleanupCachedFilesMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // ProjectAdminMenuItem
            // 
            resources.ApplyResources(this.ProjectAdminMenuItem, "ProjectAdminMenuItem");
            this.ProjectAdminMenuItem.Name = "ProjectAdminMenuItem";
            // 
            // CreateProjectBackupMenuItem
            // 
            this.CreateProjectBackupMenuItem.Name = "CreateProjectBackupMenuItem";
            resources.ApplyResources(this.CreateProjectBackupMenuItem, "CreateProjectBackupMenuItem");
            // 
            // submitToVaultToolStripMenuItem
            // 
            this.submitToVaultToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.submitToVaultToolStripMenuItem.Name = "submitToVaultToolStripMenuItem";
            resources.ApplyResources(this.submitToVaultToolStripMenuItem, "submitToVaultToolStripMenuItem");
            this.submitToVaultToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // checkInSettings
            // 
            this.checkInSettings.Name = "checkInSettings";
            resources.ApplyResources(this.checkInSettings, "checkInSettings");
            this.checkInSettings.Click += new System.EventHandler(this.checkInSettings_Click);
            // 
            // checkOutSettings
            // 
            this.checkOutSettings.DoubleClickEnabled = true;
            this.checkOutSettings.Name = "checkOutSettings";
            resources.ApplyResources(this.checkOutSettings, "checkOutSettings");
            this.checkOutSettings.Click += new System.EventHandler(this.checkOutSettings_Click);
            // 
            // toolStripSubmitSettings
            // 
            this.toolStripSubmitSettings.Name = "toolStripSubmitSettings";
            resources.ApplyResources(this.toolStripSubmitSettings, "toolStripSubmitSettings");
            this.toolStripSubmitSettings.Click += new System.EventHandler(this.toolStripSubmitSettings_Click);
            // 
            // toolStripDownloadSettings
            // 
            this.toolStripDownloadSettings.Name = "toolStripDownloadSettings";
            resources.ApplyResources(this.toolStripDownloadSettings, "toolStripDownloadSettings");
            this.toolStripDownloadSettings.Click += new System.EventHandler(this.toolStripDownloadSettings_Click);
            // 
            // collapseToolStripMenuItem
            // 
            this.collapseToolStripMenuItem.Name = "collapseToolStripMenuItem";
            resources.ApplyResources(this.collapseToolStripMenuItem, "collapseToolStripMenuItem");
            this.collapseToolStripMenuItem.Click += new System.EventHandler(this.collapse_MenuItem_Click);
            // 
            // renameFolderToolStripMenuItem
            // 
            this.renameFolderToolStripMenuItem.Name = "renameFolderToolStripMenuItem";
            resources.ApplyResources(this.renameFolderToolStripMenuItem, "renameFolderToolStripMenuItem");
            this.renameFolderToolStripMenuItem.Click += new System.EventHandler(this.renameFolder_MenuItem_Click);
            // 
            // removeFolderToolStripMenuItem
            // 
            this.removeFolderToolStripMenuItem.Name = "removeFolderToolStripMenuItem";
            resources.ApplyResources(this.removeFolderToolStripMenuItem, "removeFolderToolStripMenuItem");
            this.removeFolderToolStripMenuItem.Click += new System.EventHandler(this.removeFolder_MenuItem_Click);
            // 
            // RefreshXrefListtoolStripMenuItem
            // 
            this.RefreshXrefListtoolStripMenuItem.Name = "RefreshXrefListtoolStripMenuItem";
            resources.ApplyResources(this.RefreshXrefListtoolStripMenuItem, "RefreshXrefListtoolStripMenuItem");
            this.RefreshXrefListtoolStripMenuItem.Click += new System.EventHandler(this.RefreshXrefList_MenuItem_Click);
            // 
            // XrefToCurDWGtoolStripMenuItem
            // 
            this.XrefToCurDWGtoolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_XrefToCurDWG_16;
            this.XrefToCurDWGtoolStripMenuItem.Name = "XrefToCurDWGtoolStripMenuItem";
            resources.ApplyResources(this.XrefToCurDWGtoolStripMenuItem, "XrefToCurDWGtoolStripMenuItem");
            this.XrefToCurDWGtoolStripMenuItem.Click += new System.EventHandler(this.XrefToCurDWG_MenuItem_Click);
            // 
            // ShowXrefsInUsetoolStripMenuItem
            // 
            this.ShowXrefsInUsetoolStripMenuItem.Name = "ShowXrefsInUsetoolStripMenuItem";
            resources.ApplyResources(this.ShowXrefsInUsetoolStripMenuItem, "ShowXrefsInUsetoolStripMenuItem");
            this.ShowXrefsInUsetoolStripMenuItem.Click += new System.EventHandler(this.ShowXrefsInUse_MenuItem_Click);
            // 
            // removeDrawingToolStripMenuItem
            // 
            this.removeDrawingToolStripMenuItem.Name = "removeDrawingToolStripMenuItem";
            resources.ApplyResources(this.removeDrawingToolStripMenuItem, "removeDrawingToolStripMenuItem");
            this.removeDrawingToolStripMenuItem.Click += new System.EventHandler(this.removeDrawing_MenuItem_Click);
            // 
            // locateDrawingtoolStripMenuItem
            // 
            this.locateDrawingtoolStripMenuItem.Name = "locateDrawingtoolStripMenuItem";
            resources.ApplyResources(this.locateDrawingtoolStripMenuItem, "locateDrawingtoolStripMenuItem");
            this.locateDrawingtoolStripMenuItem.Click += new System.EventHandler(this.locateDrawing_MenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.Open.ToBitmap();
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
            this.openToolStripMenuItem.Click += new System.EventHandler(this.open_MenuItem_Click);
            // 
            // CopyXrefFileToPrjToolStripMenuItem
            // 
            this.CopyXrefFileToPrjToolStripMenuItem.Name = "CopyXrefFileToPrjToolStripMenuItem";
            resources.ApplyResources(this.CopyXrefFileToPrjToolStripMenuItem, "CopyXrefFileToPrjToolStripMenuItem");
            this.CopyXrefFileToPrjToolStripMenuItem.Click += new System.EventHandler(this.CopyXrefFile_MenuItem_Click);
            // 
            // openReadonlyToolStripMenuItem
            // 
            this.openReadonlyToolStripMenuItem.Name = "openReadonlyToolStripMenuItem";
            resources.ApplyResources(this.openReadonlyToolStripMenuItem, "openReadonlyToolStripMenuItem");
            this.openReadonlyToolStripMenuItem.Click += new System.EventHandler(this.openReadonly_MenuItem_Click);
            // 
            // showDataGridToolStripMenuItem1
            // 
            this.showDataGridToolStripMenuItem1.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_Datagrid_16;
            this.showDataGridToolStripMenuItem1.Name = "showDataGridToolStripMenuItem1";
            resources.ApplyResources(this.showDataGridToolStripMenuItem1, "showDataGridToolStripMenuItem1");
            this.showDataGridToolStripMenuItem1.Click += new System.EventHandler(this.showDataGrid_MenuItem_Click);
            // 
            // getCheckOutToolStripMenuItem
            // 
            this.getCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.getCheckOutToolStripMenuItem.Name = "getCheckOutToolStripMenuItem";
            resources.ApplyResources(this.getCheckOutToolStripMenuItem, "getCheckOutToolStripMenuItem");
            this.getCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutToolStripMenuItem_Click);
            // 
            // checkOutToolStripMenuItem
            // 
            this.checkOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.checkOutToolStripMenuItem.Name = "checkOutToolStripMenuItem";
            resources.ApplyResources(this.checkOutToolStripMenuItem, "checkOutToolStripMenuItem");
            this.checkOutToolStripMenuItem.Click += new System.EventHandler(this.checkOutToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // m_MenuItemPublishBox
            // 
            this.m_MenuItemPublishBox.Name = "m_MenuItemPublishBox";
            resources.ApplyResources(this.m_MenuItemPublishBox, "m_MenuItemPublishBox");
            this.m_MenuItemPublishBox.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // m_MenuItemExportToACAD
            // 
            this.m_MenuItemExportToACAD.Name = "m_MenuItemExportToACAD";
            resources.ApplyResources(this.m_MenuItemExportToACAD, "m_MenuItemExportToACAD");
            this.m_MenuItemExportToACAD.Click += new System.EventHandler(this.m_MenuItemExportToACAD_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // exportDataToExcelToolStripMenuItem1
            // 
            this.exportDataToExcelToolStripMenuItem1.Name = "exportDataToExcelToolStripMenuItem1";
            resources.ApplyResources(this.exportDataToExcelToolStripMenuItem1, "exportDataToExcelToolStripMenuItem1");
            this.exportDataToExcelToolStripMenuItem1.Click += new System.EventHandler(this.exportDataToExcel_MenuItem_Click);
            // 
            // importDataFromExcelToolStripMenuItem1
            // 
            this.importDataFromExcelToolStripMenuItem1.Name = "importDataFromExcelToolStripMenuItem1";
            resources.ApplyResources(this.importDataFromExcelToolStripMenuItem1, "importDataFromExcelToolStripMenuItem1");
            this.importDataFromExcelToolStripMenuItem1.Click += new System.EventHandler(this.importDataFromExcel_MenuItem_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // linkToFileToolStripMenuItem
            // 
            this.linkToFileToolStripMenuItem.Name = "linkToFileToolStripMenuItem";
            resources.ApplyResources(this.linkToFileToolStripMenuItem, "linkToFileToolStripMenuItem");
            this.linkToFileToolStripMenuItem.Click += new System.EventHandler(this.linkToFile_MenuItem_Click);
            // 
            // validateSettingsToolStripMenuItem1
            // 
            this.validateSettingsToolStripMenuItem1.Name = "validateSettingsToolStripMenuItem1";
            resources.ApplyResources(this.validateSettingsToolStripMenuItem1, "validateSettingsToolStripMenuItem1");
            this.validateSettingsToolStripMenuItem1.Click += new System.EventHandler(this.validateSettingsToolStripMenuItem1_Click);
            // 
            // validateProjectToolStripMenuItem
            // 
            this.validateProjectToolStripMenuItem.Name = "validateProjectToolStripMenuItem";
            resources.ApplyResources(this.validateProjectToolStripMenuItem, "validateProjectToolStripMenuItem");
            this.validateProjectToolStripMenuItem.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // validateToolStripMenuItem1
            // 
            this.validateToolStripMenuItem1.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validateSettings_16;
            this.validateToolStripMenuItem1.Name = "validateToolStripMenuItem1";
            resources.ApplyResources(this.validateToolStripMenuItem1, "validateToolStripMenuItem1");
            this.validateToolStripMenuItem1.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // compressDatabaseToolStripMenuItem
            // 
            this.compressDatabaseToolStripMenuItem.Name = "compressDatabaseToolStripMenuItem";
            resources.ApplyResources(this.compressDatabaseToolStripMenuItem, "compressDatabaseToolStripMenuItem");
            this.compressDatabaseToolStripMenuItem.Click += new System.EventHandler(this.compressDatabase_MenuItem_Click);
            // 
            // validateSummaryToolStripMenuItem
            // 
            this.validateSummaryToolStripMenuItem.Name = "validateSummaryToolStripMenuItem";
            resources.ApplyResources(this.validateSummaryToolStripMenuItem, "validateSummaryToolStripMenuItem");
            this.validateSummaryToolStripMenuItem.Click += new System.EventHandler(this.validateSummary_MenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // auditProjectToolStripMenuItem
            // 
            this.auditProjectToolStripMenuItem.Name = "auditProjectToolStripMenuItem";
            resources.ApplyResources(this.auditProjectToolStripMenuItem, "auditProjectToolStripMenuItem");
            this.auditProjectToolStripMenuItem.Click += new System.EventHandler(this.auditProject_MenuItem_Click);
            // 
            // copyFileToProjectToolStripMenuItem
            // 
            this.copyFileToProjectToolStripMenuItem.Name = "copyFileToProjectToolStripMenuItem";
            resources.ApplyResources(this.copyFileToProjectToolStripMenuItem, "copyFileToProjectToolStripMenuItem");
            this.copyFileToProjectToolStripMenuItem.Click += new System.EventHandler(this.copyFileToProject_MenuItem_Click);
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            resources.ApplyResources(this.openFileToolStripMenuItem, "openFileToolStripMenuItem");
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openMiscFile_MenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            resources.ApplyResources(this.toolStripSeparator14, "toolStripSeparator14");
            // 
            // removeFileToolStripMenuItem
            // 
            this.removeFileToolStripMenuItem.Name = "removeFileToolStripMenuItem";
            resources.ApplyResources(this.removeFileToolStripMenuItem, "removeFileToolStripMenuItem");
            this.removeFileToolStripMenuItem.Click += new System.EventHandler(this.removeMiscFile_MenuItem_Click);
            // 
            // renameFileToolStripMenuItem
            // 
            this.renameFileToolStripMenuItem.Name = "renameFileToolStripMenuItem";
            resources.ApplyResources(this.renameFileToolStripMenuItem, "renameFileToolStripMenuItem");
            this.renameFileToolStripMenuItem.Click += new System.EventHandler(this.renameMiscFile_MenuItem_Click);
            // 
            // linkToDrawingToolStripMenuItem
            // 
            this.linkToDrawingToolStripMenuItem.Name = "linkToDrawingToolStripMenuItem";
            resources.ApplyResources(this.linkToDrawingToolStripMenuItem, "linkToDrawingToolStripMenuItem");
            this.linkToDrawingToolStripMenuItem.Click += new System.EventHandler(this.linkDrawing_MenuItem_Click);
            // 
            // copyDrawingToolStripMenuItem
            // 
            this.copyDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.copyToProject_16;
            this.copyDrawingToolStripMenuItem.Name = "copyDrawingToolStripMenuItem";
            resources.ApplyResources(this.copyDrawingToolStripMenuItem, "copyDrawingToolStripMenuItem");
            this.copyDrawingToolStripMenuItem.Click += new System.EventHandler(this.copyDrawing_MenuItem_Click);
            // 
            // renameDrawingtoolStripMenuItem
            // 
            this.renameDrawingtoolStripMenuItem.Name = "renameDrawingtoolStripMenuItem";
            resources.ApplyResources(this.renameDrawingtoolStripMenuItem, "renameDrawingtoolStripMenuItem");
            this.renameDrawingtoolStripMenuItem.Click += new System.EventHandler(this.renameDrawing_MenuItem_Click);
            // 
            // refreshFromProjectToolStripMenuItem
            // 
            this.refreshFromProjectToolStripMenuItem.Name = "refreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.refreshFromProjectToolStripMenuItem, "refreshFromProjectToolStripMenuItem");
            this.refreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.refreshFromVaultToolStripMenuItem_Click);
            // 
            // removeFromWorkspaceToolStripMenuItem
            // 
            this.removeFromWorkspaceToolStripMenuItem.Name = "removeFromWorkspaceToolStripMenuItem";
            resources.ApplyResources(this.removeFromWorkspaceToolStripMenuItem, "removeFromWorkspaceToolStripMenuItem");
            this.removeFromWorkspaceToolStripMenuItem.Click += new System.EventHandler(this.removeFromWorkspaceToolStripMenuItem_Click);
            // 
            // removeFilesFromWorkspacetoolStripMenuItem
            // 
            this.removeFilesFromWorkspacetoolStripMenuItem.Name = "removeFilesFromWorkspacetoolStripMenuItem";
            resources.ApplyResources(this.removeFilesFromWorkspacetoolStripMenuItem, "removeFilesFromWorkspacetoolStripMenuItem");
            this.removeFilesFromWorkspacetoolStripMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.m_listBoxSearchResults);
            this.splitContainer1.Panel1.Controls.Add(this.m_btnSearch);
            this.splitContainer1.Panel1.Controls.Add(this.m_TextBoxSearch);
            this.splitContainer1.Panel1.Controls.Add(this.m_linkInfoLabel);
            this.splitContainer1.Panel1.Controls.Add(this.m_linkInfoIcon);
            this.splitContainer1.Panel1.Controls.Add(this.m_collapsiblePanelTreeView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.m_collapsiblePanelAdditionalInfo);
            // 
            // m_listBoxSearchResults
            // 
            resources.ApplyResources(this.m_listBoxSearchResults, "m_listBoxSearchResults");
            this.m_listBoxSearchResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_listBoxSearchResults.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_listBoxSearchResults.FormattingEnabled = true;
            this.m_listBoxSearchResults.Name = "m_listBoxSearchResults";
            this.m_listBoxSearchResults.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.m_listBoxSearchResults_DrawItem);
            this.m_listBoxSearchResults.SelectedIndexChanged += new System.EventHandler(this.m_listBoxSearchResults_SelectedIndexChanged);
            // 
            // m_btnSearch
            // 
            resources.ApplyResources(this.m_btnSearch, "m_btnSearch");
            this.m_btnSearch.FlatAppearance.BorderSize = 0;
            this.m_btnSearch.Name = "m_btnSearch";
            this.m_btnSearch.UseVisualStyleBackColor = true;
            this.m_btnSearch.Click += new System.EventHandler(this.m_btnSearch_Click);
            // 
            // m_TextBoxSearch
            // 
            resources.ApplyResources(this.m_TextBoxSearch, "m_TextBoxSearch");
            this.m_TextBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_TextBoxSearch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(155)))), ((int)(((byte)(155)))), ((int)(((byte)(155)))));
            this.m_TextBoxSearch.Name = "m_TextBoxSearch";
            this.m_TextBoxSearch.TextChanged += new System.EventHandler(this.m_TextBoxSearch_TextChanged);
            this.m_TextBoxSearch.Enter += new System.EventHandler(this.m_TextBoxSearch_Enter);
            this.m_TextBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_TextBoxSearch_KeyDown);
            this.m_TextBoxSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_TextBoxSearch_KeyPress);
            this.m_TextBoxSearch.Leave += new System.EventHandler(this.m_TextBoxSearch_Leave);
            // 
            // m_linkInfoLabel
            // 
            resources.ApplyResources(this.m_linkInfoLabel, "m_linkInfoLabel");
            this.m_linkInfoLabel.BackColor = System.Drawing.SystemColors.Window;
            this.m_linkInfoLabel.Name = "m_linkInfoLabel";
            this.m_linkInfoLabel.TabStop = true;
            this.m_linkInfoLabel.Click += new System.EventHandler(this.m_linkInfoIcon_Click);
            // 
            // m_linkInfoIcon
            // 
            this.m_linkInfoIcon.BackColor = System.Drawing.SystemColors.Window;
            this.m_linkInfoIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.m_linkInfoIcon, "m_linkInfoIcon");
            this.m_linkInfoIcon.ImageList = this.m_imageList;
            this.m_linkInfoIcon.Name = "m_linkInfoIcon";
            this.m_linkInfoIcon.Click += new System.EventHandler(this.m_linkInfoIcon_Click);
            // 
            // m_imageList
            // 
            this.m_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imageList.ImageStream")));
            this.m_imageList.TransparentColor = System.Drawing.Color.Magenta;
            this.m_imageList.Images.SetKeyName(0, "acdr_info.bmp");
            // 
            // m_collapsiblePanelTreeView
            // 
            this.m_collapsiblePanelTreeView.Collapsible = true;
            this.m_collapsiblePanelTreeView.Controls.Add(this.m_treeView);
            resources.ApplyResources(this.m_collapsiblePanelTreeView, "m_collapsiblePanelTreeView");
            this.m_collapsiblePanelTreeView.EnableExpanded = true;
            this.m_collapsiblePanelTreeView.Expanded = true;
            this.m_collapsiblePanelTreeView.MinimumHeight = 0;
            this.m_collapsiblePanelTreeView.Name = "m_collapsiblePanelTreeView";
            this.m_collapsiblePanelTreeView.Collapsed += new CollapsiblePanel.ExpandedEventHandler(this.collapsiblePanelTreeView_Collapsed);
            this.m_collapsiblePanelTreeView.HdBtnClicked += new CollapsiblePanel.HeaderButtonClickedEventHandler(this.collapsiblePanelTreeView_HdBtnClicked);
            // 
            // m_treeView
            // 
            this.m_treeView.AllowDrag = true;
            this.m_treeView.AllowDrop = true;
            resources.ApplyResources(this.m_treeView, "m_treeView");
            this.m_treeView.ContextMenuStrip = this.m_ContextMenuStrip;
            this.m_treeView.HideSelection = false;
            this.m_treeView.ItemHeight = 19;
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.OverrideContextMenu = false;
            this.m_treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_AfterLabelEdit);
            this.m_treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeExpand);
            this.m_treeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCollapse);
            this.m_treeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterExpand);
            this.m_treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
            this.m_treeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_NodeMouseDoubleClick);
            this.m_treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseDown);
            // 
            // m_collapsiblePanelAdditionalInfo
            // 
            this.m_collapsiblePanelAdditionalInfo.Collapsible = true;
            this.m_collapsiblePanelAdditionalInfo.Controls.Add(this.m_AdditionalInfoUserCtrl);
            resources.ApplyResources(this.m_collapsiblePanelAdditionalInfo, "m_collapsiblePanelAdditionalInfo");
            this.m_collapsiblePanelAdditionalInfo.EnableExpanded = true;
            this.m_collapsiblePanelAdditionalInfo.Expanded = true;
            this.m_collapsiblePanelAdditionalInfo.MinimumHeight = 0;
            this.m_collapsiblePanelAdditionalInfo.Name = "m_collapsiblePanelAdditionalInfo";
            this.m_collapsiblePanelAdditionalInfo.Collapsed += new CollapsiblePanel.ExpandedEventHandler(this.collapsiblePanelAdditionalInfo_Collapsed);
            this.m_collapsiblePanelAdditionalInfo.HdBtnClicked += new CollapsiblePanel.HeaderButtonClickedEventHandler(this.collapsiblePanelAdditionalInfo_HdBtnClicked);
            this.m_collapsiblePanelAdditionalInfo.Resize += new System.EventHandler(this.collapsiblePanelAdditionalInfo_Resize);
            // 
            // m_AdditionalInfoUserCtrl
            // 
            resources.ApplyResources(this.m_AdditionalInfoUserCtrl, "m_AdditionalInfoUserCtrl");
            this.m_AdditionalInfoUserCtrl.Name = "m_AdditionalInfoUserCtrl";
            // 
            // m_ButtonCollection
            // 
            resources.ApplyResources(this.m_ButtonCollection, "m_ButtonCollection");
            this.m_ButtonCollection.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ButtonCollection.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.m_ButtonCollection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DropDownBtn_Publish,
            this.m_DropDownBtn_Report});
            this.m_ButtonCollection.Name = "m_ButtonCollection";
            // 
            // m_DropDownBtn_Publish
            // 
            this.m_DropDownBtn_Publish.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_DropDownBtn_Publish, "m_DropDownBtn_Publish");
            this.m_DropDownBtn_Publish.Name = "m_DropDownBtn_Publish";
            this.m_DropDownBtn_Publish.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // m_DropDownBtn_Report
            // 
            this.m_DropDownBtn_Report.AutoToolTip = false;
            this.m_DropDownBtn_Report.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_DropDownBtn_Report.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showDataGridToolStripMenuItem,
            this.toolStripSeparator5,
            this.exportDataToExcelToolStripMenuItem,
            this.importDataFromExcelToolStripMenuItem,
            this.toolStripSeparator6,
            this.reportsToolStripMenuItem});
            resources.ApplyResources(this.m_DropDownBtn_Report, "m_DropDownBtn_Report");
            this.m_DropDownBtn_Report.Name = "m_DropDownBtn_Report";
            this.m_DropDownBtn_Report.DropDownClosed += new System.EventHandler(this.ReportDropDownBtn_DropDownClosed);
            this.m_DropDownBtn_Report.DropDownOpening += new System.EventHandler(this.ReportDropDownBtn_DropDownOpening);
            // 
            // showDataGridToolStripMenuItem
            // 
            this.showDataGridToolStripMenuItem.Name = "showDataGridToolStripMenuItem";
            resources.ApplyResources(this.showDataGridToolStripMenuItem, "showDataGridToolStripMenuItem");
            this.showDataGridToolStripMenuItem.Click += new System.EventHandler(this.showDataGridToolStripDropDownButton_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // exportDataToExcelToolStripMenuItem
            // 
            this.exportDataToExcelToolStripMenuItem.Name = "exportDataToExcelToolStripMenuItem";
            resources.ApplyResources(this.exportDataToExcelToolStripMenuItem, "exportDataToExcelToolStripMenuItem");
            this.exportDataToExcelToolStripMenuItem.Click += new System.EventHandler(this.exportDataToExcel_MenuItem_Click);
            // 
            // importDataFromExcelToolStripMenuItem
            // 
            this.importDataFromExcelToolStripMenuItem.Name = "importDataFromExcelToolStripMenuItem";
            resources.ApplyResources(this.importDataFromExcelToolStripMenuItem, "importDataFromExcelToolStripMenuItem");
            this.importDataFromExcelToolStripMenuItem.Click += new System.EventHandler(this.importDataFromExcel_MenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
            resources.ApplyResources(this.reportsToolStripMenuItem, "reportsToolStripMenuItem");
            this.reportsToolStripMenuItem.Click += new System.EventHandler(this.reports_MenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // mCurrentProjLbl
            // 
            resources.ApplyResources(this.mCurrentProjLbl, "mCurrentProjLbl");
            this.mCurrentProjLbl.Name = "mCurrentProjLbl";
            // 
            // timerPublish
            // 
            this.timerPublish.Tick += new System.EventHandler(this.timerPublish_Tick);
            // 
            // m_ProjectNodeContextMenuStrip
            // 
            this.m_ProjectNodeContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_ProjectNodeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ProjectNodeCloseProjectToolStripMenuItem,
            this.ProjectNodeToolStripSeparator2,
            this.ProjectNodeCollaborationMenuItem,
            this.ProjectNodeCheckInProjectToolStripMenuItem,
            this.ProjectNodeCheckOutProjectToolStripMenuItem,
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem,
            this.ProjectNodeRefreshFromProjectToolStripMenuItem,
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem,
            this.ProjectNodeOptions,
            this.ProjectNodeToolStripSeparator1,
            this.ProjectNodeDataManager,
            this.ProjectNodePublishToolStripMenuItem,
            this.ProjectNodeValidateProjectToolStripMenuItem,
            this.ProjectNodeValidationSettingsToolStripMenuItem,
            this.ProjectNodeValidationSummaryToolStripMenuItem,
            this.ProjectNodeToolStripSeparator3,
            this.ProjectNodeAdminstrationLabel,
            this.ProjectNodeAuditProjectToolStripMenuItem,
            this.ProjectNodeAuditDatabaseToolStripMenuItem,
            this.ProjectNodeCreateBackup,
            this.ProjectNodeCompareToolStripMenuItem,
            this.ProjectNodePropertiesToolStripMenuItem});
            this.m_ProjectNodeContextMenuStrip.Name = "m_ProjectNodeContextMenuStrip";
            resources.ApplyResources(this.m_ProjectNodeContextMenuStrip, "m_ProjectNodeContextMenuStrip");
            // 
            // ProjectNodeCloseProjectToolStripMenuItem
            // 
            this.ProjectNodeCloseProjectToolStripMenuItem.Name = "ProjectNodeCloseProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeCloseProjectToolStripMenuItem, "ProjectNodeCloseProjectToolStripMenuItem");
            this.ProjectNodeCloseProjectToolStripMenuItem.Click += new System.EventHandler(this.closeProject_MenuItem_Click);
            // 
            // ProjectNodeToolStripSeparator2
            // 
            this.ProjectNodeToolStripSeparator2.Name = "ProjectNodeToolStripSeparator2";
            resources.ApplyResources(this.ProjectNodeToolStripSeparator2, "ProjectNodeToolStripSeparator2");
            // 
            // ProjectNodeCollaborationMenuItem
            // 
            resources.ApplyResources(this.ProjectNodeCollaborationMenuItem, "ProjectNodeCollaborationMenuItem");
            this.ProjectNodeCollaborationMenuItem.Name = "ProjectNodeCollaborationMenuItem";
            // 
            // ProjectNodeCheckInProjectToolStripMenuItem
            // 
            this.ProjectNodeCheckInProjectToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.ProjectNodeCheckInProjectToolStripMenuItem.Name = "ProjectNodeCheckInProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeCheckInProjectToolStripMenuItem, "ProjectNodeCheckInProjectToolStripMenuItem");
            this.ProjectNodeCheckInProjectToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // ProjectNodeCheckOutProjectToolStripMenuItem
            // 
            this.ProjectNodeCheckOutProjectToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.ProjectNodeCheckOutProjectToolStripMenuItem.Name = "ProjectNodeCheckOutProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeCheckOutProjectToolStripMenuItem, "ProjectNodeCheckOutProjectToolStripMenuItem");
            this.ProjectNodeCheckOutProjectToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // ProjectNodeUndoCheckOutProjectToolStripMenuItem
            // 
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem.Name = "ProjectNodeUndoCheckOutProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeUndoCheckOutProjectToolStripMenuItem, "ProjectNodeUndoCheckOutProjectToolStripMenuItem");
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // ProjectNodeRefreshFromProjectToolStripMenuItem
            // 
            this.ProjectNodeRefreshFromProjectToolStripMenuItem.Name = "ProjectNodeRefreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeRefreshFromProjectToolStripMenuItem, "ProjectNodeRefreshFromProjectToolStripMenuItem");
            this.ProjectNodeRefreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.synchronizeDownToolStripMenuItem_Click);
            // 
            // ProjectNodeCleanupCachedFilesToolStripMenuItem
            // 
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem.Name = "ProjectNodeCleanupCachedFilesToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeCleanupCachedFilesToolStripMenuItem, "ProjectNodeCleanupCachedFilesToolStripMenuItem");
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // ProjectNodeOptions
            // 
            this.ProjectNodeOptions.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.ProjectNodeOptions.Name = "ProjectNodeOptions";
            resources.ApplyResources(this.ProjectNodeOptions, "ProjectNodeOptions");
            this.ProjectNodeOptions.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // ProjectNodeToolStripSeparator1
            // 
            this.ProjectNodeToolStripSeparator1.Name = "ProjectNodeToolStripSeparator1";
            resources.ApplyResources(this.ProjectNodeToolStripSeparator1, "ProjectNodeToolStripSeparator1");
            // 
            // ProjectNodeDataManager
            // 
            this.ProjectNodeDataManager.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_Datagrid_16;
            this.ProjectNodeDataManager.Name = "ProjectNodeDataManager";
            resources.ApplyResources(this.ProjectNodeDataManager, "ProjectNodeDataManager");
            this.ProjectNodeDataManager.Click += new System.EventHandler(this.showDataGrid_MenuItem_Click);
            // 
            // ProjectNodePublishToolStripMenuItem
            // 
            this.ProjectNodePublishToolStripMenuItem.Name = "ProjectNodePublishToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodePublishToolStripMenuItem, "ProjectNodePublishToolStripMenuItem");
            this.ProjectNodePublishToolStripMenuItem.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // ProjectNodeValidateProjectToolStripMenuItem
            // 
            this.ProjectNodeValidateProjectToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validate_new_16;
            this.ProjectNodeValidateProjectToolStripMenuItem.Name = "ProjectNodeValidateProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeValidateProjectToolStripMenuItem, "ProjectNodeValidateProjectToolStripMenuItem");
            this.ProjectNodeValidateProjectToolStripMenuItem.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // ProjectNodeValidationSettingsToolStripMenuItem
            // 
            this.ProjectNodeValidationSettingsToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validateSettings_16;
            this.ProjectNodeValidationSettingsToolStripMenuItem.Name = "ProjectNodeValidationSettingsToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeValidationSettingsToolStripMenuItem, "ProjectNodeValidationSettingsToolStripMenuItem");
            this.ProjectNodeValidationSettingsToolStripMenuItem.Click += new System.EventHandler(this.validateSettingsToolStripMenuItem1_Click);
            // 
            // ProjectNodeValidationSummaryToolStripMenuItem
            // 
            this.ProjectNodeValidationSummaryToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validateSummary_16;
            this.ProjectNodeValidationSummaryToolStripMenuItem.Name = "ProjectNodeValidationSummaryToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeValidationSummaryToolStripMenuItem, "ProjectNodeValidationSummaryToolStripMenuItem");
            this.ProjectNodeValidationSummaryToolStripMenuItem.Click += new System.EventHandler(this.validateSummary_MenuItem_Click);
            // 
            // ProjectNodeToolStripSeparator3
            // 
            this.ProjectNodeToolStripSeparator3.Name = "ProjectNodeToolStripSeparator3";
            resources.ApplyResources(this.ProjectNodeToolStripSeparator3, "ProjectNodeToolStripSeparator3");
            // 
            // ProjectNodeAdminstrationLabel
            // 
            resources.ApplyResources(this.ProjectNodeAdminstrationLabel, "ProjectNodeAdminstrationLabel");
            this.ProjectNodeAdminstrationLabel.Name = "ProjectNodeAdminstrationLabel";
            // 
            // ProjectNodeAuditProjectToolStripMenuItem
            // 
            this.ProjectNodeAuditProjectToolStripMenuItem.Name = "ProjectNodeAuditProjectToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeAuditProjectToolStripMenuItem, "ProjectNodeAuditProjectToolStripMenuItem");
            this.ProjectNodeAuditProjectToolStripMenuItem.Click += new System.EventHandler(this.auditProject_MenuItem_Click);
            // 
            // ProjectNodeAuditDatabaseToolStripMenuItem
            // 
            this.ProjectNodeAuditDatabaseToolStripMenuItem.Name = "ProjectNodeAuditDatabaseToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeAuditDatabaseToolStripMenuItem, "ProjectNodeAuditDatabaseToolStripMenuItem");
            this.ProjectNodeAuditDatabaseToolStripMenuItem.Click += new System.EventHandler(this.auditDatabase_MenuItem_Click);
            // 
            // ProjectNodeCreateBackup
            // 
            this.ProjectNodeCreateBackup.Name = "ProjectNodeCreateBackup";
            resources.ApplyResources(this.ProjectNodeCreateBackup, "ProjectNodeCreateBackup");
            this.ProjectNodeCreateBackup.Click += new System.EventHandler(this.ProjectCreateBackupMenuItem_Click);
            // 
            // ProjectNodeCompareToolStripMenuItem
            // 
            this.ProjectNodeCompareToolStripMenuItem.Name = "ProjectNodeCompareToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeCompareToolStripMenuItem, "ProjectNodeCompareToolStripMenuItem");
            this.ProjectNodeCompareToolStripMenuItem.Click += new System.EventHandler(this.ProjectNodeCompareToolStripMenuItem_Click);
            // 
            // ProjectNodePropertiesToolStripMenuItem
            // 
            this.ProjectNodePropertiesToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_project_setup_16;
            this.ProjectNodePropertiesToolStripMenuItem.Name = "ProjectNodePropertiesToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodePropertiesToolStripMenuItem, "ProjectNodePropertiesToolStripMenuItem");
            this.ProjectNodePropertiesToolStripMenuItem.Click += new System.EventHandler(this.projectProperties_MenuItem_Click);
            // 
            // ProjectNodeGetLatestRevisionToolStripMenuItem
            // 
            this.ProjectNodeGetLatestRevisionToolStripMenuItem.Name = "ProjectNodeGetLatestRevisionToolStripMenuItem";
            resources.ApplyResources(this.ProjectNodeGetLatestRevisionToolStripMenuItem, "ProjectNodeGetLatestRevisionToolStripMenuItem");
            this.ProjectNodeGetLatestRevisionToolStripMenuItem.Click += new System.EventHandler(this.getLatestFilesToolStripMenuItem_Click);
            // 
            // m_PnIDContextMenuStrip
            // 
            this.m_PnIDContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_PnIDContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PnIDNewDrawingToolStripMenuItem,
            this.PnIDNewFolderToolStripMenuItem,
            this.PnIDLinkToDrawingToolStripMenuItem,
            this.PnIDCopyDrawingToolStripMenuItem,
            this.PnIDToolStripSeparator1,
            this.PnIdCollaborationMenuItem,
            this.PnIdCheckInAllToolStripMenuItem,
            this.PnIdCheckOutPnIDToolStripMenuItem,
            this.PnIdUndoCheckOutPnIDToolStripMenuItem,
            this.PnIdRefreshFromProjectMenuItem,
            this.PnIdCleanupCachedFilesMenuItem,
            this.PnIdOptionsMenuItem,
            this.PnIDToolStripSeparator2,
            this.PnIDDataManagerToolStripMenuItem,
            this.PnIDPublishToolStripMenuItem,
            this.PnIDValidateToolStripMenuItem,
            this.PnIDToolStripSeparator3,
            this.PnIDExportDataToolStripMenuItem,
            this.PnIDImportDataToolStripMenuItem});
            this.m_PnIDContextMenuStrip.Name = "m_PnIDContextMenuStrip";
            resources.ApplyResources(this.m_PnIDContextMenuStrip, "m_PnIDContextMenuStrip");
            // 
            // PnIDNewDrawingToolStripMenuItem
            // 
            this.PnIDNewDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.new_sheet;
            this.PnIDNewDrawingToolStripMenuItem.Name = "PnIDNewDrawingToolStripMenuItem";
            resources.ApplyResources(this.PnIDNewDrawingToolStripMenuItem, "PnIDNewDrawingToolStripMenuItem");
            this.PnIDNewDrawingToolStripMenuItem.Click += new System.EventHandler(this.newDrawing_MenuItem_Click);
            // 
            // PnIDNewFolderToolStripMenuItem
            // 
            this.PnIDNewFolderToolStripMenuItem.Name = "PnIDNewFolderToolStripMenuItem";
            resources.ApplyResources(this.PnIDNewFolderToolStripMenuItem, "PnIDNewFolderToolStripMenuItem");
            this.PnIDNewFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // PnIDLinkToDrawingToolStripMenuItem
            // 
            this.PnIDLinkToDrawingToolStripMenuItem.Name = "PnIDLinkToDrawingToolStripMenuItem";
            resources.ApplyResources(this.PnIDLinkToDrawingToolStripMenuItem, "PnIDLinkToDrawingToolStripMenuItem");
            this.PnIDLinkToDrawingToolStripMenuItem.Click += new System.EventHandler(this.linkDrawing_MenuItem_Click);
            // 
            // PnIDCopyDrawingToolStripMenuItem
            // 
            this.PnIDCopyDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.copyToProject_16;
            this.PnIDCopyDrawingToolStripMenuItem.Name = "PnIDCopyDrawingToolStripMenuItem";
            resources.ApplyResources(this.PnIDCopyDrawingToolStripMenuItem, "PnIDCopyDrawingToolStripMenuItem");
            this.PnIDCopyDrawingToolStripMenuItem.Click += new System.EventHandler(this.copyDrawing_MenuItem_Click);
            // 
            // PnIDToolStripSeparator1
            // 
            this.PnIDToolStripSeparator1.Name = "PnIDToolStripSeparator1";
            resources.ApplyResources(this.PnIDToolStripSeparator1, "PnIDToolStripSeparator1");
            // 
            // PnIdCollaborationMenuItem
            // 
            resources.ApplyResources(this.PnIdCollaborationMenuItem, "PnIdCollaborationMenuItem");
            this.PnIdCollaborationMenuItem.Name = "PnIdCollaborationMenuItem";
            // 
            // PnIdCheckInAllToolStripMenuItem
            // 
            this.PnIdCheckInAllToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.PnIdCheckInAllToolStripMenuItem.Name = "PnIdCheckInAllToolStripMenuItem";
            resources.ApplyResources(this.PnIdCheckInAllToolStripMenuItem, "PnIdCheckInAllToolStripMenuItem");
            this.PnIdCheckInAllToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // PnIdCheckOutPnIDToolStripMenuItem
            // 
            this.PnIdCheckOutPnIDToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.PnIdCheckOutPnIDToolStripMenuItem.Name = "PnIdCheckOutPnIDToolStripMenuItem";
            resources.ApplyResources(this.PnIdCheckOutPnIDToolStripMenuItem, "PnIdCheckOutPnIDToolStripMenuItem");
            this.PnIdCheckOutPnIDToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // PnIdUndoCheckOutPnIDToolStripMenuItem
            // 
            this.PnIdUndoCheckOutPnIDToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.PnIdUndoCheckOutPnIDToolStripMenuItem.Name = "PnIdUndoCheckOutPnIDToolStripMenuItem";
            resources.ApplyResources(this.PnIdUndoCheckOutPnIDToolStripMenuItem, "PnIdUndoCheckOutPnIDToolStripMenuItem");
            this.PnIdUndoCheckOutPnIDToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // PnIdRefreshFromProjectMenuItem
            // 
            this.PnIdRefreshFromProjectMenuItem.Name = "PnIdRefreshFromProjectMenuItem";
            resources.ApplyResources(this.PnIdRefreshFromProjectMenuItem, "PnIdRefreshFromProjectMenuItem");
            this.PnIdRefreshFromProjectMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // PnIdCleanupCachedFilesMenuItem
            // 
            this.PnIdCleanupCachedFilesMenuItem.Name = "PnIdCleanupCachedFilesMenuItem";
            resources.ApplyResources(this.PnIdCleanupCachedFilesMenuItem, "PnIdCleanupCachedFilesMenuItem");
            this.PnIdCleanupCachedFilesMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // PnIdOptionsMenuItem
            // 
            this.PnIdOptionsMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.PnIdOptionsMenuItem.Name = "PnIdOptionsMenuItem";
            resources.ApplyResources(this.PnIdOptionsMenuItem, "PnIdOptionsMenuItem");
            this.PnIdOptionsMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // PnIDToolStripSeparator2
            // 
            this.PnIDToolStripSeparator2.Name = "PnIDToolStripSeparator2";
            resources.ApplyResources(this.PnIDToolStripSeparator2, "PnIDToolStripSeparator2");
            // 
            // PnIDDataManagerToolStripMenuItem
            // 
            this.PnIDDataManagerToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_Datagrid_16;
            this.PnIDDataManagerToolStripMenuItem.Name = "PnIDDataManagerToolStripMenuItem";
            resources.ApplyResources(this.PnIDDataManagerToolStripMenuItem, "PnIDDataManagerToolStripMenuItem");
            this.PnIDDataManagerToolStripMenuItem.Click += new System.EventHandler(this.showDataGrid_MenuItem_Click);
            // 
            // PnIDPublishToolStripMenuItem
            // 
            this.PnIDPublishToolStripMenuItem.Name = "PnIDPublishToolStripMenuItem";
            resources.ApplyResources(this.PnIDPublishToolStripMenuItem, "PnIDPublishToolStripMenuItem");
            this.PnIDPublishToolStripMenuItem.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // PnIDValidateToolStripMenuItem
            // 
            this.PnIDValidateToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validate_new_16;
            this.PnIDValidateToolStripMenuItem.Name = "PnIDValidateToolStripMenuItem";
            resources.ApplyResources(this.PnIDValidateToolStripMenuItem, "PnIDValidateToolStripMenuItem");
            this.PnIDValidateToolStripMenuItem.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // PnIDToolStripSeparator3
            // 
            this.PnIDToolStripSeparator3.Name = "PnIDToolStripSeparator3";
            resources.ApplyResources(this.PnIDToolStripSeparator3, "PnIDToolStripSeparator3");
            // 
            // PnIDExportDataToolStripMenuItem
            // 
            this.PnIDExportDataToolStripMenuItem.Name = "PnIDExportDataToolStripMenuItem";
            resources.ApplyResources(this.PnIDExportDataToolStripMenuItem, "PnIDExportDataToolStripMenuItem");
            this.PnIDExportDataToolStripMenuItem.Click += new System.EventHandler(this.exportDataToExcel_MenuItem_Click);
            // 
            // PnIDImportDataToolStripMenuItem
            // 
            this.PnIDImportDataToolStripMenuItem.Name = "PnIDImportDataToolStripMenuItem";
            resources.ApplyResources(this.PnIDImportDataToolStripMenuItem, "PnIDImportDataToolStripMenuItem");
            this.PnIDImportDataToolStripMenuItem.Click += new System.EventHandler(this.importDataFromExcel_MenuItem_Click);
            // 
            // m_PipingContextMenuStrip
            // 
            this.m_PipingContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_PipingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.PipingNewDrawingToolStripMenuItem,
            this.PipingNewFolderToolStripMenuItem,
            this.PipingLinkToDrawingToolStripMenuItem,
            this.PipingCopyDrawingToolStripMenuItem,
            this.PipingToolStripSeparator3,
            this.PipingCollaborationMenuItem,
            this.PipingCheckInMenuItem,
            this.PipingCheckOutMenuItem,
            this.PipingUndoCheckOutMenuItem,
            this.PipingRefreshFromProjectMenuItem,
            this.PipingCleanupCachedFilesMenuItem,
            this.PipingOptionsMenuItem,
            this.PipingToolStripSeparator2,
            this.PipingDataManagerToolStripMenuItem,
            this.PipingPublishToolStripMenuItem,
            this.PipingValidateToolStripMenuItem,
            this.PipingToolStripSeparator1,
            this.PipingExportDataToolStripMenuItem,
            this.PipingImportDataToolStripMenuItem});
            this.m_PipingContextMenuStrip.Name = "m_PipingContextMenuStrip";
            resources.ApplyResources(this.m_PipingContextMenuStrip, "m_PipingContextMenuStrip");
            // 
            // PipingNewDrawingToolStripMenuItem
            // 
            this.PipingNewDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.new_sheet;
            this.PipingNewDrawingToolStripMenuItem.Name = "PipingNewDrawingToolStripMenuItem";
            resources.ApplyResources(this.PipingNewDrawingToolStripMenuItem, "PipingNewDrawingToolStripMenuItem");
            this.PipingNewDrawingToolStripMenuItem.Click += new System.EventHandler(this.newDrawing_MenuItem_Click);
            // 
            // PipingNewFolderToolStripMenuItem
            // 
            this.PipingNewFolderToolStripMenuItem.Name = "PipingNewFolderToolStripMenuItem";
            resources.ApplyResources(this.PipingNewFolderToolStripMenuItem, "PipingNewFolderToolStripMenuItem");
            this.PipingNewFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // PipingLinkToDrawingToolStripMenuItem
            // 
            this.PipingLinkToDrawingToolStripMenuItem.Name = "PipingLinkToDrawingToolStripMenuItem";
            resources.ApplyResources(this.PipingLinkToDrawingToolStripMenuItem, "PipingLinkToDrawingToolStripMenuItem");
            this.PipingLinkToDrawingToolStripMenuItem.Click += new System.EventHandler(this.linkDrawing_MenuItem_Click);
            // 
            // PipingCopyDrawingToolStripMenuItem
            // 
            this.PipingCopyDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.copyToProject_16;
            this.PipingCopyDrawingToolStripMenuItem.Name = "PipingCopyDrawingToolStripMenuItem";
            resources.ApplyResources(this.PipingCopyDrawingToolStripMenuItem, "PipingCopyDrawingToolStripMenuItem");
            this.PipingCopyDrawingToolStripMenuItem.Click += new System.EventHandler(this.copyDrawing_MenuItem_Click);
            // 
            // PipingToolStripSeparator3
            // 
            this.PipingToolStripSeparator3.Name = "PipingToolStripSeparator3";
            resources.ApplyResources(this.PipingToolStripSeparator3, "PipingToolStripSeparator3");
            // 
            // PipingCollaborationMenuItem
            // 
            resources.ApplyResources(this.PipingCollaborationMenuItem, "PipingCollaborationMenuItem");
            this.PipingCollaborationMenuItem.Name = "PipingCollaborationMenuItem";
            // 
            // PipingCheckInMenuItem
            // 
            this.PipingCheckInMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.PipingCheckInMenuItem.Name = "PipingCheckInMenuItem";
            resources.ApplyResources(this.PipingCheckInMenuItem, "PipingCheckInMenuItem");
            this.PipingCheckInMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // PipingCheckOutMenuItem
            // 
            this.PipingCheckOutMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.PipingCheckOutMenuItem.Name = "PipingCheckOutMenuItem";
            resources.ApplyResources(this.PipingCheckOutMenuItem, "PipingCheckOutMenuItem");
            this.PipingCheckOutMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // PipingUndoCheckOutMenuItem
            // 
            this.PipingUndoCheckOutMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.PipingUndoCheckOutMenuItem.Name = "PipingUndoCheckOutMenuItem";
            resources.ApplyResources(this.PipingUndoCheckOutMenuItem, "PipingUndoCheckOutMenuItem");
            this.PipingUndoCheckOutMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // PipingRefreshFromProjectMenuItem
            // 
            this.PipingRefreshFromProjectMenuItem.Name = "PipingRefreshFromProjectMenuItem";
            resources.ApplyResources(this.PipingRefreshFromProjectMenuItem, "PipingRefreshFromProjectMenuItem");
            this.PipingRefreshFromProjectMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // PipingCleanupCachedFilesMenuItem
            // 
            this.PipingCleanupCachedFilesMenuItem.Name = "PipingCleanupCachedFilesMenuItem";
            resources.ApplyResources(this.PipingCleanupCachedFilesMenuItem, "PipingCleanupCachedFilesMenuItem");
            this.PipingCleanupCachedFilesMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // PipingOptionsMenuItem
            // 
            this.PipingOptionsMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.PipingOptionsMenuItem.Name = "PipingOptionsMenuItem";
            resources.ApplyResources(this.PipingOptionsMenuItem, "PipingOptionsMenuItem");
            this.PipingOptionsMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // PipingToolStripSeparator2
            // 
            this.PipingToolStripSeparator2.Name = "PipingToolStripSeparator2";
            resources.ApplyResources(this.PipingToolStripSeparator2, "PipingToolStripSeparator2");
            // 
            // PipingDataManagerToolStripMenuItem
            // 
            this.PipingDataManagerToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_Datagrid_16;
            this.PipingDataManagerToolStripMenuItem.Name = "PipingDataManagerToolStripMenuItem";
            resources.ApplyResources(this.PipingDataManagerToolStripMenuItem, "PipingDataManagerToolStripMenuItem");
            this.PipingDataManagerToolStripMenuItem.Click += new System.EventHandler(this.showDataGrid_MenuItem_Click);
            // 
            // PipingPublishToolStripMenuItem
            // 
            this.PipingPublishToolStripMenuItem.Name = "PipingPublishToolStripMenuItem";
            resources.ApplyResources(this.PipingPublishToolStripMenuItem, "PipingPublishToolStripMenuItem");
            this.PipingPublishToolStripMenuItem.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // PipingValidateToolStripMenuItem
            // 
            this.PipingValidateToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validate_new_16;
            this.PipingValidateToolStripMenuItem.Name = "PipingValidateToolStripMenuItem";
            resources.ApplyResources(this.PipingValidateToolStripMenuItem, "PipingValidateToolStripMenuItem");
            this.PipingValidateToolStripMenuItem.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // PipingToolStripSeparator1
            // 
            this.PipingToolStripSeparator1.Name = "PipingToolStripSeparator1";
            resources.ApplyResources(this.PipingToolStripSeparator1, "PipingToolStripSeparator1");
            // 
            // PipingExportDataToolStripMenuItem
            // 
            this.PipingExportDataToolStripMenuItem.Name = "PipingExportDataToolStripMenuItem";
            resources.ApplyResources(this.PipingExportDataToolStripMenuItem, "PipingExportDataToolStripMenuItem");
            this.PipingExportDataToolStripMenuItem.Click += new System.EventHandler(this.exportDataToExcel_MenuItem_Click);
            // 
            // PipingImportDataToolStripMenuItem
            // 
            this.PipingImportDataToolStripMenuItem.Name = "PipingImportDataToolStripMenuItem";
            resources.ApplyResources(this.PipingImportDataToolStripMenuItem, "PipingImportDataToolStripMenuItem");
            this.PipingImportDataToolStripMenuItem.Click += new System.EventHandler(this.importDataFromExcel_MenuItem_Click);
            // 
            // m_MiscContextMenuStrip
            // 
            this.m_MiscContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_MiscContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MiscNewFolderToolStripMenuItem,
            this.MiscLinkToFileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.MiscToolStripSeparator1,
            this.MiscProjectCollaboration,
            this.MiscCheckInAllToolStripMenuItem,
            this.MiscCheckOutToolStripMenuItem,
            this.MiscUndoCheckOutToolStripMenuItem,
            this.MiscRefreshFromProjectToolStripMenuItem,
            this.MiscCleanupCachedFiles,
            this.MiscOptinsToolStripMenuItem});
            this.m_MiscContextMenuStrip.Name = "m_MiscContextMenuStrip";
            resources.ApplyResources(this.m_MiscContextMenuStrip, "m_MiscContextMenuStrip");
            // 
            // MiscNewFolderToolStripMenuItem
            // 
            this.MiscNewFolderToolStripMenuItem.Name = "MiscNewFolderToolStripMenuItem";
            resources.ApplyResources(this.MiscNewFolderToolStripMenuItem, "MiscNewFolderToolStripMenuItem");
            this.MiscNewFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // MiscLinkToFileToolStripMenuItem
            // 
            this.MiscLinkToFileToolStripMenuItem.Name = "MiscLinkToFileToolStripMenuItem";
            resources.ApplyResources(this.MiscLinkToFileToolStripMenuItem, "MiscLinkToFileToolStripMenuItem");
            this.MiscLinkToFileToolStripMenuItem.Click += new System.EventHandler(this.linkToFile_MenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Click += new System.EventHandler(this.copyFileToProject_MenuItem_Click);
            // 
            // MiscToolStripSeparator1
            // 
            this.MiscToolStripSeparator1.Name = "MiscToolStripSeparator1";
            resources.ApplyResources(this.MiscToolStripSeparator1, "MiscToolStripSeparator1");
            // 
            // MiscProjectCollaboration
            // 
            resources.ApplyResources(this.MiscProjectCollaboration, "MiscProjectCollaboration");
            this.MiscProjectCollaboration.Name = "MiscProjectCollaboration";
            // 
            // MiscCheckInAllToolStripMenuItem
            // 
            this.MiscCheckInAllToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.MiscCheckInAllToolStripMenuItem.Name = "MiscCheckInAllToolStripMenuItem";
            resources.ApplyResources(this.MiscCheckInAllToolStripMenuItem, "MiscCheckInAllToolStripMenuItem");
            this.MiscCheckInAllToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // MiscCheckOutToolStripMenuItem
            // 
            this.MiscCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.MiscCheckOutToolStripMenuItem.Name = "MiscCheckOutToolStripMenuItem";
            resources.ApplyResources(this.MiscCheckOutToolStripMenuItem, "MiscCheckOutToolStripMenuItem");
            this.MiscCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // MiscUndoCheckOutToolStripMenuItem
            // 
            this.MiscUndoCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.MiscUndoCheckOutToolStripMenuItem.Name = "MiscUndoCheckOutToolStripMenuItem";
            resources.ApplyResources(this.MiscUndoCheckOutToolStripMenuItem, "MiscUndoCheckOutToolStripMenuItem");
            this.MiscUndoCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // MiscRefreshFromProjectToolStripMenuItem
            // 
            this.MiscRefreshFromProjectToolStripMenuItem.Name = "MiscRefreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.MiscRefreshFromProjectToolStripMenuItem, "MiscRefreshFromProjectToolStripMenuItem");
            this.MiscRefreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // MiscCleanupCachedFiles
            // 
            this.MiscCleanupCachedFiles.Name = "MiscCleanupCachedFiles";
            resources.ApplyResources(this.MiscCleanupCachedFiles, "MiscCleanupCachedFiles");
            this.MiscCleanupCachedFiles.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // MiscOptinsToolStripMenuItem
            // 
            this.MiscOptinsToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.MiscOptinsToolStripMenuItem.Name = "MiscOptinsToolStripMenuItem";
            resources.ApplyResources(this.MiscOptinsToolStripMenuItem, "MiscOptinsToolStripMenuItem");
            this.MiscOptinsToolStripMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // m_FolderContextMenuStrip
            // 
            this.m_FolderContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_FolderContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FolderCollapseToolStripMenuItem,
            this.m_FolderToolStripSeparator1,
            this.m_FolderNewDrawingToolStripMenuItem,
            this.m_FolderNewFolderToolStripMenuItem,
            this.m_FolderLinkToDrawingToolStripMenuItem,
            this.m_FolderCopyDrawingToProjectToolStripMenuItem,
            this.m_FolderRenameFolderToolStripMenuItem,
            this.m_FolderRemoveFolderToolStripMenuItem,
            this.FolderToolStripSeparator2,
            this.FolderCollaborationMenuItem,
            this.FolderCheckInAllToolStripMenuItem,
            this.FolderCheckOutToolStripMenuItem,
            this.FolderUndoCheckOutToolStripMenuItem,
            this.FolderRefreshFromProjectMenuItem,
            this.FolderOptionsMenuItem,
            this.m_FolderToolStripSeparator3,
            this.m_FolderPublishToolStripMenuItem,
            this.m_FolderValidateToolStripMenuItem,
            this.m_FolderToolStripSeparator4,
            this.m_FolderPropertyToolStripMenuItem});
            this.m_FolderContextMenuStrip.Name = "m_FolderContextMenuStrip";
            resources.ApplyResources(this.m_FolderContextMenuStrip, "m_FolderContextMenuStrip");
            // 
            // m_FolderCollapseToolStripMenuItem
            // 
            this.m_FolderCollapseToolStripMenuItem.Name = "m_FolderCollapseToolStripMenuItem";
            resources.ApplyResources(this.m_FolderCollapseToolStripMenuItem, "m_FolderCollapseToolStripMenuItem");
            this.m_FolderCollapseToolStripMenuItem.Click += new System.EventHandler(this.collapse_MenuItem_Click);
            // 
            // m_FolderToolStripSeparator1
            // 
            this.m_FolderToolStripSeparator1.Name = "m_FolderToolStripSeparator1";
            resources.ApplyResources(this.m_FolderToolStripSeparator1, "m_FolderToolStripSeparator1");
            // 
            // m_FolderNewDrawingToolStripMenuItem
            // 
            this.m_FolderNewDrawingToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.new_sheet;
            this.m_FolderNewDrawingToolStripMenuItem.Name = "m_FolderNewDrawingToolStripMenuItem";
            resources.ApplyResources(this.m_FolderNewDrawingToolStripMenuItem, "m_FolderNewDrawingToolStripMenuItem");
            this.m_FolderNewDrawingToolStripMenuItem.Click += new System.EventHandler(this.newDrawing_MenuItem_Click);
            // 
            // m_FolderNewFolderToolStripMenuItem
            // 
            this.m_FolderNewFolderToolStripMenuItem.Name = "m_FolderNewFolderToolStripMenuItem";
            resources.ApplyResources(this.m_FolderNewFolderToolStripMenuItem, "m_FolderNewFolderToolStripMenuItem");
            this.m_FolderNewFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // m_FolderLinkToDrawingToolStripMenuItem
            // 
            this.m_FolderLinkToDrawingToolStripMenuItem.Name = "m_FolderLinkToDrawingToolStripMenuItem";
            resources.ApplyResources(this.m_FolderLinkToDrawingToolStripMenuItem, "m_FolderLinkToDrawingToolStripMenuItem");
            this.m_FolderLinkToDrawingToolStripMenuItem.Click += new System.EventHandler(this.linkDrawing_MenuItem_Click);
            // 
            // m_FolderCopyDrawingToProjectToolStripMenuItem
            // 
            this.m_FolderCopyDrawingToProjectToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.copyToProject_16;
            this.m_FolderCopyDrawingToProjectToolStripMenuItem.Name = "m_FolderCopyDrawingToProjectToolStripMenuItem";
            resources.ApplyResources(this.m_FolderCopyDrawingToProjectToolStripMenuItem, "m_FolderCopyDrawingToProjectToolStripMenuItem");
            this.m_FolderCopyDrawingToProjectToolStripMenuItem.Click += new System.EventHandler(this.copyDrawing_MenuItem_Click);
            // 
            // m_FolderRenameFolderToolStripMenuItem
            // 
            this.m_FolderRenameFolderToolStripMenuItem.Name = "m_FolderRenameFolderToolStripMenuItem";
            resources.ApplyResources(this.m_FolderRenameFolderToolStripMenuItem, "m_FolderRenameFolderToolStripMenuItem");
            this.m_FolderRenameFolderToolStripMenuItem.Click += new System.EventHandler(this.renameFolder_MenuItem_Click);
            // 
            // m_FolderRemoveFolderToolStripMenuItem
            // 
            this.m_FolderRemoveFolderToolStripMenuItem.Name = "m_FolderRemoveFolderToolStripMenuItem";
            resources.ApplyResources(this.m_FolderRemoveFolderToolStripMenuItem, "m_FolderRemoveFolderToolStripMenuItem");
            this.m_FolderRemoveFolderToolStripMenuItem.Click += new System.EventHandler(this.removeFolder_MenuItem_Click);
            // 
            // FolderToolStripSeparator2
            // 
            this.FolderToolStripSeparator2.Name = "FolderToolStripSeparator2";
            resources.ApplyResources(this.FolderToolStripSeparator2, "FolderToolStripSeparator2");
            // 
            // FolderCollaborationMenuItem
            // 
            resources.ApplyResources(this.FolderCollaborationMenuItem, "FolderCollaborationMenuItem");
            this.FolderCollaborationMenuItem.Name = "FolderCollaborationMenuItem";
            // 
            // FolderCheckInAllToolStripMenuItem
            // 
            this.FolderCheckInAllToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.FolderCheckInAllToolStripMenuItem.Name = "FolderCheckInAllToolStripMenuItem";
            resources.ApplyResources(this.FolderCheckInAllToolStripMenuItem, "FolderCheckInAllToolStripMenuItem");
            this.FolderCheckInAllToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // FolderCheckOutToolStripMenuItem
            // 
            this.FolderCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.FolderCheckOutToolStripMenuItem.Name = "FolderCheckOutToolStripMenuItem";
            resources.ApplyResources(this.FolderCheckOutToolStripMenuItem, "FolderCheckOutToolStripMenuItem");
            this.FolderCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // FolderUndoCheckOutToolStripMenuItem
            // 
            this.FolderUndoCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.FolderUndoCheckOutToolStripMenuItem.Name = "FolderUndoCheckOutToolStripMenuItem";
            resources.ApplyResources(this.FolderUndoCheckOutToolStripMenuItem, "FolderUndoCheckOutToolStripMenuItem");
            this.FolderUndoCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // FolderRefreshFromProjectMenuItem
            // 
            this.FolderRefreshFromProjectMenuItem.Name = "FolderRefreshFromProjectMenuItem";
            resources.ApplyResources(this.FolderRefreshFromProjectMenuItem, "FolderRefreshFromProjectMenuItem");
            this.FolderRefreshFromProjectMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // FolderOptionsMenuItem
            // 
            this.FolderOptionsMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.FolderOptionsMenuItem.Name = "FolderOptionsMenuItem";
            resources.ApplyResources(this.FolderOptionsMenuItem, "FolderOptionsMenuItem");
            this.FolderOptionsMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // m_FolderToolStripSeparator3
            // 
            this.m_FolderToolStripSeparator3.Name = "m_FolderToolStripSeparator3";
            resources.ApplyResources(this.m_FolderToolStripSeparator3, "m_FolderToolStripSeparator3");
            // 
            // m_FolderDatamanagerMenuItem
            // 
            this.m_FolderDatamanagerMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_Datagrid_16;
            this.m_FolderDatamanagerMenuItem.Name = "m_FolderDatamanagerMenuItem";
            resources.ApplyResources(this.m_FolderDatamanagerMenuItem, "m_FolderDatamanagerMenuItem");
            this.m_FolderDatamanagerMenuItem.CheckStateChanged += new System.EventHandler(this.showDataGrid_MenuItem_Click);
            // 
            // m_FolderPublishToolStripMenuItem
            // 
            this.m_FolderPublishToolStripMenuItem.Name = "m_FolderPublishToolStripMenuItem";
            resources.ApplyResources(this.m_FolderPublishToolStripMenuItem, "m_FolderPublishToolStripMenuItem");
            this.m_FolderPublishToolStripMenuItem.Click += new System.EventHandler(this.m_MenuItemPublishBox_Click);
            // 
            // m_FolderValidateToolStripMenuItem
            // 
            this.m_FolderValidateToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_validate_new_16;
            this.m_FolderValidateToolStripMenuItem.Name = "m_FolderValidateToolStripMenuItem";
            resources.ApplyResources(this.m_FolderValidateToolStripMenuItem, "m_FolderValidateToolStripMenuItem");
            this.m_FolderValidateToolStripMenuItem.Click += new System.EventHandler(this.validate_MenuItem_Click);
            // 
            // m_FolderToolStripSeparator4
            // 
            this.m_FolderToolStripSeparator4.Name = "m_FolderToolStripSeparator4";
            resources.ApplyResources(this.m_FolderToolStripSeparator4, "m_FolderToolStripSeparator4");
            // 
            // m_FolderPropertyToolStripMenuItem
            // 
            this.m_FolderPropertyToolStripMenuItem.Name = "m_FolderPropertyToolStripMenuItem";
            resources.ApplyResources(this.m_FolderPropertyToolStripMenuItem, "m_FolderPropertyToolStripMenuItem");
            this.m_FolderPropertyToolStripMenuItem.Click += new System.EventHandler(this.properties_MenuItem_Click);
            // 
            // m_MiscFolderContextMenuStrip
            // 
            this.m_MiscFolderContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_MiscFolderContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MiscNewFolderToolStripMenuItem,
            this.m_MiscFolderLinkToFileToolStripMenuItem,
            this.m_MiscFolderCopyFileToProjectToolStripMenuItem,
            this.m_MiscFolderRenameFolderToolStripMenuItem,
            this.m_MiscFolderRemoveFolderToolStripMenuItem,
            this.m_MiscFolderToolStripSeparator1,
            this.MiscFolderProjectCollaborationMenuItem,
            this.MiscFolderCheckInAllToolStripMenuItem,
            this.MiscCheckOutFolderMiscToolStripMenuItem,
            this.MiscUndoCheckOutFolderMiscToolStripMenuItem,
            this.MiscFolderRefreshFromProjectToolStripMenuItem,
            this.MiscFolderOptionstoolStripMenuItem});
            this.m_MiscFolderContextMenuStrip.Name = "m_MiscFolderContextMenuStrip";
            resources.ApplyResources(this.m_MiscFolderContextMenuStrip, "m_MiscFolderContextMenuStrip");
            // 
            // m_MiscNewFolderToolStripMenuItem
            // 
            this.m_MiscNewFolderToolStripMenuItem.Name = "m_MiscNewFolderToolStripMenuItem";
            resources.ApplyResources(this.m_MiscNewFolderToolStripMenuItem, "m_MiscNewFolderToolStripMenuItem");
            this.m_MiscNewFolderToolStripMenuItem.Click += new System.EventHandler(this.newFolder_MenuItem_Click);
            // 
            // m_MiscFolderLinkToFileToolStripMenuItem
            // 
            this.m_MiscFolderLinkToFileToolStripMenuItem.Name = "m_MiscFolderLinkToFileToolStripMenuItem";
            resources.ApplyResources(this.m_MiscFolderLinkToFileToolStripMenuItem, "m_MiscFolderLinkToFileToolStripMenuItem");
            this.m_MiscFolderLinkToFileToolStripMenuItem.Click += new System.EventHandler(this.linkToFile_MenuItem_Click);
            // 
            // m_MiscFolderCopyFileToProjectToolStripMenuItem
            // 
            this.m_MiscFolderCopyFileToProjectToolStripMenuItem.Name = "m_MiscFolderCopyFileToProjectToolStripMenuItem";
            resources.ApplyResources(this.m_MiscFolderCopyFileToProjectToolStripMenuItem, "m_MiscFolderCopyFileToProjectToolStripMenuItem");
            this.m_MiscFolderCopyFileToProjectToolStripMenuItem.Click += new System.EventHandler(this.copyFileToProject_MenuItem_Click);
            // 
            // m_MiscFolderRenameFolderToolStripMenuItem
            // 
            this.m_MiscFolderRenameFolderToolStripMenuItem.Name = "m_MiscFolderRenameFolderToolStripMenuItem";
            resources.ApplyResources(this.m_MiscFolderRenameFolderToolStripMenuItem, "m_MiscFolderRenameFolderToolStripMenuItem");
            this.m_MiscFolderRenameFolderToolStripMenuItem.Click += new System.EventHandler(this.renameFolder_MenuItem_Click);
            // 
            // m_MiscFolderRemoveFolderToolStripMenuItem
            // 
            this.m_MiscFolderRemoveFolderToolStripMenuItem.Name = "m_MiscFolderRemoveFolderToolStripMenuItem";
            resources.ApplyResources(this.m_MiscFolderRemoveFolderToolStripMenuItem, "m_MiscFolderRemoveFolderToolStripMenuItem");
            this.m_MiscFolderRemoveFolderToolStripMenuItem.Click += new System.EventHandler(this.removeFolder_MenuItem_Click);
            // 
            // m_MiscFolderToolStripSeparator1
            // 
            this.m_MiscFolderToolStripSeparator1.Name = "m_MiscFolderToolStripSeparator1";
            resources.ApplyResources(this.m_MiscFolderToolStripSeparator1, "m_MiscFolderToolStripSeparator1");
            // 
            // MiscFolderProjectCollaborationMenuItem
            // 
            resources.ApplyResources(this.MiscFolderProjectCollaborationMenuItem, "MiscFolderProjectCollaborationMenuItem");
            this.MiscFolderProjectCollaborationMenuItem.Name = "MiscFolderProjectCollaborationMenuItem";
            // 
            // MiscFolderCheckInAllToolStripMenuItem
            // 
            this.MiscFolderCheckInAllToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.MiscFolderCheckInAllToolStripMenuItem.Name = "MiscFolderCheckInAllToolStripMenuItem";
            resources.ApplyResources(this.MiscFolderCheckInAllToolStripMenuItem, "MiscFolderCheckInAllToolStripMenuItem");
            this.MiscFolderCheckInAllToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // MiscCheckOutFolderMiscToolStripMenuItem
            // 
            this.MiscCheckOutFolderMiscToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.MiscCheckOutFolderMiscToolStripMenuItem.Name = "MiscCheckOutFolderMiscToolStripMenuItem";
            resources.ApplyResources(this.MiscCheckOutFolderMiscToolStripMenuItem, "MiscCheckOutFolderMiscToolStripMenuItem");
            this.MiscCheckOutFolderMiscToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // MiscUndoCheckOutFolderMiscToolStripMenuItem
            // 
            this.MiscUndoCheckOutFolderMiscToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.MiscUndoCheckOutFolderMiscToolStripMenuItem.Name = "MiscUndoCheckOutFolderMiscToolStripMenuItem";
            resources.ApplyResources(this.MiscUndoCheckOutFolderMiscToolStripMenuItem, "MiscUndoCheckOutFolderMiscToolStripMenuItem");
            this.MiscUndoCheckOutFolderMiscToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // MiscFolderRefreshFromProjectToolStripMenuItem
            // 
            this.MiscFolderRefreshFromProjectToolStripMenuItem.Name = "MiscFolderRefreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.MiscFolderRefreshFromProjectToolStripMenuItem, "MiscFolderRefreshFromProjectToolStripMenuItem");
            this.MiscFolderRefreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // MiscFolderOptionstoolStripMenuItem
            // 
            this.MiscFolderOptionstoolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.MiscFolderOptionstoolStripMenuItem.Name = "MiscFolderOptionstoolStripMenuItem";
            resources.ApplyResources(this.MiscFolderOptionstoolStripMenuItem, "MiscFolderOptionstoolStripMenuItem");
            this.MiscFolderOptionstoolStripMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // m_pipeSpecsContextMenuStrip
            // 
            this.m_pipeSpecsContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_pipeSpecsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_newPipeSpecToolStripMenuItem,
            this.m_copySpecsToProjectToolStripMenuItem,
            this.toolStripSeparator26,
            this.SpecProjectCollaborationMenuItem,
            this.SpecCheckInToolStripMenuItem,
            this.SpecCheckOutToolStripMenuItem,
            this.SpecUndoCheckOutToolStripMenuItem,
            this.SpecRefreshFromProjectToolStripMenuItem,
            this.SpecCleanupCachedFilesMenuItem,
            this.SpecOptionsMenuItem,
            this.toolStripSeparator27,
            this.m_checkForSpecUpdatesToolStripMenuItem,
            this.m_specUpdateSettingsToolStripMenuItem});
            this.m_pipeSpecsContextMenuStrip.Name = "m_pipeSpecsContextMenuStrip";
            resources.ApplyResources(this.m_pipeSpecsContextMenuStrip, "m_pipeSpecsContextMenuStrip");
            // 
            // m_newPipeSpecToolStripMenuItem
            // 
            this.m_newPipeSpecToolStripMenuItem.Name = "m_newPipeSpecToolStripMenuItem";
            resources.ApplyResources(this.m_newPipeSpecToolStripMenuItem, "m_newPipeSpecToolStripMenuItem");
            this.m_newPipeSpecToolStripMenuItem.Click += new System.EventHandler(this.newSpec_MenuItem_Click);
            // 
            // m_copySpecsToProjectToolStripMenuItem
            // 
            this.m_copySpecsToProjectToolStripMenuItem.Name = "m_copySpecsToProjectToolStripMenuItem";
            resources.ApplyResources(this.m_copySpecsToProjectToolStripMenuItem, "m_copySpecsToProjectToolStripMenuItem");
            this.m_copySpecsToProjectToolStripMenuItem.Click += new System.EventHandler(this.copySpecs_MenuItem_Click);
            // 
            // toolStripSeparator26
            // 
            this.toolStripSeparator26.Name = "toolStripSeparator26";
            resources.ApplyResources(this.toolStripSeparator26, "toolStripSeparator26");
            // 
            // SpecProjectCollaborationMenuItem
            // 
            resources.ApplyResources(this.SpecProjectCollaborationMenuItem, "SpecProjectCollaborationMenuItem");
            this.SpecProjectCollaborationMenuItem.Name = "SpecProjectCollaborationMenuItem";
            // 
            // SpecCheckInToolStripMenuItem
            // 
            this.SpecCheckInToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.SpecCheckInToolStripMenuItem.Name = "SpecCheckInToolStripMenuItem";
            resources.ApplyResources(this.SpecCheckInToolStripMenuItem, "SpecCheckInToolStripMenuItem");
            this.SpecCheckInToolStripMenuItem.Click += new System.EventHandler(this.submitToVaultToolStripMenuItem_Click);
            // 
            // SpecCheckOutToolStripMenuItem
            // 
            this.SpecCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.SpecCheckOutToolStripMenuItem.Name = "SpecCheckOutToolStripMenuItem";
            resources.ApplyResources(this.SpecCheckOutToolStripMenuItem, "SpecCheckOutToolStripMenuItem");
            this.SpecCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getCheckOutFolderToolStripMenuItem_Click);
            // 
            // SpecUndoCheckOutToolStripMenuItem
            // 
            this.SpecUndoCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.SpecUndoCheckOutToolStripMenuItem.Name = "SpecUndoCheckOutToolStripMenuItem";
            resources.ApplyResources(this.SpecUndoCheckOutToolStripMenuItem, "SpecUndoCheckOutToolStripMenuItem");
            this.SpecUndoCheckOutToolStripMenuItem.Click += new System.EventHandler(this.getUndoCheckOutProjectToolStripMenuItem_Click);
            // 
            // SpecRefreshFromProjectToolStripMenuItem
            // 
            this.SpecRefreshFromProjectToolStripMenuItem.Name = "SpecRefreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.SpecRefreshFromProjectToolStripMenuItem, "SpecRefreshFromProjectToolStripMenuItem");
            this.SpecRefreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.refreshAllFromVaultToolStripMenuItem_Click);
            // 
            // SpecCleanupCachedFilesMenuItem
            // 
            this.SpecCleanupCachedFilesMenuItem.Name = "SpecCleanupCachedFilesMenuItem";
            resources.ApplyResources(this.SpecCleanupCachedFilesMenuItem, "SpecCleanupCachedFilesMenuItem");
            this.SpecCleanupCachedFilesMenuItem.Click += new System.EventHandler(this.removeAllFromWorkspaceToolStripMenuItem_Click);
            // 
            // SpecOptionsMenuItem
            // 
            this.SpecOptionsMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.SpecOptionsMenuItem.Name = "SpecOptionsMenuItem";
            resources.ApplyResources(this.SpecOptionsMenuItem, "SpecOptionsMenuItem");
            this.SpecOptionsMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // toolStripSeparator27
            // 
            this.toolStripSeparator27.Name = "toolStripSeparator27";
            resources.ApplyResources(this.toolStripSeparator27, "toolStripSeparator27");
            // 
            // m_checkForSpecUpdatesToolStripMenuItem
            // 
            this.m_checkForSpecUpdatesToolStripMenuItem.Name = "m_checkForSpecUpdatesToolStripMenuItem";
            resources.ApplyResources(this.m_checkForSpecUpdatesToolStripMenuItem, "m_checkForSpecUpdatesToolStripMenuItem");
            this.m_checkForSpecUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForSpeccUpdates_MenuItem_Click);
            // 
            // m_specUpdateSettingsToolStripMenuItem
            // 
            this.m_specUpdateSettingsToolStripMenuItem.Name = "m_specUpdateSettingsToolStripMenuItem";
            resources.ApplyResources(this.m_specUpdateSettingsToolStripMenuItem, "m_specUpdateSettingsToolStripMenuItem");
            this.m_specUpdateSettingsToolStripMenuItem.Click += new System.EventHandler(this.specUpdateSettings_MenuItem_Click);
            // 
            // m_specNodeContextMenuStrip
            // 
            this.m_specNodeContextMenuStrip.ImageScalingSize = new System.Drawing.Size(16, 16);
            this.m_specNodeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_showInSpecViewerToolStripMenuItem,
            this.m_setAsCurrentSpecToolStripMenuItem,
            this.SpecFileToolStripSeparator1,
            this.m_editSpecToolStripMenuItem,
            this.m_removeSpecToolStripMenuItem,
            this.m_renameSpecToolStripMenuItem,
            this.SpecFileToolStripSeparator2,
            this.SpecFileCollaborationMenuItem,
            this.SpecFileCheckInToolStripMenuItem,
            this.SpecFileCheckOutToolStripMenuItem,
            this.SpecFileUndoCheckOutToolStripMenuItem,
            this.SpecFileForceUndoCheckOutToolStripMenuItem,
            this.SpecFileRefreshFromProjectToolStripMenuItem,
            this.SpecFileOptionMenuItem});
            this.m_specNodeContextMenuStrip.Name = "m_specNodeContextMenuStrip";
            resources.ApplyResources(this.m_specNodeContextMenuStrip, "m_specNodeContextMenuStrip");
            // 
            // m_showInSpecViewerToolStripMenuItem
            // 
            this.m_showInSpecViewerToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_spec_viewer_16;
            this.m_showInSpecViewerToolStripMenuItem.Name = "m_showInSpecViewerToolStripMenuItem";
            resources.ApplyResources(this.m_showInSpecViewerToolStripMenuItem, "m_showInSpecViewerToolStripMenuItem");
            this.m_showInSpecViewerToolStripMenuItem.Click += new System.EventHandler(this.showInSpecViewer_MenuItem_Click);
            // 
            // m_setAsCurrentSpecToolStripMenuItem
            // 
            this.m_setAsCurrentSpecToolStripMenuItem.Name = "m_setAsCurrentSpecToolStripMenuItem";
            resources.ApplyResources(this.m_setAsCurrentSpecToolStripMenuItem, "m_setAsCurrentSpecToolStripMenuItem");
            this.m_setAsCurrentSpecToolStripMenuItem.Click += new System.EventHandler(this.setAsCurrentSpec_MenuItem_Click);
            // 
            // SpecFileToolStripSeparator1
            // 
            this.SpecFileToolStripSeparator1.Name = "SpecFileToolStripSeparator1";
            resources.ApplyResources(this.SpecFileToolStripSeparator1, "SpecFileToolStripSeparator1");
            // 
            // m_editSpecToolStripMenuItem
            // 
            this.m_editSpecToolStripMenuItem.Name = "m_editSpecToolStripMenuItem";
            resources.ApplyResources(this.m_editSpecToolStripMenuItem, "m_editSpecToolStripMenuItem");
            this.m_editSpecToolStripMenuItem.Click += new System.EventHandler(this.editSpec_MenuItem_Click);
            // 
            // m_removeSpecToolStripMenuItem
            // 
            this.m_removeSpecToolStripMenuItem.Name = "m_removeSpecToolStripMenuItem";
            resources.ApplyResources(this.m_removeSpecToolStripMenuItem, "m_removeSpecToolStripMenuItem");
            this.m_removeSpecToolStripMenuItem.Click += new System.EventHandler(this.removeSpec_MenuItem_Click);
            // 
            // m_renameSpecToolStripMenuItem
            // 
            this.m_renameSpecToolStripMenuItem.Name = "m_renameSpecToolStripMenuItem";
            resources.ApplyResources(this.m_renameSpecToolStripMenuItem, "m_renameSpecToolStripMenuItem");
            this.m_renameSpecToolStripMenuItem.Click += new System.EventHandler(this.renameSpec_MenuItem_Click);
            // 
            // SpecFileToolStripSeparator2
            // 
            this.SpecFileToolStripSeparator2.Name = "SpecFileToolStripSeparator2";
            resources.ApplyResources(this.SpecFileToolStripSeparator2, "SpecFileToolStripSeparator2");
            // 
            // SpecFileCollaborationMenuItem
            // 
            resources.ApplyResources(this.SpecFileCollaborationMenuItem, "SpecFileCollaborationMenuItem");
            this.SpecFileCollaborationMenuItem.Name = "SpecFileCollaborationMenuItem";
            // 
            // SpecFileCheckInToolStripMenuItem
            // 
            this.SpecFileCheckInToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckIn_16;
            this.SpecFileCheckInToolStripMenuItem.Name = "SpecFileCheckInToolStripMenuItem";
            resources.ApplyResources(this.SpecFileCheckInToolStripMenuItem, "SpecFileCheckInToolStripMenuItem");
            this.SpecFileCheckInToolStripMenuItem.Click += new System.EventHandler(this.CheckInToolStripMenuItem_Click);
            // 
            // SpecFileCheckOutToolStripMenuItem
            // 
            this.SpecFileCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultCheckOut_16;
            this.SpecFileCheckOutToolStripMenuItem.Name = "SpecFileCheckOutToolStripMenuItem";
            resources.ApplyResources(this.SpecFileCheckOutToolStripMenuItem, "SpecFileCheckOutToolStripMenuItem");
            this.SpecFileCheckOutToolStripMenuItem.Click += new System.EventHandler(this.checkOutToolStripMenuItem_Click);
            // 
            // SpecFileUndoCheckOutToolStripMenuItem
            // 
            this.SpecFileUndoCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.SpecFileUndoCheckOutToolStripMenuItem.Name = "SpecFileUndoCheckOutToolStripMenuItem";
            resources.ApplyResources(this.SpecFileUndoCheckOutToolStripMenuItem, "SpecFileUndoCheckOutToolStripMenuItem");
            this.SpecFileUndoCheckOutToolStripMenuItem.Click += new System.EventHandler(this.checkOutUndotoolStripMenuItem_Click);
            // 
            // SpecFileRefreshFromProjectToolStripMenuItem
            // 
            this.SpecFileRefreshFromProjectToolStripMenuItem.Name = "SpecFileRefreshFromProjectToolStripMenuItem";
            resources.ApplyResources(this.SpecFileRefreshFromProjectToolStripMenuItem, "SpecFileRefreshFromProjectToolStripMenuItem");
            this.SpecFileRefreshFromProjectToolStripMenuItem.Click += new System.EventHandler(this.refreshFromVaultToolStripMenuItem_Click);
            // 
            // SpecFileOptionMenuItem
            // 
            this.SpecFileOptionMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultOptions_16;
            this.SpecFileOptionMenuItem.Name = "SpecFileOptionMenuItem";
            resources.ApplyResources(this.SpecFileOptionMenuItem, "SpecFileOptionMenuItem");
            this.SpecFileOptionMenuItem.Click += new System.EventHandler(this.CollaborationOptionsMenuItem_Click);
            // 
            // m_comboPrjFiles
            // 
            resources.ApplyResources(this.m_comboPrjFiles, "m_comboPrjFiles");
            this.m_comboPrjFiles.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_comboPrjFiles.DropDownHeight = 400;
            this.m_comboPrjFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboPrjFiles.FormattingEnabled = true;
            this.m_comboPrjFiles.Name = "m_comboPrjFiles";
            this.m_comboPrjFiles.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxPrjFiles_DrawItem);
            this.m_comboPrjFiles.DropDown += new System.EventHandler(this.comboBoxPrjFiles_DropDown);
            this.m_comboPrjFiles.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPrjFiles_SelectedIndexChanged);
            this.m_comboPrjFiles.DropDownClosed += new System.EventHandler(this.comboBoxPrjFiles_DropDownClosed);
            // 
            // forceUndoCheckOutMenuItem
            // 
            this.forceUndoCheckOutMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.forceUndoCheckOutMenuItem.Name = "forceUndoCheckOutMenuItem";
            resources.ApplyResources(this.forceUndoCheckOutMenuItem, "forceUndoCheckOutMenuItem");
            this.forceUndoCheckOutMenuItem.Click += new System.EventHandler(this.forceUndoCheckOutMenuItem_Click);
            // 
            // SpecFileForceUndoCheckOutToolStripMenuItem
            // 
            this.SpecFileForceUndoCheckOutToolStripMenuItem.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.PM_VaultUndoCheckOut_16;
            this.SpecFileForceUndoCheckOutToolStripMenuItem.Name = "SpecFileForceUndoCheckOutToolStripMenuItem";
            resources.ApplyResources(this.SpecFileForceUndoCheckOutToolStripMenuItem, "SpecFileForceUndoCheckOutToolStripMenuItem");
            this.SpecFileForceUndoCheckOutToolStripMenuItem.Click += new System.EventHandler(this.forceUndoCheckOutMenuItem_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.m_comboPrjFiles);
            this.Controls.Add(this.mCurrentProjLbl);
            this.Controls.Add(this.m_ButtonCollection);
            this.Name = "PrjMgrBaseUsrCtrl";
            this.Load += new System.EventHandler(this.PrjMgrPalette_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PrjMgrBaseUsrCtrl_HelpRequested);
            this.m_ContextMenuStrip.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.m_collapsiblePanelTreeView.ResumeLayout(false);
            this.m_collapsiblePanelAdditionalInfo.ResumeLayout(false);
            this.m_ButtonCollection.ResumeLayout(false);
            this.m_ButtonCollection.PerformLayout();
            this.m_ProjectNodeContextMenuStrip.ResumeLayout(false);
            this.m_PnIDContextMenuStrip.ResumeLayout(false);
            this.m_PipingContextMenuStrip.ResumeLayout(false);
            this.m_MiscContextMenuStrip.ResumeLayout(false);
            this.m_FolderContextMenuStrip.ResumeLayout(false);
            this.m_MiscFolderContextMenuStrip.ResumeLayout(false);
            this.m_pipeSpecsContextMenuStrip.ResumeLayout(false);
            this.m_specNodeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
