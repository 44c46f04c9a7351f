/*
 * Keeps one shared registry of status-bar tray items and their bubble windows, each keyed by a
 * string id the caller picks, and supplies icons that match the current light or dark theme.
 * Callers create or fetch an item with SetTrayItemData, make it visible with ShowTrayItem, fill in
 * a bubble with SetTrayItemBubbleWindowData, pop it with ShowTrayItemBubbleWindow, and tear both
 * down with RemoveTrayItem. Each icon property loads its image lazily, caches it and records which
 * state was last asked for. UpdateIcons clears those caches and reads the recorded states again,
 * so the items it knows by id pick up a theme change. All state is static and shared by every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.Windows.Themes;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// The TrayItemManager class handles the notification icons (aka Tray Itesm) and their content
    /// </summary>
    public class TrayItemManager
    {
        #region Public Members

        /// <summary>
        /// Same signature as TrayItemBubbleWindowClosedEventHandler. A caller's handler is wrapped
        /// by passing its Invoke method, both when it is subscribed and when it is unsubscribed.
        /// </summary>
        public delegate void BubbleWindowClosedEventHandler(object sender, TrayItemBubbleWindowClosedEventArgs e); //NOXLATE

        /// <summary>
        /// The four ids are the keys that UpdateIcons looks up. An item registered under any other
        /// id keeps its old icon after a theme change.
        /// </summary>
        public static string SpecUpdateTrayItemId = "SpecUpdate"; //NOXLATE
        public static string IsoTrayItemId = "ISOTRAYITEM"; //NOXLATE
        public static string VaultOutOfSyncId = "VAULTOUTOFSYNC"; //NOXLATE
        public static string VaultXRefOutOfSyncId = "VAULTXREFOUTOFSYNC"; //NOXLATE
        #endregion

        #region Private Members

        /// <summary>
        /// Edge length in pixels for the spec-update icons, which are scaled down from the loaded
        /// image. The iso and vault icons are used at the size they load at.
        /// </summary>
        private static int IconSize = 16;

        /// <summary>
        /// Last spec-update state handed out by one of the three spec-update icon getters.
        /// UpdateIcons reads it to choose which icon to reload. It starts as Available, so a
        /// refresh before any getter has run shows the available icon.
        /// </summary>
        private static SpecUpdateStatus m_specUpdateItemStatus = SpecUpdateStatus.Available;
        private static Icon m_specUpdateAvailableIcon = null;
        private static Icon m_specUpdateUnAvailableIcon = null;
        private static Icon m_specUpdateOffIcon = null;
        /// <summary>
        /// The iso counterpart of the spec-update state above. It starts as InProgress.
        /// </summary>
        private static IsoCreationStatus m_isoCreationStatus = IsoCreationStatus.InProgress;
        private static Icon m_isoInProgressIcon = null;
        private static Icon m_isoSucceededIcon = null;
        private static Icon m_isoFailedIcon = null;
        private static Icon m_vaultOutOfSyncIcon = null;

        /// <summary>
        /// Tray items by id. An item is put here only after it has been added to the status bar, so
        /// every entry is also on the status bar.
        /// </summary>
        private static Dictionary<string, TrayItem> m_trayItemDictionary = new Dictionary<string, TrayItem>();
        /// <summary>
        /// Bubble windows by their own id, separate from the tray-item ids. A window held here is
        /// not tied to any tray item until ShowTrayItemBubbleWindow passes it to one.
        /// </summary>
        private static Dictionary<string, TrayItemBubbleWindow> m_trayItemBubbleWindowDictionary = new Dictionary<string, TrayItemBubbleWindow>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Reading this property also sets the spec-update state to Available. That is how
        /// UpdateIcons later knows this icon is the one to restore.
        /// </summary>
        public static Icon SpecUpdateAvailableIcon
        {
            get
            {
                // The theme is checked only while the cache is empty. After a theme change the
                // cached icon stays until UpdateIcons clears it.
                if (m_specUpdateAvailableIcon is null)
                {
                    Icon HiResIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ?
                                                   HiPPiUtils.GetIcon("RCDATA_ICO_DARK_SPECUPDATE_NOTIFY_16") : HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_SPECUPDATE_NOTIFY_16");

                    // Scales the loaded image to IconSize by IconSize.
                    try
                    {
                        m_specUpdateAvailableIcon = new Icon(HiResIcon, new Size(IconSize, IconSize));
                    }
                    catch
                    {
                        // If scaling throws, the loaded image is returned as it is. Nothing is
                        // cached and the state is not recorded, so the next read tries again.
                        return HiResIcon;
                    }
                }
                m_specUpdateItemStatus = SpecUpdateStatus.Available;
                return m_specUpdateAvailableIcon;
            }
        }

        /// <summary>
        /// Works the same way as SpecUpdateAvailableIcon, but reading it records Unavailable.
        /// </summary>
        public static Icon SpecUpdateUnAvailableIcon
        {
            get
            {
                if (m_specUpdateUnAvailableIcon is null)
                {
                    Icon HiResIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ? 
                                                    HiPPiUtils.GetIcon("RCDATA_ICO_DARK_SPECUPDATE_ACTIVE_16") : HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_SPECUPDATE_ACTIVE_16");

                    try
                    {
                        m_specUpdateUnAvailableIcon = new Icon(HiResIcon, new Size(IconSize, IconSize));
                    }
                    catch
                    {
                        return HiResIcon;
                    }
                }
                m_specUpdateItemStatus = SpecUpdateStatus.Unavailable;
                return m_specUpdateUnAvailableIcon;
            }
        }

        /// <summary>
        /// Works the same way as SpecUpdateAvailableIcon, but reading it records Off.
        /// </summary>
        public static Icon SpecUpdateOffIcon
        {
            get
            {
                if (m_specUpdateOffIcon is null)
                {
                    Icon HiResIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ?
                                                    HiPPiUtils.GetIcon("RCDATA_ICO_DARK_SPECUPDATE_INACTIVE_16") : HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_SPECUPDATE_INACTIVE_16");

                    try
                    {
                        m_specUpdateOffIcon = new Icon(HiResIcon, new Size(IconSize, IconSize));
                    }
                    catch
                    {
                        return HiResIcon;
                    }
                }
                
                m_specUpdateItemStatus = SpecUpdateStatus.Off;
                return m_specUpdateOffIcon;
            }
        }

        /// <summary>
        /// Caches the themed image without resizing. Reading it records InProgress for UpdateIcons.
        /// </summary>
        public static Icon IsoInProgressIcon
        {
            get
            {
                if (m_isoInProgressIcon is null)
                {
                    m_isoInProgressIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ? 
                                                    HiPPiUtils.GetIcon("RCDATA_ICO_DARK_ISOMETRIC_CREATION_PROCESSING_16") : HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_ISOMETRIC_CREATION_PROCESSING_16");
                }
                
                m_isoCreationStatus = IsoCreationStatus.InProgress;
                return m_isoInProgressIcon;
            }
        }

        /// <summary>
        /// Reading it records Succeeded.
        /// </summary>
        public static Icon IsoSucceededIcon
        {
            get
            {
                if (m_isoSucceededIcon is null)
                {
                    m_isoSucceededIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ? 
                                            HiPPiUtils.GetIcon("RCDATA_ICO_DARK_ISOMETRIC_CREATION_SUCCESSFUL_16") : HiPPiUtils.GetIcon("RCDATA_ICO_LIGHT_ISOMETRIC_CREATION_SUCCESSFUL_16");
                }
                
                m_isoCreationStatus = IsoCreationStatus.Succeeded;
                return m_isoSucceededIcon;
            }
        }

        /// <summary>
        /// Reading it records Failed.
        /// </summary>
        public static Icon IsoFailedIcon
        {
            get
            {
                if (m_isoFailedIcon is null)
                {
                    m_isoFailedIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ? 
                                            HiPPiUtils.GetIcon("RCDATA_ICO_DARK_ISOMETRIC_CREATION_ERRORS_16") : HiPPiUtils.GetIcon("RCDATA_ICO_ISOMETRIC_CREATION_ERRORS_16");
                }
                
                m_isoCreationStatus = IsoCreationStatus.Failed;
                return m_isoFailedIcon;
            }
        }

        /// <summary>
        /// A single icon used by both vault ids. No state is recorded because it has only one form.
        /// </summary>
        public static Icon VaultOutOfSyncIcon
        {
            get
            {
                if (m_vaultOutOfSyncIcon is null)
                {
                    m_vaultOutOfSyncIcon = ThemeManager.PaletteSettings.CurrentTheme.IsDark ? 
                                            HiPPiUtils.GetIcon("RCDATA_ICO_DARK_VAULT_DELETEDBYSERVER_16") : HiPPiUtils.GetIcon("RCDATA_ICO_VAULT_DELETEDBYSERVER_16");
                }
                return m_vaultOutOfSyncIcon;
            }
        }

        /// <summary>
        /// Public and writable. Set to true by ShowTrayItemBubbleWindow.
        /// </summary>
        public static bool s_bShowBubbleWindow = false;
        #endregion

        #region Public Methods
        /// <summary>
        /// Call this after the theme changes. The caches must be cleared first, because the getters
        /// only consult the theme when their cache is empty.
        /// </summary>
        public static void UpdateIcons()
        {
            m_specUpdateAvailableIcon = null;
            m_specUpdateUnAvailableIcon = null;
            m_specUpdateOffIcon = null;

            m_isoInProgressIcon = null;
            m_isoSucceededIcon = null;
            m_isoFailedIcon = null;

            m_vaultOutOfSyncIcon = null;

            TrayItem specUpdateItem = GetTrayItem(SpecUpdateTrayItemId);
            if (specUpdateItem != null)
            {
                // Reading the property inside each case records the same state again, so the
                // status stays unchanged. Example: if the last state was Off, SpecUpdateOffIcon is
                // reloaded for the new theme and Off is recorded again.
                switch (m_specUpdateItemStatus)
                {
                    case (SpecUpdateStatus.Available):
                        specUpdateItem.Icon = SpecUpdateAvailableIcon;
                        break;
                    case (SpecUpdateStatus.Unavailable):
                        specUpdateItem.Icon = SpecUpdateUnAvailableIcon;
                        break;
                    case (SpecUpdateStatus.Off):
                        specUpdateItem.Icon = SpecUpdateOffIcon;
                        break;
                    default:
                        // do nothing
                        break;
                }
            }

            TrayItem isoTrayItem = GetTrayItem(IsoTrayItemId);
            if (isoTrayItem != null)
            {
                switch (m_isoCreationStatus)
                {
                    case (IsoCreationStatus.InProgress):
                        isoTrayItem.Icon = IsoInProgressIcon;
                        break;
                    case (IsoCreationStatus.Succeeded):
                        isoTrayItem.Icon = IsoSucceededIcon;
                        break;
                    case (IsoCreationStatus.Failed):
                        isoTrayItem.Icon = IsoFailedIcon;
                        break;
                    default:
                        // do nothing
                        break;
                }
            }

            // Both vault items read VaultOutOfSyncIcon. Only the first read loads it, and the
            // second reuses the cache.
            TrayItem vaultOutOfSyncItem = GetTrayItem(VaultOutOfSyncId);
            if (vaultOutOfSyncItem != null)
            {
                vaultOutOfSyncItem.Icon = VaultOutOfSyncIcon;
            }

            TrayItem vaultXRefOutOfSyncItem = GetTrayItem(VaultXRefOutOfSyncId);
            if (vaultXRefOutOfSyncItem != null)
            {
                vaultXRefOutOfSyncItem.Icon = VaultOutOfSyncIcon;
            }

            // Redraws the status bar so the new icons appear.
            Application.StatusBar.Update();
        }

        #region TrayItem Methods

        /// <summary>
        /// Returns true when the id is already registered, without creating a second item. Any
        /// exception, including one from the status bar, is shown in a message box and reported as
        /// false.
        /// </summary>
        private static Boolean AddTrayItem(string strTrayItemUniqueId)
        {
            try
            {
                if (m_trayItemDictionary.ContainsKey(strTrayItemUniqueId))
                {
                    return true;
                }

                TrayItem trayItem = new TrayItem();
                // The item goes onto the status bar before it is recorded. If that add throws, the
                // dictionary is left unchanged.
                Application.StatusBar.TrayItems.Add(trayItem);
                m_trayItemDictionary[strTrayItemUniqueId] = trayItem;
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Only creates and stores the window. Nothing is shown and nothing is attached to a tray
        /// item.
        /// </summary>
        private static Boolean AddTrayItemBubbleWindow(string strTrayItemBubbleWindowUniqueId)
        {
            try
            {
                if (m_trayItemBubbleWindowDictionary.ContainsKey(strTrayItemBubbleWindowUniqueId))
                {
                    return true;
                }

                TrayItemBubbleWindow trayItemBubbleWindow = new TrayItemBubbleWindow();
                m_trayItemBubbleWindowDictionary[strTrayItemBubbleWindowUniqueId] = trayItemBubbleWindow;
                return true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// An add is attempted only when the id is missing and bAddIfNotThere is true. The
        /// non-short-circuit &amp; evaluates both sides, which changes nothing since both are plain
        /// reads. bAdded is set to true whenever that add is attempted.
        /// </summary>
        private static TrayItem GetTrayItem(string strTrayItemUniqueId, Boolean bAddIfNotThere, ref Boolean bAdded)
        {
            Boolean bSuccess = true;
            bAdded = false;

            if (!m_trayItemDictionary.ContainsKey(strTrayItemUniqueId) & bAddIfNotThere)
            {
                bSuccess = AddTrayItem(strTrayItemUniqueId);
                bAdded = true;
            }

            if (!bSuccess)
            {
                return null;
            }
            TrayItem trayItem = null;
            // If the id is missing and no add was requested, this returns null.
            m_trayItemDictionary.TryGetValue(strTrayItemUniqueId, out trayItem);
            return trayItem;
        }

        /// <summary>
        /// Lookup only. Returns null for an unknown id and never creates an item.
        /// </summary>
        public static TrayItem GetTrayItem(string strTrayItemUniqueId)
        {
            TrayItem trayItem = null;
            if (m_trayItemDictionary.ContainsKey(strTrayItemUniqueId))
            {
                trayItem = m_trayItemDictionary[strTrayItemUniqueId];
            }
            return trayItem;
        }

        public static void RemoveTrayItem(string strTrayItemUniqueId)
        {
            RemoveTrayItem(strTrayItemUniqueId, null, null);
        }

        /// <summary>
        /// Any bubble is detached first, then the tray item. A bubble id whose window is not
        /// registered is skipped quietly. An unknown tray-item id returns without doing anything
        /// more.
        /// </summary>
        public static void RemoveTrayItem(string strTrayItemUniqueId, string strTrayItemBubbleWindowUniqueId, BubbleWindowClosedEventHandler eventHandler)
        {
            try
            {
                if (strTrayItemBubbleWindowUniqueId is not null)
                {
                    TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, false);
                    if (trayItemBubbleWindow != null)
                    {
                        // Unsubscribing only matches a subscription made by
                        // SetTrayItemBubbleWindowData with the same handler instance, because both
                        // wrap eventHandler.Invoke.
                        trayItemBubbleWindow.Closed -= new TrayItemBubbleWindowClosedEventHandler(eventHandler.Invoke);
                        m_trayItemBubbleWindowDictionary.Remove(strTrayItemBubbleWindowUniqueId);
                    }
                }

                TrayItem trayItem = GetTrayItem(strTrayItemUniqueId);
                if (trayItem == null)
                {
                    return;
                }
                // Closing the item's bubbles has to happen before the item leaves the dictionary.
                // CloseBubbles finds the item by id and would find nothing afterwards.
                CloseBubbles(strTrayItemUniqueId);
                Application.StatusBar.TrayItems.Remove(trayItem);
                m_trayItemDictionary.Remove(strTrayItemUniqueId);
            }
            catch (Exception ex)
            {
                // Possible exception scenarios:
                // trying to remove a TrayItem when some other application has already removed it
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Unknown ids are ignored.
        /// </summary>
        public static void CloseBubbles(string strTrayItemUniqueId)
        {
            TrayItem trayItem = GetTrayItem(strTrayItemUniqueId);
            if (trayItem == null)
            {
                return;
            }
            trayItem.CloseBubbleWindows();
        }

        /// <summary>
        /// With bAddIfNotThere false this is a plain lookup that returns null when the id is
        /// missing. With it true, a missing window is created empty. It returns null only if that
        /// creation failed.
        /// </summary>
        public static TrayItemBubbleWindow GetTrayItemBubbleWindow(string strTrayItemBubbleWindowUniqueId, Boolean bAddIfNotThere)
        {
            Boolean bSuccess = true;
            if (!m_trayItemBubbleWindowDictionary.ContainsKey(strTrayItemBubbleWindowUniqueId) & bAddIfNotThere)
            {
                bSuccess = AddTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId);
            }

            if (!bSuccess)
            {
                return null;
            }
            TrayItemBubbleWindow trayItemBubbleWindow = null;
            m_trayItemBubbleWindowDictionary.TryGetValue(strTrayItemBubbleWindowUniqueId, out trayItemBubbleWindow);
            return trayItemBubbleWindow;
        }

        /// <summary>
        /// Checks only this class's dictionary, not whether the window is showing.
        /// </summary>
        public static Boolean IsTrayItemBubbleWindowExisting(string strTrayItemBubbleWindowUniqueId)
        {
            return m_trayItemBubbleWindowDictionary.ContainsKey(strTrayItemBubbleWindowUniqueId);
        }

        /// <summary>
        /// This overload can create the item when bAddIfNotThere is true, and it reports the
        /// creation through bAdded. Returns false only when the item is missing and was not
        /// created, or when creating it failed.
        /// </summary>
        public static Boolean SetTrayItemData(string strTrayItemUniqueId, string trayItemToolTip, Icon trayItemIcon, Boolean bAddIfNotThere, ref Boolean bAdded)
        {
            TrayItem trayItem = GetTrayItem(strTrayItemUniqueId, bAddIfNotThere, ref bAdded);
            if (trayItem != null)
            {
                trayItem.ToolTipText = trayItemToolTip;
                trayItem.Icon = trayItemIcon;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates only an item that is already registered. Returns false for an unknown id.
        /// </summary>
        public static Boolean SetTrayItemData(string strTrayItemUniqueId, string trayItemToolTip, Icon trayItemIcon)
        {
            TrayItem trayItem = GetTrayItem(strTrayItemUniqueId);
            if (trayItem != null)
            {
                trayItem.ToolTipText = trayItemToolTip;
                trayItem.Icon = trayItemIcon;
                return true;
            }
            return false;
        }

        #endregion

        #region TrayItemBubbleWindow Methods

        /// <summary>
        /// Each call adds another Closed subscription. Calling it twice with the same handler makes
        /// that handler run twice when the window closes. eventHandler is dereferenced here, so it
        /// must not be null.
        /// </summary>
        public static Boolean SetTrayItemBubbleWindowData(string strTrayItemBubbleWindowUniqueId, string strTitle,
            string strHyperText, BubbleWindowClosedEventHandler eventHandler, Boolean bAddIfNotThere)
        {
            TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, bAddIfNotThere);
            if (trayItemBubbleWindow != null)
            {
                trayItemBubbleWindow.Title = strTitle;
                trayItemBubbleWindow.HyperText = strHyperText;
                trayItemBubbleWindow.Closed += new TrayItemBubbleWindowClosedEventHandler(eventHandler.Invoke);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets plain text only. No Closed handler is attached.
        /// </summary>
        public static Boolean SetTrayItemBubbleWindowData(string strTrayItemBubbleWindowUniqueId, string strText, Boolean bAddIfNotThere)
        {
            TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, bAddIfNotThere);
            if (trayItemBubbleWindow != null)
            {
                trayItemBubbleWindow.Text = strText;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the title and hypertext overload, with an icon type set as well.
        /// </summary>
        public static Boolean SetTrayItemBubbleWindowData(string strTrayItemBubbleWindowUniqueId, string strTitle,
            string strHyperText, IconType iconType, BubbleWindowClosedEventHandler eventHandler, Boolean bAddIfNotThere)
        {
            TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, bAddIfNotThere);
            if (trayItemBubbleWindow != null)
            {
                trayItemBubbleWindow.Title = strTitle;
                trayItemBubbleWindow.HyperText = strHyperText;
                trayItemBubbleWindow.IconType = iconType;
                trayItemBubbleWindow.Closed += new TrayItemBubbleWindowClosedEventHandler(eventHandler.Invoke);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets text and icon type, with no Closed handler.
        /// </summary>
        public static Boolean SetTrayItemBubbleWindowData(string strTrayItemBubbleWindowUniqueId, string strText, IconType iconType, Boolean bAddIfNotThere)
        {
            TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, bAddIfNotThere);
            if (trayItemBubbleWindow != null)
            {
                trayItemBubbleWindow.Text = strText;
                trayItemBubbleWindow.IconType = iconType;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The bubble window and the tray item must both already exist. This method creates neither
        /// and returns false if either is missing.
        /// </summary>
        public static Boolean ShowTrayItemBubbleWindow(string strTrayItemUniqueId, string strTrayItemBubbleWindowUniqueId)
        {
            TrayItemBubbleWindow trayItemBubbleWindow = GetTrayItemBubbleWindow(strTrayItemBubbleWindowUniqueId, false);
            if (trayItemBubbleWindow == null)
            {
                return false;
            }

            TrayItem trayItem = GetTrayItem(strTrayItemUniqueId);
            if (trayItem == null)
            {
                return false;
            }
            // Closes any bubble already open on this item, so at most one bubble shows there at a
            // time.
            trayItem.CloseBubbleWindows();
            trayItem.ShowBubbleWindow(trayItemBubbleWindow);
            Application.StatusBar.Update();

            s_bShowBubbleWindow = true;
            return true;
        }

        /// <summary>
        /// Makes an already registered item visible. This is the only place in this class that sets
        /// Visible.
        /// </summary>
        public static Boolean ShowTrayItem(string strTrayItemUniqueId)
        {
            TrayItem trayItem = GetTrayItem(strTrayItemUniqueId);
            if (trayItem == null)
            {
                return false;
            }
            trayItem.Visible = true;
            Application.StatusBar.Update();
            return true;
        }
        #endregion

        #endregion
    }
}
