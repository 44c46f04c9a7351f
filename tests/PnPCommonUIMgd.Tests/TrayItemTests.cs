/*
 * Takes the spec update tray item through its whole life with TrayItemManager: add it to the
 * status bar, show it, define a named bubble with a close handler, show the bubble twice, then
 * remove both item and bubble. The closed list records each close result the handler gets, so its
 * count shows when the handler ran.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Xunit;

namespace PnPCommonUIMgd.Tests
{
    public class TrayItemTests
    {
        [Fact]
        public void SpecUpdateTrayItemIsAddedShownWithABubbleAndRemoved()
        {
            string id = TrayItemManager.SpecUpdateTrayItemId;
            bool added = false;
            // The ref flag reports that a new item was created rather than an existing one
            // updated.
            Assert.True(TrayItemManager.SetTrayItemData(id, "Spec updates", System.Drawing.SystemIcons.Information, true, ref added));
            Assert.True(added);
            TrayItem item = TrayItemManager.GetTrayItem(id);
            Assert.Contains(item, Application.StatusBar.TrayItems);

            Assert.True(TrayItemManager.ShowTrayItem(id));
            Assert.True(item.Visible);

            List<TrayItemBubbleWindowClosedResult> closed = new List<TrayItemBubbleWindowClosedResult>();
            TrayItemManager.BubbleWindowClosedEventHandler onClosed = (s, e) => closed.Add(e.CloseResult);
            Assert.True(TrayItemManager.SetTrayItemBubbleWindowData("SpecUpdateBubble", "Spec updates", "Open the spec", onClosed, true));
            // Sets new text on the same named bubble, this time through the overload without a
            // handler.
            Assert.True(TrayItemManager.SetTrayItemBubbleWindowData("SpecUpdateBubble", "2 parts changed", false));
            // Showing a bubble for an unknown item id fails.
            Assert.False(TrayItemManager.ShowTrayItemBubbleWindow("NoSuchItem", "SpecUpdateBubble"));
            Assert.True(TrayItemManager.ShowTrayItemBubbleWindow(id, "SpecUpdateBubble"));
            Assert.True(TrayItemManager.ShowTrayItemBubbleWindow(id, "SpecUpdateBubble"));   // the open bubble is closed first
            // Only the second show closed a bubble, so there is one result.
            Assert.Single(closed);

            TrayItemManager.RemoveTrayItem(id, "SpecUpdateBubble", onClosed);
            Assert.Single(closed);   // its handler is taken off before the open bubble is closed
            Assert.DoesNotContain(item, Application.StatusBar.TrayItems);
            Assert.Null(TrayItemManager.GetTrayItem(id));
            Assert.False(TrayItemManager.IsTrayItemBubbleWindowExisting("SpecUpdateBubble"));
        }
    }
}
