/*
 * Captures the current palette theme as GDI colors and brushes that WinForms controls can paint
 * with. The constructor calls Initialize, which reads ThemeManager's current palette theme and
 * converts each WPF color through FromMediaColor. Calling Initialize again re-reads the theme,
 * overwrites every value and creates new brush objects. After that the properties are plain
 * holders, so a value set by a caller lasts only until the next Initialize.
 */
using System.Drawing;
using Autodesk.Windows;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class ThemedStyle
    {
        public ThemedStyle()
        {
            Initialize();
        }

        public void Initialize()
        {
            // The theme is read once per call, so later theme changes show up only when Initialize
            // runs again.
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.SelectionBackgroundTopColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxSelectBackgroundTopColor);
            this.SelectionBackgroundBottomColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxSelectBackgroundBottomColor);
            // The solid selection fill reuses the top gradient color, so SelectionBackColor equals
            // SelectionBackgroundTopColor unless a caller sets it to something else.
            this.SelectionBackColor = this.SelectionBackgroundTopColor;
            this.HoverBackgroundTopColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxHoverBackgroundTopColor);
            this.HoverBackgroundBottomColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxHoverBackgroundBottomColor);
            this.ForeColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);
            this.SelectionForeColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxSelectTextColor);
            this.DisabledTextColor = PnPCommonUtilClass.FromMediaColor(theme.PaletteTextInactiveColor);
            // Unfocused selection text and hover text both come from the same combo box hover text
            // color.
            this.UnfocusSelectionTextColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxHoverTextColor);
            this.HoverTextColor = PnPCommonUtilClass.FromMediaColor(theme.ComboBoxHoverTextColor);
            // DisabledTextBrush on the next line depends on DisabledTextColor having been set
            // above, so that assignment must stay before the brush is built.
            this.ColumnDividerBrush = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.PaletteContainerBackgroundColor));
            this.DisabledTextBrush = new SolidBrush(this.DisabledTextColor);
        }

        public Color BackColor
        {
            get { return backColor_; }
            set { backColor_ = value; }
        }

        public Color ForeColor
        {
            get { return foreColor_; }
            set { foreColor_ = value; }
        }

        public Color SelectionBackColor
        {
            get { return selectionBackColor_; }
            set { selectionBackColor_ = value; }
        }

        public Color SelectionForeColor
        {
            get { return selectionForeColor_; }
            set { selectionForeColor_ = value; }
        }

        public Color DisabledTextColor
        {
            get { return disabledTextColor_; }
            set { disabledTextColor_ = value; }
        }

        public Color UnfocusSelectionTextColor
        {
            get { return unfocusSelectionTextColor_; }
            set { unfocusSelectionTextColor_ = value; }
        }

        public Color HoverTextColor
        {
            get { return hoverTextColor_; }
            set { hoverTextColor_ = value; }
        }

        public Color SelectionBackgroundTopColor
        {
            get { return selectionBackgroundTopColor_; }
            set { selectionBackgroundTopColor_ = value; }
        }

        public Color SelectionBackgroundBottomColor
        {
            get { return selectionBackgroundBottomColor_; }
            set { selectionBackgroundBottomColor_ = value; }
        }

        /// <summary>
        /// Has no field of its own. It reads the hover gradient's bottom color, so it changes
        /// whenever HoverBackgroundBottomColor does.
        /// </summary>
        public Color UnfocusSelectBackgroundColor
        {
            get { return hoverBackgroundBottomColor_; }
        }

        public Color HoverBackgroundTopColor
        {
            get { return hoverBackgroundTopColor_; }
            set { hoverBackgroundTopColor_ = value; }
        }

        public Color HoverBackgroundBottomColor
        {
            get { return hoverBackgroundBottomColor_; }
            // The setter is private, so outside code can change this value, and with it
            // UnfocusSelectBackgroundColor, only by calling Initialize.
            private set { hoverBackgroundBottomColor_ = value; }
        }

        public Brush ColumnDividerBrush
        {
            get { return columnDividerBrush_; }
            set { columnDividerBrush_ = value; }
        }

        public Brush DisabledTextBrush
        {
            get { return disabledTextBrush_; }
            set { disabledTextBrush_ = value; }
        }

        private Color backColor_;
        private Color foreColor_;
        private Color selectionBackColor_;
        private Color selectionForeColor_;
        private Color selectionBackgroundTopColor_;
        private Color selectionBackgroundBottomColor_;
        private Color hoverBackgroundTopColor_;
        private Color hoverBackgroundBottomColor_;
        private Color unfocusSelectionTextColor_;
        private Color hoverTextColor_;
        private Color disabledTextColor_;

        private Brush columnDividerBrush_;
        private Brush disabledTextBrush_;
    }

}
