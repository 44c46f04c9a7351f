/*
 * An owner-drawn combo box whose background tracks the AutoCAD palette theme and whose list items
 * are painted by DrawCustomThemeItem. The constructor hooks DrawItem, switches to OwnerDrawFixed
 * so that handler runs, and subscribes to SystemVariableChanged so that a ColorTheme change
 * updates BackColor; Dispose(true) unsubscribes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.Windows;
using Autodesk.Windows.Palettes;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class PnPThemeComboBox : ComboBox
    {
        public PnPThemeComboBox()
            : base()
        {
            this.DrawItem += new DrawItemEventHandler(DrawCustomThemeItem);
            this.DrawMode = DrawMode.OwnerDrawFixed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
            SetThemeColor();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged -= new SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
            }
            base.Dispose(disposing);
        }

        public void SetThemeColor()
        {
            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
        }

        void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (String.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                SetThemeColor();
            }
        }

        /// <summary>
        /// This will make custom drawing look and behavior with light and dark theme
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DrawCustomThemeItem(object sender, DrawItemEventArgs e)
        {
            // An index of -1 is passed when there is no item to draw, and returning avoids
            // indexing Items with it.
            if (e.Index < 0)
            {
                return;
            }

            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            // The theme fill below covers this default background; the focus rectangle is drawn
            // last so it stays on top of the fill and the text.
            e.DrawBackground();
            Graphics g = e.Graphics;
            // The Selected state, which includes the highlighted item in the open list, uses the
            // hover colour; every other item uses the active background colour.
            using (SolidBrush br = (e.State & DrawItemState.Selected) == DrawItemState.Selected
                ? new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.ComboBoxHoverBackgroundTopColor))
                : new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.ComboBoxActiveBackgroundTopColor)))
            {
                using (SolidBrush fr = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.ControlTextColor)))
                {
                    g.FillRectangle(br, e.Bounds);
                    // Each item is shown by its ToString() in the theme's control text colour,
                    // laid out within the item bounds.
                    e.Graphics.DrawString(Items[e.Index].ToString(),
                        e.Font, fr, (RectangleF)e.Bounds, StringFormat.GenericDefault);
                }
            }
            e.DrawFocusRectangle();
        }
    }
}
