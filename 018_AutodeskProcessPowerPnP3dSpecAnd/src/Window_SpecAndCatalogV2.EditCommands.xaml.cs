/*
 * Handles the editor window's edit and tool commands by passing each one to m_TabContainer or to
 * dialog helpers. m_ControlType, the active tab type, decides which editor is used. The CanExecute
 * handlers set whether each command is enabled, and the Execute handlers do the work. Checking for
 * catalog updates opens a progress dialog, turns off auto-accept on the current spec during
 * synchronization, restores it afterwards, and refreshes the view only when synchronization
 * returns true.
 */
using Autodesk.Internal.Windows;
using Autodesk.ProcessPower.CatalogEditorUI;
using Autodesk.ProcessPower.PnP3dCatalogEditor;
using Autodesk.ProcessPower.PnP3dCommon;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dPlantContentUpgrade;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using Autodesk.ProcessPower.SpecEditorNS;
using Autodesk.Windows;
using ControlLibraryCS;
using Jot.Default;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using TabItem = System.Windows.Controls.TabItem;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for Window_SpecAndCatalogV2.xaml
    /// </summary>
    public partial class Window_SpecAndCatalogV2 : Window
    {
        #region "Data"
        public delegate void DeleLoadFile(string str);
        /// <summary>
        /// Static, so every window shares this one command instance; it has no gestures or display
        /// text of its own.
        /// </summary>
        public static RoutedCommand UseAsBranchCmd = new RoutedCommand();

        private enum FileLoadStatus
        {
            eSuccess,
            eFileAlreadyOpen,
            eFileNotFound,
            eWrongContentType,
            eOlderVersion
        }

        private enum FileSaveStatus
        {
            eSave,
            eNoSave,
            eCancel
        }
        #endregion

        #region "Button Handlers"
        void CutCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_TabContainer.PerformCut(m_ControlType);
        }
        private void CanCutHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is never allowed in the spec editor, and the branch table asks its controls. For
            // the catalog editor and any other tab, CanExecute is left at its default of false.
            switch (m_ControlType)
            {
                case SnCTabType.eSpecEditor:
                    e.CanExecute = false;
                    break;
                case SnCTabType.eBranchTableEditor:
                    e.CanExecute = BranchTableControls.AllowCut();
                    break;
                case SnCTabType.eCatalogEditor:
                default:
                    break;
            }
        }
        void CopyCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_TabContainer.PerformCopy(m_ControlType);
        }
        private void CanCopyHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike cut, copy availability depends wholly on the container for the current tab
            // type.
            e.CanExecute = m_TabContainer.CanCopy(m_ControlType);

        }
        void PasteCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            m_TabContainer.PerformPaste(m_ControlType);
        }
        private void CanPasteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste availability is also delegated to the container, per tab type.
            e.CanExecute = m_TabContainer.CanPaste(m_ControlType);
        }

        private void CheckForCatalogUpdates_Click(object sender, RoutedEventArgs e)
        {
            HandleCheckForCatalogUpdates();
        }

        private void CheckForCatalogUpdates_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enableMenu = false;
            // The spec editor also enables the command when a spec is open, meaning the name is
            // non-empty.
            if (m_ControlType == SnCTabType.eSpecEditor)
            {
                if (!string.IsNullOrEmpty(m_TabContainer.CurrentOpenSpec()))
                    enableMenu = true;
            }
            // Either source turns the menu on: the stored flag or an open spec in the spec editor.
            e.CanExecute = m_bCheckForCatalogMenuEnabled | enableMenu;

        }

        /// <summary>
        /// Synchronizes the current spec with its catalogs while showing a progress dialog
        /// </summary>
        void HandleCheckForCatalogUpdates()
        {
            // Show, not ShowDialog, so the window stays modeless and synchronization runs right
            // after it appears.
            ProgressDialog progressDialog = new ProgressDialog(ref m_SnCManager) { Owner = this };
            progressDialog.SetMainOperationText(Properties.Resources.IDS_SYNC_PROGRESS);
            progressDialog.Show();
            try
            {
                SpecFileObject actSpec = GetCurrentSpecFileObject();
                if (actSpec == null)
                {
                    return;
                }
                bool bAutoAccepted = actSpec.PipePartSpecification.AutoAccept;
                // The spec's own AutoAccept setting is saved first, because it is overridden for
                // the length of the synchronization.
                actSpec.PipePartSpecification.AutoAccept = false;// Need to always reject descriptions and retain
                bool? status;
                try
                {
                    status = SynchorizeSpecWithCatalogs(actSpec, true, progressDialog);
                }
                finally
                {
                    // Because this runs in finally, the user's AutoAccept value is restored even
                    // if synchronization throws.
                    actSpec.PipePartSpecification.AutoAccept = bAutoAccepted;
                }
                // status is a bool?, so both false and null skip the refresh.
                if (status == true)
                {
                    m_TabContainer.RefreshView(false);
                }
            }
            catch (Exception)
            {

            }
            // This step is reached after a normal finish and after any exception caught above.
            progressDialog.ProgressStepComplete();
        }

        #endregion

        /// <summary>
        /// Use As Branch control handlers
        /// </summary>
        private void CanUseAsBranchClick(object sender, CanExecuteRoutedEventArgs e)
        {
            // The container decides whether the current selection can serve as a branch.
            e.CanExecute = m_TabContainer.CanUseAsBranch();
        }

        private void UseAsBranch_Click(object sender, RoutedEventArgs e)
        {
            // Runs the branch action on the container.
            m_TabContainer.UseAsBranch();
        }

        private void ValveMappingButton_Click(object sender, RoutedEventArgs e)
        {
            // Valve mapping is handled entirely by the tab container.
            m_TabContainer.ValveMapping();
        }

        private void ResetAllHiddenMsg_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the dictionary makes every hideable task dialog appear again.
            if (Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary != null)
                Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.Clear();
            new PnP3dCustomControlLibrary.TaskDialog(Properties.Resources.IDS_HiddenMsg_Header, Properties.Resources.IDS_HiddenMsg_MainText,
                string.Empty, MessageBoxImage.None).Show();
            // Saves the cleared dialog settings through Helper.SaveTaskDialogSettings, after the
            // confirmation dialog has been shown.
            Helper.SaveTaskDialogSettings(Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.Save());
        }
    }
}
