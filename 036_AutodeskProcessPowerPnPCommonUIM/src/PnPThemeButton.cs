/*
 * A flat WinForms button coloured from the current AutoCAD palette theme. The constructor applies
 * the theme and subscribes to SystemVariableChanged so that a ColorTheme change recolours the
 * button; Dispose(true) removes that handler. The Text property hides the base one, and OnPaint
 * draws that string itself with TextRenderer in the theme's active or disabled text colour, using
 * FormatText for alignment.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.Windows;
using Autodesk.Windows.Palettes;
namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class PnPThemeButton : Button
    {
        private string text = string.Empty;
        private readonly int borderSize = 2;
        private System.Windows.Forms.TextFormatFlags formatText = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

        public PnPThemeButton()
        {
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.FlatAppearance.BorderSize = borderSize;
            // The application event is static and keeps this button reachable until the handler is
            // removed in Dispose.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
            SetThemeColor();
        }

        void acadApp_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // Only the ColorTheme variable matters; the name is compared without regard to case.
            if (String.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                SetThemeColor();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same instance and method compares equal, so this removes
                // the handler added in the constructor.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged -= new SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
            }
            base.Dispose(disposing);
        }

        public void SetThemeColor()
        {
            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            this.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.ControlTextColor);
            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonBackgroundTopColor);
            this.FlatAppearance.BorderColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonBorderColor);
            this.FlatAppearance.MouseOverBackColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonHoverBackgroundTopColor);
            // Pressed and hovered states share the hover colour.
            this.FlatAppearance.MouseDownBackColor = PnPCommonUtilClass.FromMediaColor(theme.PushButtonHoverBackgroundTopColor);
        }

        /// <summary>
        /// Stored in the private field rather than the base control, and also exposed as
        /// AccessibleName so accessibility tools still read a label.
        /// </summary>
        public new string Text
        {
            get { return text; }
            set
            {
                text = value;
                this.AccessibleName = text;
                Invalidate();
            }
        }

        public System.Windows.Forms.TextFormatFlags FormatText
        {
            get { return formatText; }
            set
            {
                formatText = value;
                Invalidate();
            }
        }

        // Method override to draw the button and text
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw the default button
            base.OnPaint(e);
            // Clears any text held by the base control; the string drawn below comes from the
            // hiding Text property.
            base.Text = string.Empty;
            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            // Draw the text over the default button
            if (!this.Enabled)
            {
                TextRenderer.DrawText(e.Graphics, Text, this.Font, new Rectangle(0, 0, Width, Height), PnPCommonUtilClass.FromMediaColor(theme.ControlDisabledTextColor), FormatText);
                return;
            }

           TextRenderer.DrawText(e.Graphics, Text, this.Font, new Rectangle(0, 0, Width, Height), PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor), FormatText);
        }
    }
}
