/*
 * Finds items and tabs on the application ribbon through ComponentManager.Ribbon and enables,
 * disables or activates them. Each method returns quietly when the ribbon, tab, item or menu group
 * cannot be found. ActivateTab builds the tab's full ID from the first loaded menu group name that
 * GetMenuGroupName returns, so a tab can only be activated once such a group is loaded.
 */
namespace Autodesk.ProcessPower.PnPUtilMgd
{
    using System;
    using Autodesk.Windows;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.Internal.Windows;

    /// <summary>
    /// Provides utilities to control the ribbon UI
    /// </summary>
    public class RibbonUtils
    {
        /// <summary>
        /// Enable or disable the button
        /// </summary>
        public static void EnableRibbonControl(string id, bool bEnable)
        {
            if (String.IsNullOrEmpty(id)) { return; }
            RibbonControl ribCntrl = ComponentManager.Ribbon;
            if (ribCntrl != null)
            {
                // Searches the whole ribbon rather than a single tab, which is why the tab-scoped
                // overload can fall back to this one.
                RibbonItem rcItem = ribCntrl.FindItem(id, false, true);
                if (rcItem != null)
                   rcItem.IsEnabled = bEnable;
            }
        }



        public static void EnableRibbonControl(string id, string tabId, bool bEnable) 
        {
            if (String.IsNullOrEmpty(id)) { return; }
            RibbonControl ribCntrl = ComponentManager.Ribbon;
            if (ribCntrl != null)
            {
                RibbonTab rbnTab = ribCntrl.FindTab(tabId);
                if (rbnTab != null)
                {
                    RibbonItem rcItem = rbnTab.FindItem(id, true);
                    if (rcItem != null)
                    {
                        rcItem.IsEnabled = bEnable;
                    }
                }
                else 
                {
                    // Without this fallback, an unknown tab ID would leave the item unchanged. A
                    // tab that is found but lacks the item does not fall back, so the item then
                    // stays as it was.
                    EnableRibbonControl(id, bEnable);
                }
            }
        }

        /// <summary>
        /// activates a ribbon tab
        /// </summary>
        public static void ActivateTab(string tabId)
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            if (ribbon == null) { return; }

            string menuName = GetMenuGroupName();
            if (String.IsNullOrEmpty(menuName)) { return; }

            // Tab IDs are qualified by menu group: for example, group "MyGroup" and tabId "Home"
            // give "MyGroup.Home".
            string tabFullId = menuName + "." + tabId;
            RibbonTab tab = ribbon.FindTab(tabFullId);
            if (tab == null) { return; }

            ribbon.ActiveTab = tab;
        }

        /// <summary>
        /// gets the name of the menu group(currently loaded).
        /// </summary>
        public static string GetMenuGroupName()
        {
            List<MenuGroupData> listMenuGroups = RibbonData.GetMenuGroups();
            // A null or empty group list returns null, and ActivateTab then returns without
            // changing the active tab.
            if (listMenuGroups != null && listMenuGroups.Count > 0)
            {
                // for now we assume always the first one
                MenuGroupData grp = listMenuGroups[0];
                return grp.Name;
            }
            return null;
        }
    }
}
