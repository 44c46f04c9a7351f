using System;
using System.Linq;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Keeps the Vault ribbon tab in step with the project manager: its buttons are enabled while the current project
    /// is vault based, its file buttons while the active drawing also belongs to that project.
    /// </summary>
    public static class VaultRibbonUtils
    {
        public const string VaultTabId = "ID_TabVault";
        public const string VaultExplorerButtonId = "ID_VaultExplorer";
        /// <summary>Ids of the buttons that act on the active drawing start with this.</summary>
        public const string FileButtonPrefix = "ID_VaultFile";

        private static RibbonTab VaultTab => ComponentManager.Ribbon?.FindTab(VaultTabId);

        private static bool IsVaultProjectCurrent => DocumentServerUtils.IsVaultBasedProject(PlantApplication.CurrentProject);

        /// <summary>Makes the Vault tab the active one when the current project is vault based.</summary>
        public static void ActivateVaultTab()
        {
            RibbonTab tab = VaultTab;
            if (tab != null && IsVaultProjectCurrent)
                ComponentManager.Ribbon.ActiveTab = tab;
        }

        public static void UpdateButtonStatus()
        {
            RibbonTab tab = VaultTab;
            if (tab == null)
                return;
            bool vault = IsVaultProjectCurrent;
            foreach (RibbonItem item in tab.Items.Where(i => !IsFileButton(i)))
                item.IsEnabled = vault;
            UpdateFileButtonStatus();
        }

        public static void UpdateFileButtonStatus()
        {
            RibbonTab tab = VaultTab;
            if (tab == null)
                return;
            bool enabled = IsVaultProjectCurrent && IsActiveDrawingInProject();
            foreach (RibbonItem item in tab.Items.Where(IsFileButton))
                item.IsEnabled = enabled;
        }

        public static void UpdateVaultExplorerButton()
        {
            RibbonItem button = VaultTab?.FindItem(VaultExplorerButtonId, true);
            if (button != null)
                button.IsEnabled = IsVaultProjectCurrent;
        }

        /// <summary>No project is open any more: every button of the tab is disabled.</summary>
        public static void UpdateStatusWhenProjectClose()
        {
            RibbonTab tab = VaultTab;
            if (tab == null)
                return;
            foreach (RibbonItem item in tab.Items)
                item.IsEnabled = false;
        }

        private static bool IsFileButton(RibbonItem item) => item.Id != null && item.Id.StartsWith(FileButtonPrefix, StringComparison.Ordinal);

        private static bool IsActiveDrawingInProject()
        {
            return Commands.FindProjectDrawingByActiveDocument() != null;
        }
    }
}
