/*
 * Keeps Project Manager tree nodes and their context menus in step with the document server's
 * state, and supplies the callbacks and task dialogs used while synchronizing. Folder status flows
 * from a project folder to its server folder and then into a status property and tooltip on the
 * tree node. SetVaultContextMenuItem reads a status from that same node property to decide which
 * file commands are enabled. Whether a local file is newer is judged by comparing its last write
 * time with the server's check-in time. The conflict callbacks share one lazily created static
 * switch that decides whether merge dialogs appear, and the sign-in callback asks for SQL Server
 * credentials when the connection string does not use integrated security.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        /// <summary>
        /// Resolves the project folder to its server folder, then hands off to the overload below,
        /// which sets the node's status. When the project is not vault based, the node is left
        /// exactly as it was.
        /// </summary>
        internal static void UpdateVaultFolderStatus(PnPProjectFolder pfolder, TreeNode node)
        {
            DocumentServer server = null;
            // IsProjectVaultBased also supplies the server. Every later step relies on it being
            // set when this returns true.
            if (!IsProjectVaultBased(out server))
                return;

            // Signed out: the status and tooltip are cleared here, because asking a signed-out
            // server for the folder would not be meaningful.
            if (!server.SignedIn)
            {
                RemoveTreeNodeExtendedProperty(node, VaultFileStatusProperty);
                node.ToolTipText = string.Empty;
                return;
            }

            DocFolder dfolder = null;
            // Access-denied and forbidden errors are swallowed. dfolder then stays null, so the
            // overload marks the node DeletedByServer. Every other error propagates.
            try
            {
                dfolder = server.GetDocFolder(pfolder);
            }
            catch (Exception ex)
            {
                bool throwEx = true;

                // Only one level of AggregateException is unwrapped, and only its first inner
                // exception is inspected, so an access error raised inside a task is still
                // recognized.
                if (ex is AggregateException)
                    ex = ex.InnerException;

                if (ex is DocumentServiceException)
                {
                    DocumentServiceException docEx = ex as DocumentServiceException;
                    if (docEx.Error == ErrorCode.AccessDenied || docEx.Error == ErrorCode.Forbidden)
                        throwEx = false;
                }

                // The bare throw rethrows the exception that was originally caught, including an
                // AggregateException wrapper, not the unwrapped inner one.
                if (throwEx)
                    throw;
            }

            UpdateVaultFolderStatus(dfolder, server, node);
        }

        /// <summary>
        /// The checks run in a fixed order: signed out, missing folder, no lifecycle check-in
        /// permission, then locked. The first match sets the status and tooltip and returns; if
        /// nothing matches, the status is cleared. Example: a locked folder whose lifecycle state
        /// also forbids check-in shows LifeCycleLocked, not Locked.
        /// </summary>
        internal static void UpdateVaultFolderStatus(DocFolder dfolder, DocumentServer ds, TreeNode node)
        {
            // Without a server the node's status and tooltip are left untouched.
            if (ds == null)
                return;

            if (!ds.SignedIn)
            {
                RemoveTreeNodeExtendedProperty(node, VaultFileStatusProperty);
                node.ToolTipText = string.Empty;
                return;
            }

            // A null folder comes either from an access-denied or forbidden error in the overload
            // above or from the server not knowing the folder. Both cases are shown as deleted by
            // the server.
            if (dfolder == null)
            {
                SetTreeNodeExtendedProperty(node, VaultFileStatusProperty, VaultFileStatus.DeletedByServer.ToString());
                node.ToolTipText = LocalResources.IDS_VAULT_DELETED_BY_SERVER_TOOLTIP + Environment.NewLine + LocalResources.IDS_VAULT_DELETED_BY_SERVER_TOOLTIP_SECONDARY;
                return;
            }

            // The permission test comes before the lock test, so the lifecycle message takes
            // precedence over the plain lock message.
            if (!ds.HasLifeCycleStatePermissionTo(dfolder, LifeCycleAccessPermission.CheckIn))
            {
                SetTreeNodeExtendedProperty(node, VaultFileStatusProperty, VaultFileStatus.LifeCycleLocked.ToString());
                node.ToolTipText = LocalResources.IDS_VAULT_LIFECYCLE_LOCK;
                return;
            }

            if (dfolder.IsLocked)
            {
                SetTreeNodeExtendedProperty(node, VaultFileStatusProperty, VaultFileStatus.Locked.ToString());
                node.ToolTipText = LocalResources.IDS_VAULT_FOLDER_LOCK;
                return;
            }

            RemoveTreeNodeExtendedProperty(node, VaultFileStatusProperty);
            node.ToolTipText = string.Empty;
        }

        /// <summary>
        /// Single-file form: returns false when the project is not vault based or the server has no
        /// record of the file.
        /// </summary>
        private bool IsLocalFileNewer(PnPProjectFile pfile)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds))
                return false;

            DocFile docfile = null;
            if ((docfile = ds.GetDocFile(pfile)) == null)
                return false;

            return IsLocalFileNewer(docfile, pfile);
        }

        /// <summary>
        /// Returns true as soon as any file in the list is newer locally. Non-file items, cloaked
        /// files and files unknown to the server are skipped, and an empty list yields false.
        /// </summary>
        private bool IsLocalFileNewer(List<PnPProjectItem> pitems)
        {
            DocumentServer ds;
            if (!IsProjectVaultBased(out ds))
                return false;

            PnPProjectFile pfile = null;
            DocFile docfile = null;
            foreach (PnPProjectItem pitem in pitems)
            {
                if ((pfile = pitem as PnPProjectFile) != null)
                {
                    // docfile is reset on each pass so that a value from an earlier item cannot
                    // carry over.
                    docfile = null;
                    if ((docfile = ds.GetDocFile(pfile)) != null && !docfile.IsCloaked)
                    {
                        if (IsLocalFileNewer(docfile, pfile))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A checked-out file never counts as newer. The local path comes from the owner project
        /// when there is one, otherwise from the file's own resolved path.
        /// </summary>
        private static bool IsLocalFileNewer(DocFile docfile, PnPProjectFile pfile)
        {
            if (docfile.CheckedOut)
                return false;

            string resolvedFilePath = null;
            if (pfile.OwnerProject != null)
                resolvedFilePath = pfile.OwnerProject.GetLocalResolvedFilePath(pfile);
            else
                resolvedFilePath = pfile.ResolvedFilePath;

            DateTime localTime;
            try
            {
                // Any failure reading the timestamp counts as "not newer". For a missing file,
                // File.GetLastWriteTime returns a 1601 placeholder instead of throwing, so the
                // vault time wins and the result is also false.
                localTime = File.GetLastWriteTime(resolvedFilePath);
            }
            catch
            {
                return false;
            }

            DateTime vaultTime = docfile.CheckedInTime;

            // Only a strictly later local time counts. Example: vault 10:00 and local 10:05 gives
            // a negative CompareTo and returns true; equal times give 0 and return false.
            if (vaultTime.CompareTo(localTime) >= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Enables the file commands according to the status stored on the node. If that property
        /// is missing or not a valid status name, the method returns and every item keeps its
        /// previous state. The branches are tested in order, so a status carrying several of the
        /// tested flags takes the earliest matching branch. A status matching none of them leaves
        /// the items unchanged apart from the capability and file-existence passes at the end.
        /// </summary>
        internal void SetVaultContextMenuItem(TreeNode node)
        {
            if (node == null)
                return;

            VaultFileStatus fileStatus;
            if (!Enum.TryParse(GetTreeNodeExtendedProperty(node, VaultFileStatusProperty), out fileStatus))
                return;

            DocumentServer ds = null;
            bool vaultbased = IsProjectVaultBased(out ds);

            // This status is compared for equality rather than as a flag. It is the only branch
            // that sets SpecFileOptionMenuItem.
            if (fileStatus == VaultFileStatus.SpecFileOutsideProject)
            {
                this.checkInToolStripMenuItem.Enabled = false;
                this.getCheckOutToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = true;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = false;
                this.SpecFileCheckInToolStripMenuItem.Enabled = false;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = false;
                this.SpecFileOptionMenuItem.Enabled = false;
            }
            else if ((fileStatus & VaultFileStatus.LocalCheckOutSameAsVault) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = true;
                this.getCheckOutToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.checkOutUndotoolStripMenuItem.Enabled = true;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = true;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = false;
                this.SpecFileCheckInToolStripMenuItem.Enabled = true;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = true;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = true;     
            }
            else if ((fileStatus & VaultFileStatus.VaultCheckOutLocalMissing) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = true;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.getCheckOutToolStripMenuItem.Enabled = false;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = false;
                this.GetRevisionToolStripMenuItem.Enabled = false;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = false;
                this.SpecFileCheckInToolStripMenuItem.Enabled = true;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = false;
            }
            else if ((fileStatus & VaultFileStatus.VaultCheckInLocalNewer) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = true;
                this.getCheckOutToolStripMenuItem.Enabled = true;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = true;
                this.ReviseToolStripMenuItem.Enabled = true;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = true;
                this.SpecFileCheckInToolStripMenuItem.Enabled = false;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = true;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = true;
            }
            else if ((fileStatus & VaultFileStatus.VaultCheckOutButLocalDifferent) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.getCheckOutToolStripMenuItem.Enabled = true;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = true;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = true;
                this.SpecFileCheckInToolStripMenuItem.Enabled = false;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = true;

                // Undo check-out is re-enabled only when the user recorded on the node under
                // "DocFile_CheckedOutBy" exactly matches the signed-in user's id for this server.
                // The string comparison is ordinal and case sensitive.
                if (vaultbased && ds != null)
                {
                    string checkedOutBy = GetTreeNodeExtendedProperty(node, "DocFile_CheckedOutBy");  
                    DocLogIn login = Commands.ServiceLogIn(ds.Name);      
                    if (login !=null && checkedOutBy == login.UserId)
                    {
                        this.checkOutUndotoolStripMenuItem.Enabled = true;
                        this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = true;
                    }
                }
            }
            else if ((fileStatus & VaultFileStatus.VaultCheckedIn) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.getCheckOutToolStripMenuItem.Enabled = false;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = false;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = true;
                this.SpecFileCheckInToolStripMenuItem.Enabled = false;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = true;
            }
            else if ((fileStatus & VaultFileStatus.HistoryItem) > 0)
            {
                this.checkInToolStripMenuItem.Enabled = false;
                this.checkOutToolStripMenuItem.Enabled = false;
                this.getCheckOutToolStripMenuItem.Enabled = true;
                this.checkOutUndotoolStripMenuItem.Enabled = false;
                this.refreshFromProjectToolStripMenuItem.Enabled = true;
                this.GetRevisionToolStripMenuItem.Enabled = false;
                this.ReviseToolStripMenuItem.Enabled = false;
                this.removeFromWorkspaceToolStripMenuItem.Enabled = true;
                this.SpecFileCheckInToolStripMenuItem.Enabled = false;
                this.SpecFileCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileUndoCheckOutToolStripMenuItem.Enabled = false;
                this.SpecFileRefreshFromProjectToolStripMenuItem.Enabled = true;
            }

            // When the server lacks the change capability, the revision items are hidden, not just
            // disabled. Nothing in this method makes them visible again.
            if (vaultbased && ds != null && !ds.SupportCapability(Capabilities.ImplementChange))
            {
                this.GetRevisionToolStripMenuItem.Visible = false;
                this.ReviseToolStripMenuItem.Visible = false;
                this.ReviseToolStripMenuItem.HideDropDown();
            }

            // Final pass for states that allow removal or local check-in. If the file cannot be
            // found at the project's local resolved path, removal and both check-in items are
            // disabled, overriding the branch above.
            if (removeFromWorkspaceToolStripMenuItem.Enabled || (fileStatus & VaultFileStatus.LocalCheckOutSameAsVault) > 0)
            {
                // handle invalid paths correctly
                PnPProjectFile pfile = null;
                Project project = null;
                if (TryGetProjectAndProjectFile(node, out project, out pfile))
                {
                    if (!FileExistsChecker.FileExists(PlantApplication.CurrentProject.DocumentService.LocalResolvedFilePath(pfile), 3000))
                    {
                        this.removeFromWorkspaceToolStripMenuItem.Enabled = false;
                        this.SpecFileCheckInToolStripMenuItem.Enabled =
                        this.checkInToolStripMenuItem.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The vault items are visible only for a vault-enabled project while signed in, and
        /// enabled only when a single item is also selected. The remaining items depend on whether
        /// the project has drawings, on the read-only flags and on the validation utilities.
        /// </summary>
        internal void SetProjectNodeRightClickMenu(bool bSignedIn, bool ProjectIsVaultEnabled, bool bIsSingleSelect, bool bIs360Prj)
        {
            bool vaultMenuItemVisible = ProjectIsVaultEnabled && bSignedIn;
            this.ProjectNodeToolStripSeparator2.Visible = vaultMenuItemVisible;
            this.ProjectNodeCollaborationMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeCheckInProjectToolStripMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeCheckOutProjectToolStripMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeRefreshFromProjectToolStripMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem.Visible = vaultMenuItemVisible;
            this.ProjectNodeOptions.Visible = vaultMenuItemVisible;
            this.ProjectNodeAuditDatabaseToolStripMenuItem.Visible = vaultMenuItemVisible;

            bool vaultMenuItemEnabled = ProjectIsVaultEnabled && bSignedIn && bIsSingleSelect;
            
            this.ProjectNodeCheckInProjectToolStripMenuItem.Enabled = vaultMenuItemEnabled;
            this.ProjectNodeCheckOutProjectToolStripMenuItem.Enabled = vaultMenuItemEnabled;
            this.ProjectNodeUndoCheckOutProjectToolStripMenuItem.Enabled = vaultMenuItemEnabled;
            this.ProjectNodeRefreshFromProjectToolStripMenuItem.Enabled = vaultMenuItemEnabled;
            this.ProjectNodeCleanupCachedFilesToolStripMenuItem.Enabled = vaultMenuItemEnabled;
            this.ProjectNodeOptions.Enabled = vaultMenuItemEnabled;
            // Example: a 360 project whose current user is not a project admin gets audit database
            // disabled even when every other vault item is enabled.
            this.ProjectNodeAuditDatabaseToolStripMenuItem.Enabled = vaultMenuItemEnabled
                && !(bIs360Prj && !DocumentServerUtils.IsA360ProjectAdmin(PlantApplication.CurrentProject));
            this.ProjectNodeDataManager.Enabled = m_bProjectHasDrawings ? true : false;
            this.ProjectNodePublishToolStripMenuItem.Enabled = m_bProjectHasDrawings ? true : false;

            this.ProjectNodePropertiesToolStripMenuItem.Enabled = !m_bSchemaOrPssReadOnly && !m_bProjectReadOnly;
            if (this.ProjectNodePropertiesToolStripMenuItem.Enabled)
            {
                // When the "PnId" project part is loaded, its setup state decides the final value;
                // otherwise properties stays enabled.
                Project pnidpjr = PlantApplication.ProjectPart("PnId");
                if (pnidpjr != null && pnidpjr.Isloaded())
                {
                    this.ProjectNodePropertiesToolStripMenuItem.Enabled = PnPProjectManagerListener.IsProjectSetupEnabled(pnidpjr);
                }
            }

            this.ProjectNodeValidateProjectToolStripMenuItem.Enabled = ValidationUtils.IsOkayForValidateCommand();
            this.ProjectNodeValidationSettingsToolStripMenuItem.Enabled = ValidationUtils.IsOkayForValidateConfigCommand();
            this.ProjectNodeValidationSummaryToolStripMenuItem.Enabled = ValidationUtils.IsOkayForValidationSummaryReport();
        }

        /// <summary>
        /// Callback function executed when conflicts are encountered while checking-in metadata.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="conflicts"></param>
        protected void CheckInMetadataHandler(SyncType type, SyncMetadataConflictsResolution conflicts)
        {
            // The switch is static and shared by all four conflict handlers, so it is created
            // once. A BooleanSwitch is off unless configured, and while it is off, conflicts pass
            // through without any dialog.
            if (s_MergeSwitch == null)
                s_MergeSwitch = new BooleanSwitch("MergeConflictsSwitch", "Show conflicts dialog switch");

            if (s_MergeSwitch != null && s_MergeSwitch.Enabled)
            {
                frmMergeMetadataChanges dlgMerge = new frmMergeMetadataChanges(type, conflicts);
                // The dialog is shown only when it has at least one conflict to display. Choosing
                // Cancel sets conflicts.Cancel, which is the only way this handler alters the
                // resolution.
                if (dlgMerge.DisplayedConflicts > 0 && Application.ShowModalDialog(this, dlgMerge) == DialogResult.Cancel)
                    conflicts.Cancel = true;
            }
        }

        /// <summary>
        /// Callback function executed when conflicts are encountered while checking-out metadata.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="conflicts"></param>
        protected void CheckOutMetadataHandler(SyncType type, SyncMetadataConflictsResolution conflicts)
        {
            // Same switch and dialog logic as the metadata check-in handler, applied to check-out.
            if (s_MergeSwitch == null)
                s_MergeSwitch = new BooleanSwitch("MergeConflictsSwitch", "Show conflicts dialog switch");

            if (s_MergeSwitch != null && s_MergeSwitch.Enabled)
            {
                frmMergeMetadataChanges dlgMerge = new frmMergeMetadataChanges(type, conflicts);
                if (dlgMerge.DisplayedConflicts > 0 && Application.ShowModalDialog(this, dlgMerge) == DialogResult.Cancel)
                    conflicts.Cancel = true;
            }
        }

        /// <summary>
        /// Callback function executed when conflicts are encountered while checking-in a file.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="conflicts"></param>
        protected void CheckInFileHandler(SyncType type, SyncConflictsResolution conflicts)
        {
            // File conflicts use frmMergeChanges and are shown without passing this control as the
            // owner, unlike the metadata handlers.
            if (s_MergeSwitch == null)
                s_MergeSwitch = new BooleanSwitch("MergeConflictsSwitch", "Show conflicts dialog switch");

            if (s_MergeSwitch != null && s_MergeSwitch.Enabled)
            {
                frmMergeChanges dlgMerge = new frmMergeChanges(type, conflicts);
                if (dlgMerge.DisplayedConflicts > 0 && Application.ShowModalDialog(dlgMerge) == DialogResult.Cancel)
                    conflicts.Cancel = true;
            }
        }

        /// <summary>
        /// Callback function executed when conflicts are encountered while checking-out a file.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="conflicts"></param>
        protected void CheckOutFileHandler(SyncType type, SyncConflictsResolution conflicts)
        {
            // Same logic as the file check-in handler, applied to check-out.
            if (s_MergeSwitch == null)
                s_MergeSwitch = new BooleanSwitch("MergeConflictsSwitch", "Show conflicts dialog switch");

            if (s_MergeSwitch != null && s_MergeSwitch.Enabled)
            {
                frmMergeChanges dlgMerge = new frmMergeChanges(type, conflicts);
                if (dlgMerge.DisplayedConflicts > 0 && Application.ShowModalDialog(dlgMerge) == DialogResult.Cancel)
                    conflicts.Cancel = true;
            }
        }

        /// <summary>
        /// Callback function executed when DocumentService is signing in.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        internal static void UnableToSignInDocumentManager(object sender, UnableToSignInEventArgs args)
        {
            // Only reason code 2 is handled; for any other reason the arguments are left
            // untouched.
            if (args.Reason != 2)
                return;

            // The server Url is parsed as a connection string. Without an "Integrated Security"
            // key the handler returns and no prompt appears.
            DbConnectionStringBuilder cs = new DbConnectionStringBuilder();
            cs.ConnectionString = args.Url;
            if (!cs.ContainsKey("Integrated Security"))
                return;
            string integratedSecurity = Convert.ToString(cs["Integrated Security"]).Trim();
            bool bIntegrated;
            // Example: "SSPI", "yes" or "true" in any letter case means integrated security, so no
            // prompt appears. "False" or "no" falls through to the login dialog.
            if (string.Equals(integratedSecurity, "SSPI", StringComparison.OrdinalIgnoreCase)
                || string.Equals(integratedSecurity, "yes", StringComparison.OrdinalIgnoreCase)
                || (bool.TryParse(integratedSecurity, out bIntegrated) && bIntegrated))
                return;

            // On OK, the edited connection string replaces the Url and Fixed is set. Cancelling
            // leaves the arguments as they were. The form is disposed on leaving the using block.
            using (frmSQLServerLogin frm = new frmSQLServerLogin())
            {
                frm.ProjectName = args.Name;
                frm.ConnectionString = args.Url;
                if (Application.ShowModalDialog(Commands.s_frmProjectManager, frm) == DialogResult.OK)
                {
                    args.Url = frm.ConnectionString;
                    args.Fixed = true;
                }
            }
        }

        #region Sync Task Dialogs
        /// <summary>
        /// Picks the collaboration or vault title depending on the project type, then shows an
        /// error dialog that returns no choice.
        /// </summary>
        private static void TaskCannotOpenOverwrittenWorkspaceFile()
        {
            bool bisP360 = DocumentServerUtils.IsP360Project(PlantApplication.CurrentProject);
            String str = "";
            if (bisP360)
            {
                str = LocalResources.IDS_COLLABORATION_SYNC_TITLE;
            }
            else
            {
                str = LocalResources.IDS_VAULT_SYNC_TITLE;
            }

            TaskDialogs.ShowTaskDlg(
                CoreApplication.MainWindow.Handle,
                str,
                LocalResources.IDS_VAULT_CANNOT_OPEN_DRAWING, // main instruction
                LocalResources.IDS_VAULT_EXTERNALY_MODIFIED, // supplemental
                TaskDialogIcon.Error);
        }

        /// <summary>
        /// Returns true only when the custom open-and-merge button is pressed. Show returns the
        /// pressed button's id, so Cancel or closing the dialog yields false.
        /// </summary>
        private static bool TaskOpenAndMergeOverwrittenWorkspaceFile()
        {
            const int openMergeButtonId = 100001;

            TaskDialog tdRefresh = new TaskDialog();
            if (DocumentServerUtils.IsP360Project(PlantApplication.CurrentProject))
            {
                tdRefresh.WindowTitle = LocalResources.IDS_COLLABORATION_SYNC_TITLE;
                tdRefresh.ContentText = LocalResources.IDS_COLLABORATION_EXTERNALY_OPEN_MERGE;
            }
            else
            {
                tdRefresh.WindowTitle = LocalResources.IDS_VAULT_SYNC_TITLE;
                tdRefresh.ContentText = LocalResources.IDS_VAULT_EXTERNALY_OPEN_MERGE;
            }
            tdRefresh.MainInstruction = LocalResources.IDS_VAULT_CANNOT_SYNC_DRAWING;
            tdRefresh.MainIcon = TaskDialogIcon.Warning;


            tdRefresh.CommonButtons = TaskDialogCommonButtons.Cancel;

            TaskDialogButton custBtn1 = new TaskDialogButton(openMergeButtonId, LocalResources.IDS_VAULT_OPEN_MERGE_BTN);
            tdRefresh.Buttons.Add(custBtn1);

            return tdRefresh.Show(CoreApplication.MainWindow.Handle) == openMergeButtonId;
        }

        /// <summary>
        /// Pairs a new view model with the share dialog and shows it modally over the main window.
        /// ??= sets the close action only when the view model has not supplied one, so that default
        /// closes this dialog.
        /// </summary>
        public void ShareProjectToP360()
        {
            var controller = new P360ShareProjectDialogViewModel(this);
            var projSelDlg = new P360ShareProjectDialog();
            controller.CloseAction ??= () => { projSelDlg.Close(); };
            projSelDlg.DataContext = controller;
            CoreApplication.ShowModalWindow(CoreApplication.MainWindow.Handle, projSelDlg);
        }
        #endregion

    }
}
