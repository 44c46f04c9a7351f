namespace Autodesk.ProcessPower.PnIDSpecUI
{
    using System;

    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Windows;
    using Autodesk.ProcessPower.PnPCommonUIMgdCs;

    /// <summary>
    /// The spec check's item in the status bar tray, and the time of the last check it shows.
    /// </summary>
    public class PnPSpecCheckTrayItem
    {
        public static DateTime LastUpdateTimeStamp;

        /// <summary>The tray item, added when missing; null without a document.</summary>
        public static TrayItem EnsureGetCheckTrayItem(Document doc)
        {
            if (doc == null)
            {
                return null;
            }
            bool added = false;
            TrayItemManager.SetTrayItemData(TrayItemManager.SpecUpdateTrayItemId, LocalResources.IDS_SPECCHECK_TRAYICON_TOOLTIP, TrayItemManager.SpecUpdateUnAvailableIcon, true, ref added);
            TrayItem item = TrayItemManager.GetTrayItem(TrayItemManager.SpecUpdateTrayItemId);
            if (added)
            {
                item.Visible = true;
            }
            return item;
        }

        public static void RemoveCheckTrayItem(Document doc)
        {
            TrayItemManager.RemoveTrayItem(TrayItemManager.SpecUpdateTrayItemId);
        }
    }
}
