using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Windows;
using TaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// The project manager's own task dialogs (keys in Resources/TaskDialogs.xaml): the project manager palette, the
    /// vault/collaboration commands, the create-project wizard and the project setup pages.
    /// </summary>
    public static partial class TaskDialogs
    {
        public enum ImportExportSettingsTaskDialogIndex
        {
            eDUPSETTINGWARNINGMSG
        }

        private static IntPtr HandleOf(IWin32Window owner) => owner == null ? IntPtr.Zero : owner.Handle;

        /// <summary>Shows the dialog under key (its %Name% fields filled from the pairs given) with the given common
        /// buttons; returns the id of the button pressed.</summary>
        private static int ShowDlg(IWin32Window owner, string key, TaskDialogCommonButtons buttons, params string[] fields)
        {
            var attributes = new Dictionary<string, string>();
            for (int i = 0; i + 1 < fields.Length; i += 2)
                attributes[fields[i]] = fields[i + 1];
            TaskDialog dialog = TaskDialog.CreateFromFile(ResourceDictUri, key, attributes);
            dialog.CommonButtons = buttons;
            return dialog.Show(HandleOf(owner));
        }

        /// <summary>A dialog made from the texts given, with an OK button.</summary>
        public static void ShowTaskDlg(IntPtr owner, string title, string mainInstruction, string contentText, TaskDialogIcon icon)
        {
            var dialog = new TaskDialog { WindowTitle = title, MainInstruction = mainInstruction, ContentText = contentText, MainIcon = icon, CommonButtons = TaskDialogCommonButtons.Ok };
            dialog.Show(owner);
        }

        public static void ShowErrorDialog(IWin32Window owner, string title, string message)
        {
            var dialog = new TaskDialog { WindowTitle = title, MainInstruction = message, MainIcon = TaskDialogIcon.Error, CommonButtons = TaskDialogCommonButtons.Ok };
            dialog.Show(HandleOf(owner));
        }

        /// <summary>A warning with Yes and No: Yes or No as pressed (closing the dialog is No).</summary>
        public static TaskDialogResult ShowWarningYesNoDialog(IWin32Window owner, string title, string message)
        {
            var dialog = new TaskDialog { WindowTitle = title, MainInstruction = message, MainIcon = TaskDialogIcon.Warning, CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No };
            return dialog.Show(HandleOf(owner)) == (int)TaskDialogResult.Yes ? TaskDialogResult.Yes : TaskDialogResult.No;
        }

        public static void ShowImportExportWarningMessages(IWin32Window owner, ImportExportSettingsTaskDialogIndex index)
        {
            ShowDlg(owner, "PnPProjectManagerUI.ImportExport." + index, TaskDialogCommonButtons.Ok);
        }

        /// <summary>Asks whether the import/export setting is deleted: Yes deletes it.</summary>
        public static YesOrNoChoice ShowImportExportDeleteWarningMsg(IWin32Window owner, string settingName, string description)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.ImportExportDeleteSetting", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                "SettingName", settingName, "Description", description);
            return result == (int)TaskDialogResult.Yes ? YesOrNoChoice.Yes : YesOrNoChoice.No;
        }

        public static void ShowLatestRevisionRequiredDlg(IWin32Window owner)
        {
            ShowDlg(owner, "PnPProjectManagerUI.LatestRevisionRequired", TaskDialogCommonButtons.Ok);
        }

        public static void CannotCreateFolderDlg(IWin32Window owner)
        {
            ShowDlg(owner, "PnPProjectManagerUI.CannotCreateFolder", TaskDialogCommonButtons.Ok);
        }

        /// <summary>Asks whether the vault workspace may be on a shared network folder: Yes allows it.</summary>
        public static TaskDialogResult AllowSharedNetworkDriveForVaultWorspace(IWin32Window owner, string path)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.SharedNetworkVaultWorkspace", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No, "Path", path);
            return result == (int)TaskDialogResult.Yes ? TaskDialogResult.Yes : TaskDialogResult.No;
        }

        /// <summary>The line numbers' properties differ between the drawing and the project: First keeps the project's
        /// values, Second takes the drawing's as overrides, Cancel stops the merge.</summary>
        public static TaskDialogResult ShowLineNumberPropDifferentDialog(IWin32Window owner, string dwgName)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.LineNumberPropDifferent", TaskDialogCommonButtons.Cancel, "DwgName", dwgName);
            return result == (int)TaskDialogResult.First || result == (int)TaskDialogResult.Second ? (TaskDialogResult)result : TaskDialogResult.Cancel;
        }

        /// <summary>A local file is newer than the vault's: OK goes on, Cancel stops.</summary>
        public static DialogButton ShowVaultFileConflictDlg(IWin32Window owner)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.VaultFileConflict", TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel);
            return result == (int)TaskDialogResult.OK ? DialogButton.OK : DialogButton.Cancel;
        }

        /// <summary>Validating a vault project checks out the files it needs: OK goes on, Cancel stops.</summary>
        public static TaskDialogResult ShowBeforeValidateVaultProjectDlg(IWin32Window owner)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.BeforeValidateVaultProject", TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel);
            return result == (int)TaskDialogResult.OK ? TaskDialogResult.OK : TaskDialogResult.Cancel;
        }

        /// <summary>A drawing file of that name exists: First replaces it, Second enters another name, Cancel.</summary>
        public static TaskDialogResult ShowNewDrawingFileAlreadyExists(IWin32Window owner)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.NewDrawingFileAlreadyExists", TaskDialogCommonButtons.Cancel);
            return result == (int)TaskDialogResult.First || result == (int)TaskDialogResult.Second ? (TaskDialogResult)result : TaskDialogResult.Cancel;
        }

        /// <summary>Confirms the deletion of a joint setting: OkButton deletes it.</summary>
        public static TaskDialogResult ShowJointSettingsConfirmDeletionDialog(IWin32Window owner)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.JointSettingsConfirmDeletion", TaskDialogCommonButtons.Cancel);
            return result == (int)TaskDialogResult.OkButton ? TaskDialogResult.OkButton : TaskDialogResult.Cancel;
        }

        /// <summary>Making a scheme current: update all layers and colors, keep the current ones, or Cancel.</summary>
        public static TaskDialogResult ShowChangeCurrentAutomationSchemeAlertDialog(IWin32Window owner)
        {
            int result = ShowDlg(owner, "PnPProjectManagerUI.ChangeCurrentAutomationScheme", TaskDialogCommonButtons.Cancel);
            return result == (int)TaskDialogResult.HigUpdateLayerAndColorButtonID || result == (int)TaskDialogResult.HigKeepCurrentSettingsButtonID
                ? (TaskDialogResult)result : TaskDialogResult.Cancel;
        }

        public static void ShowDuplicateAutomationSchemeNameAlertDialog(IWin32Window owner)
        {
            ShowDlg(owner, "PnPProjectManagerUI.DuplicateAutomationSchemeName", TaskDialogCommonButtons.Ok);
        }

        /// <summary>The P&amp;ID class is already mapped to the piping class: true replaces the mapping.</summary>
        public static bool ShowDuplicateMappingWarningDlg(string pipingClassDisplayName, IWin32Window owner)
        {
            return ShowDlg(owner, "PnPProjectManagerUI.DuplicateMapping", TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                "ClassName", pipingClassDisplayName) == (int)TaskDialogResult.OK;
        }

        /// <summary>Confirms removing the mapping to the piping class: true removes it.</summary>
        public static bool ShowConfirmDeleteMappingDlg(string pipingClassDisplayName, IWin32Window owner)
        {
            return ShowDlg(owner, "PnPProjectManagerUI.ConfirmDeleteMapping", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                "ClassName", pipingClassDisplayName) == (int)TaskDialogResult.Yes;
        }
    }
}
