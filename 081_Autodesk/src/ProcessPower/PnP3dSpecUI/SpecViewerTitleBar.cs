/*
 * Builds the spec viewer's title strip: a spec combo box, a size-filter combo box, a painted
 * header and a collapse chevron. Parent code wires in through delegate fields: DrpDwnLstValChanged
 * fires when the spec choice changes, SpecSizeChanged when the size changes, and CallerFuncUp or
 * CallerFuncDown when the chevron toggles. A static UISettings object is shared by every instance
 * and keeps the current spec and size in step in both directions. Row 0 of the size list is an
 * auto-select checkbox, and its state is saved in the "SpecViewerAutoSelect" environment variable.
 * While it is checked, a chosen size is written back to the shared settings, and size changes from
 * the settings are followed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class SpecViewerTitleBar : UserControl
    {
        private PaletteSet m_ParentPS;
        private Func m_CallerFuncUp, m_CallerFuncDown;
        private Color DarkThemeBackColor, LightThemeBackColor,DarkThemeForeColor,LightThemeForeColor;
        /// <summary>
        /// Static, so every title bar instance reads and writes the same current spec and size.
        /// Each instance subscribes to it in ExInit.
        /// </summary>
        public static Autodesk.ProcessPower.P3dUI.UISettings settings = new Autodesk.ProcessPower.P3dUI.UISettings();

        /// <summary>
        /// The last size chosen or followed. SetSpecSizeCombobox uses it to keep the selection when
        /// the size list is rebuilt, and the checkbox row uses it to restore the selection after a
        /// click.
        /// </summary>
        private string m_preSize;
        /// <summary>
        /// Created lazily by the first SetSpecSizeCombobox call and reused after that. Until then,
        /// every checkbox-related path treats the filter as absent.
        /// </summary>
        private SizeAutoSelectCheckboxItem m_sizeAutoSelectCheckbox;
        private const int AutoselectTooltipDurationMs = 5000;
        

        #region UI

        public string SpecSizeFilterLabel { get; set; } = LocalResources.IDS_SPECVIEWER_AUTOSELECT;

        public SpecViewerTitleBar(PaletteSet ps)
        {
            InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            DrpDwnLstValChanged = null;
            m_ParentPS = ps;
            ExInit();
        }

        public SpecViewerTitleBar()
        {
            InitializeComponent();
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            DrpDwnLstValChanged = null;
            ExInit();
        }

        /// <summary>
        /// Needs InitializeComponent to have run first, because it configures m_specSizeComboBox,
        /// including the tooltip for row 0, the checkbox row.
        /// </summary>
        private void ExInit()
        {
            DarkThemeBackColor = ColorTranslator.FromHtml("#3B4453");
            LightThemeBackColor = ColorTranslator.FromHtml("#fafafa");
            DarkThemeForeColor = ColorTranslator.FromHtml("#cccccc");
            LightThemeForeColor = ColorTranslator.FromHtml("#646464");

            settings.OnSettingChanged += new Autodesk.ProcessPower.P3dUI.UISettings.SettingChangedEventHandler(OnSettingChanged);
            m_specSizeComboBox.DrawItem += new DrawItemEventHandler(DrawSpecSizeFilterItem);
            m_specSizeComboBox.ItemToolTipTexts[0] = LocalResources.IDS_SPECVIEWER_AUTOSELECT_TOOLTIP;
            m_specSizeComboBox.ItemToolTipDurations[0] = AutoselectTooltipDurationMs;
            m_specSizeComboBox.CheckboxItemClicked = () =>
            {
                OnSizeFilterCheckboxClicked();
            };
        }

        /// <summary>
        /// Toggles the stored checkbox state and saves the new value to the environment, so the
        /// choice lasts beyond this control.
        /// </summary>
        private void OnSizeFilterCheckboxClicked()
        {
            if (m_sizeAutoSelectCheckbox == null)
            {
                return;
            }

            m_sizeAutoSelectCheckbox.IsChecked = !m_sizeAutoSelectCheckbox.IsChecked;
            SetSizeCheckboxState(m_sizeAutoSelectCheckbox.IsChecked);
        }


        /// <summary>
        /// Handles changes to the shared settings, including changes this control made itself. Each
        /// branch returns early once the combo already matches, so writing back to settings does
        /// not loop.
        /// </summary>
        private void OnSettingChanged(object sender, Autodesk.ProcessPower.P3dUI.UISettings.SettingType type)
        {
            if(type == Autodesk.ProcessPower.P3dUI.UISettings.SettingType.CurrentSpec)
            {
                if (string.Compare(SelectedItem, settings.CurrentSpec, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    SetCurrentItem = settings.CurrentSpec;
                    RefreshUI(sender, true);
                }
            }
            else if(type == Autodesk.ProcessPower.P3dUI.UISettings.SettingType.CurrentSize)
            {
                // A size from the settings is followed only while this bar shows the settings'
                // current spec. Sizes of another spec are ignored.
                if(string.Compare(SelectedItem, settings.CurrentSpec, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return;
                }

                // With the checkbox present but unchecked, outside size changes are not followed.
                // Before the checkbox exists, they are followed.
                if (m_sizeAutoSelectCheckbox != null && !m_sizeAutoSelectCheckbox.IsChecked)
                {
                    return;
                }

                if (string.Compare(CurrentSecSize, settings.CurrentSize, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    CurrentSecSize = settings.CurrentSize;
                    if (SpecSizeChanged != null)
                    {
                        SpecSizeChanged(CurrentSecSize);
                        m_preSize = CurrentSecSize;
                    }
                }
            }
        }

        private void SetSizeCheckboxState(bool isChecked)
        {
            if (isChecked)
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SpecViewerAutoSelect", "1");
            }
            else
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SpecViewerAutoSelect", "0");
            }
        }

        /// <summary>
        /// Reads the saved auto-select flag. An empty value is saved as "1" and gives true.
        /// Otherwise any value that parses as a positive Int16 gives true. For example, "2" gives
        /// true, while "0", or "abc" after the parse fails, gives false.
        /// </summary>
        private bool GetSizeCheckboxState()
        {
            bool stats = false;
            System.Text.StringBuilder strCheckBoxState = new System.Text.StringBuilder();
            Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedGetEnv("SpecViewerAutoSelect", strCheckBoxState);
            if(string.IsNullOrEmpty(strCheckBoxState.ToString()))
            {
                Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils.acedSetEnv("SpecViewerAutoSelect", "1");
                stats = true;
            }
            else
            {
                try
                {
                    stats = Convert.ToInt16(strCheckBoxState.ToString())>0;
                }
                catch { }
            }
            return stats;
        }

        protected override void OnEnter(System.EventArgs e)
        {
            base.OnEnter(e);
            if (!mHighlighted)
            {
                mHighlighted = true;
                Invalidate();
            }
        }
        protected override void OnLeave(System.EventArgs e)
        {
            if (mHighlighted)
            {
                mHighlighted = false;
                Invalidate();
            }
        }
        protected override void OnResize(System.EventArgs e)
        {
            Size sz = Size;
            // Enforces MinimumHeight. For example, with a minimum of 60, a resize to 40 sets Size
            // back to 60 before the base handler runs.
            if (sz.Height < mMinHeight)
            {
                sz.Height = mMinHeight;
                Size = sz;
            }
            base.OnResize(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            // The chevron hit area is a band 10 pixels wide from Width-20 to Width-10, with Y from
            // 20 to 40. For a 300-pixel-wide bar, that is X 280 to 290. A left click there toggles
            // the collapse state, and a click anywhere else only repaints.
            if (e.X <= this.Width - 10 && e.X >= this.Width - 20 && e.Y <= 40 && e.Y >= 20)
            {
                ChangeStatus();
            }
            else
            {
                this.Refresh();
            }
        }

        public bool IsUp
        {
            get
            {
                return m_isUp;
            }
            set
            {
                m_isUp = value;
            }
        }

        public Func CallerFuncDown
        {
            get
            {
                return m_CallerFuncDown;
            }
            set
            {
                m_CallerFuncDown = value;
            }
        }
        public Func CallerFuncUp
        {
            get
            {
                return m_CallerFuncUp;
            }
            set
            {
                m_CallerFuncUp = value;
            }
        }

        /// <summary>
        /// Rebuilds the size list in a fixed layout: index 0 is the checkbox item, index 1 is the
        /// "all" entry, and the sizes follow from index 2, sorted with SizeExpressionCompare. Code
        /// elsewhere in this class relies on these fixed indexes.
        /// </summary>
        public void SetSpecSizeCombobox(System.Collections.Generic.IEnumerable<string> sizes)
        {
            m_specSizeComboBox.Items.Clear();
            System.Collections.Generic.List<string> lstSizes = new System.Collections.Generic.List<string>(sizes);
            lstSizes.Sort(Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.SizeExpressionCompare);
            if (m_sizeAutoSelectCheckbox == null)
            {
                m_sizeAutoSelectCheckbox = new SizeAutoSelectCheckboxItem
                {
                    Label = SpecSizeFilterLabel,
                    IsChecked = GetSizeCheckboxState()
                };
            }
            m_specSizeComboBox.Items.Add(m_sizeAutoSelectCheckbox);
            m_specSizeComboBox.Items.Add(LocalResources.IDS_ENDTYPE_ALL);
            m_specSizeComboBox.Items.AddRange(lstSizes.ToArray());
            //restore the size selection from the older specification
            if(m_preSize!=null && lstSizes.Contains(m_preSize))
            {
                m_specSizeComboBox.SelectedItem = m_preSize;
                return;
            }
            //initially show ALL
            m_specSizeComboBox.SelectedIndex = 1;
            m_preSize = LocalResources.IDS_ENDTYPE_ALL;
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            // The reverse of OnMouseDown: a double-click toggles the collapse state only outside
            // the chevron area. Inside that area it just repaints.
            if (e.X <= this.Width - 10 && e.X >= this.Width - 20 && e.Y <= 40 && e.Y >= 20)
            {
                this.Refresh();
            }
            else
            {
                ChangeStatus();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Autodesk.Windows.Palettes.PaletteTheme paletteTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Near;
            strFormat.LineAlignment = StringAlignment.Center;
            strFormat.Trimming = StringTrimming.EllipsisCharacter;

            strFormat.FormatFlags = StringFormatFlags.NoWrap;

            RectangleF rectTextT = new RectangleF(5, 14, this.Width - 15, this.Height);
            // Only the area below the spec combo box is filled with the palette background.
            RectangleF rect = new RectangleF(2, m_comboBox.Height + 3, Width - 5, this.Height);

            var myBrushBKD = new SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteContainerBackgroundColor));

            // The header text uses the active text color only while the bar has focus and is
            // enabled. Otherwise it uses the inactive color.
            bool bColor = (mHighlighted && Enabled);

            e.Graphics.FillRectangle(myBrushBKD, rect);

            //draw the chevron for up/down
            Rectangle rcImgCh = new Rectangle(this.Width - 20, this.Height - 13, 12, 12);
            Bitmap image = (m_isUp) ? (PnP3dSpecUI.LocalResources.dblChevUp) : (PnP3dSpecUI.LocalResources.dblChevDn);
            // The image's top-left pixel color is made transparent so the chevron blends into the
            // themed background.
            image.MakeTransparent(image.GetPixel(0, 0));
            e.Graphics.DrawImage(image, rcImgCh);

            e.Graphics.DrawString(mHeaderText, new Font("Tahoma", 8, FontStyle.Bold), (bColor) ? new SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.ControlTextColor)) : new SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.ControlInactiveTextColor)), rectTextT, strFormat);

        }

        private void DrawSpecSizeFilterItem(object sender, DrawItemEventArgs e)
        {
            // Only row 0, the auto-select checkbox row, is painted here. Every other index returns
            // at once.
            if (e.Index != 0 || m_sizeAutoSelectCheckbox == null)
            {
                return;
            }

            Autodesk.Windows.Palettes.PaletteTheme paletteTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            using (var bgBrush = new SolidBrush(
                (e.State & DrawItemState.Selected) == DrawItemState.Selected
                    ? Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.ComboBoxHoverBackgroundTopColor)
                    : Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.ComboBoxActiveBackgroundTopColor)))
            {
                e.Graphics.FillRectangle(bgBrush, e.Bounds);
            }

            var x = e.Bounds.X + 3;
            // Centres a 13-pixel checkbox in the row, then raises it 2 pixels. For example, a
            // 21-pixel row gives a top offset of (21-13)/2-2 = 2.
            var y = e.Bounds.Y + (e.Bounds.Height - 13) / 2 - 2;
            var checkboxState = m_sizeAutoSelectCheckbox.IsChecked
                ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
                : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(x, y), checkboxState);

            // The label starts 19 pixels right of the checkbox, which is the 13-pixel box plus a
            // 6-pixel gap.
            var textRect = new Rectangle(x + 13 + 6, e.Bounds.Y, e.Bounds.Width - 13 - 8, e.Bounds.Height);
            using (var textBrush = new SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.ControlTextColor)))
            {
                e.Graphics.DrawString(m_sizeAutoSelectCheckbox.Label, e.Font, textBrush, textRect, StringFormat.GenericDefault);
            }

            using (var borderPen = new Pen(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteContainerBorderColor)))
            {
                int yLine = e.Bounds.Bottom - 2;
                e.Graphics.DrawLine(borderPen, e.Bounds.X + 2, yLine, e.Bounds.Right - 2, yLine);
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// The order matters. The parent is told first, with true, so it can reload sizes for the
        /// new spec. Then the shared CurrentSpec is written, and OnSettingChanged sees a match and
        /// does nothing. Last, the size handler runs so the parent also gets the current size.
        /// </summary>
        private void m_comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            m_nSpecIndex = m_comboBox.SelectedIndex;
            RefreshUI(sender, true);
            settings.CurrentSpec = m_comboBox.SelectedItem as string;
            m_comboBox_SpecSizeSelectionChangeCommitted(sender, e);
        }

        private void RefreshUI(object sender, bool initialSizeCombobox)
        {
            if (DrpDwnLstValChanged != null)
            {
                DrpDwnLstValChanged(sender, initialSizeCombobox);
            }
        }

        /// <summary>
        /// The palette set keeps focus while the spec list is open and gives it back when the list
        /// closes.
        /// </summary>
        private void m_comboBox_DropDown(object sender, EventArgs e)
        {
            if (m_ParentPS != null)
            {
                m_ParentPS.KeepFocus = true;
            }
        }

        private void m_comboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (m_ParentPS != null)
            {
                m_ParentPS.KeepFocus = false;
            }
        }

        private void m_comboBox_SpecSizeSelectionChangeCommitted(object sender, EventArgs e)
        {
            // Choosing the checkbox row only toggles the checkbox. The selection then goes back to
            // the previous size, or to "all" at index 1, so the checkbox row never stays selected
            // and no size event fires.
            if (m_sizeAutoSelectCheckbox != null && m_specSizeComboBox.SelectedItem == m_sizeAutoSelectCheckbox)
            {
                m_sizeAutoSelectCheckbox.IsChecked = !m_sizeAutoSelectCheckbox.IsChecked;
                SetSizeCheckboxState(m_sizeAutoSelectCheckbox.IsChecked);
                if (m_preSize != null)
                {
                    m_specSizeComboBox.SelectedItem = m_preSize;
                }
                else
                {
                    m_specSizeComboBox.SelectedIndex = 1;
                }

                m_specSizeComboBox.Invalidate();
                return;
            }

            if(SpecSizeChanged != null)
            {
                SpecSizeChanged(m_specSizeComboBox.SelectedItem.ToString());
                m_preSize = m_specSizeComboBox.SelectedItem.ToString();
                // Writing to the shared settings happens only while auto-select is checked, and
                // only for sizes the settings list, so a size not in AllSizes never becomes
                // CurrentSize.
                if (m_sizeAutoSelectCheckbox != null && !m_sizeAutoSelectCheckbox.IsChecked)
                {
                    return;
                }
                if(SizeExistInSettings(m_specSizeComboBox.SelectedItem.ToString()))
                    settings.CurrentSize = m_specSizeComboBox.SelectedItem.ToString();
            }
        }

        private bool SizeExistInSettings(string size)
        {
            if(settings.AllSizes().Contains(size))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region "Public Declaration"

        [Category("Appearance")]
        [Localizable(true)]
        [DefaultValue("Title")]
        [Description("Panel text.")]
        [Browsable(true)]
        public string HeaderText
        {
            get
            {
                return mHeaderText;
            }
            set
            {
                mHeaderText = value;
                Invalidate();
            }
        }
        [Category("Appearance")]
        [Localizable(true)]
        [DefaultValue("Title")]
        [Description("Panel text.")]
        [Browsable(true)]
        public string HeaderTextMid
        {
            get
            {
                return mHeaderTextMid;
            }
            set
            {
                mHeaderTextMid = value;
                Invalidate();
            }
        }


        [System.ComponentModel.DefaultValue(typeof(Icon), "")]
        [Category("Appearance")]
        [Description("MinimumHeight")]
        [System.ComponentModel.Localizable(false)]
        public int MinimumHeight
        {
            get
            {
                return mMinHeight;
            }
            set
            {
                mMinHeight = value;
            }
        }


        public int SelectedIndex
        {
            get
            {
                return m_comboBox.SelectedIndex;
            }
            set
            {
                m_comboBox.SelectedIndex = value;
            }
        }


        public string SelectedItem
        {
            get
            {
                if (m_comboBox.SelectedIndex < 0)
                {
                    return null;
                }

                return m_comboBox.SelectedItem.ToString();
            }
        }


        public string CurrentItemText
        {
            get
            {
                return m_comboBox.SelectedText;
            }
        }

        /// <summary>
        /// Write-only. Selects the spec that matches case-insensitively. The loop does not stop at
        /// the first hit, so the last match wins. With no match, the selection stays as it was.
        /// </summary>
        public string SetCurrentItem
        {
            set
            {
                for (var i = 0; i < m_comboBox.Items.Count; i++)
                {
                    if (string.Compare(m_comboBox.Items[i].ToString(), value, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        SelectedIndex = i;
                    }
                }
            }
        }

        public string CurrentSecSize
        {
            get
            {
                return m_specSizeComboBox.SelectedItem?.ToString();
            }
            // Selects the first size that matches case-insensitively. With no match, the current
            // selection stays.
            set
            {
                for (var i = 0; i < m_specSizeComboBox.Items.Count; i++)
                {
                    if (string.Compare(m_specSizeComboBox.Items[i].ToString(), value, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        m_specSizeComboBox.SelectedItem = value;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Needed before the combo's DropDown and DropDownClosed handlers can change KeepFocus.
        /// While it is null, those handlers do nothing.
        /// </summary>
        public PaletteSet ParentPaletteSet
        {
            set
            {
                m_ParentPS = value;
            }
        }

        public bool IsSpecSizeFilterChecked
        {
            get
            {
                return m_sizeAutoSelectCheckbox != null && m_sizeAutoSelectCheckbox.IsChecked;
            }
        }

        /// <summary>
        /// Returns true only when the ColorTheme system variable is 0.
        /// </summary>
        private bool IsDarkTheme()
        {
            short color = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ColorTheme");

            if (color == 0)
                return true;
            else
                return false;
        }

        public void ClearItems()
        {
            m_comboBox.Items.Clear();
        }

        public void AddItem(object item)
        {
            m_comboBox.Items.Add(item);
        }

        public bool HasItem(string item)
        {
            for (var i = 0; i < m_comboBox.Items.Count; i++)
            {
                if (string.Compare(item, m_comboBox.Items[i].ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Syncs the stored index and the shared CurrentSpec with whatever the spec combo shows,
        /// without raising DrpDwnLstValChanged.
        /// </summary>
        public void InitSpecIndex()
        {
            m_nSpecIndex = m_comboBox.SelectedIndex;
            settings.CurrentSpec = m_comboBox.SelectedItem as string;
        }
        #endregion

        #region "Component Designer generated code"
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Flips the chevron and repaints without calling CallerFuncUp or CallerFuncDown, so the
        /// parent can change the display state without a callback to itself.
        /// </summary>
        public void ChangeDisplayStatus()
        {
            if (m_isUp)
            {
                m_isUp = false;
            }
            else
            {
                m_isUp = true;
            }
            Refresh();
        }

        /// <summary>
        /// When the bar is up, it flips to down and calls CallerFuncUp. When it is down, it flips
        /// to up and calls CallerFuncDown. Each call repaints before the callback runs.
        /// </summary>
        void ChangeStatus()
        {
            if (m_isUp)
            {
                m_isUp = false;
                Refresh();
                if (m_CallerFuncUp != null)
                    m_CallerFuncUp();
            }
            else
            {
                m_isUp = true;
                Refresh();
                if (m_CallerFuncDown != null)
                    m_CallerFuncDown();
            }
        }
        public SpecViewerTitleBar.DropDownListValueChangedEventHandler DrpDwnLstValChanged;
        public SpecViewerTitleBar.SpecSizeChangeEventHandler SpecSizeChanged;
        //Required designer variable.
        private System.ComponentModel.Container components = null;
        string mHeaderText;
        string mHeaderTextMid;
        bool mHighlighted;
        int mMinHeight;
        private ToolTipComboBox m_comboBox;

        /// <summary>
        /// True at start, so the first paint shows the up chevron image.
        /// </summary>
        private bool m_isUp = true;
        private int m_nSpecIndex = -1;
        private Label m_label;
        private ToolTipComboBox m_specSizeComboBox;
        private Label label1;

        /// <summary>
        /// A placeholder object held at index 0 of the size combo. ToString returns its label,
        /// which is the text the combo uses for that row.
        /// </summary>
        private class SizeAutoSelectCheckboxItem
        {
            public bool IsChecked { get; set; }
            public string Label { get; set; }

            public override string ToString()
            {
                return Label;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecViewerTitleBar));
            m_label = new Label();
            label1 = new Label();
            m_specSizeComboBox = new ToolTipComboBox();
            m_comboBox = new ToolTipComboBox();
            SuspendLayout();
            // 
            // m_label
            // 
            resources.ApplyResources(m_label, "m_label");
            m_label.BackColor = Color.Transparent;
            m_label.Name = "m_label";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.BackColor = Color.Transparent;
            label1.Name = "label1";
            // 
            // m_specSizeComboBox
            // 
            resources.ApplyResources(m_specSizeComboBox, "m_specSizeComboBox");
            m_specSizeComboBox.BackColor = Color.FromArgb(59, 68, 83);
            m_specSizeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            m_specSizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_specSizeComboBox.FormattingEnabled = true;
            m_specSizeComboBox.Name = "m_specSizeComboBox";
            m_specSizeComboBox.Tag = "SpecSize";
            m_specSizeComboBox.SelectionChangeCommitted += m_comboBox_SpecSizeSelectionChangeCommitted;
            // 
            // m_comboBox
            // 
            resources.ApplyResources(m_comboBox, "m_comboBox");
            m_comboBox.BackColor = Color.FromArgb(59, 68, 83);
            m_comboBox.DrawMode = DrawMode.OwnerDrawFixed;
            m_comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_comboBox.FormattingEnabled = true;
            m_comboBox.Name = "m_comboBox";
            m_comboBox.DropDown += m_comboBox_DropDown;
            m_comboBox.SelectionChangeCommitted += m_comboBox_SelectionChangeCommitted;
            m_comboBox.DropDownClosed += m_comboBox_DropDownClosed;
            // 
            // SpecViewerTitleBar
            // 
            Controls.Add(label1);
            Controls.Add(m_specSizeComboBox);
            Controls.Add(m_comboBox);
            Controls.Add(m_label);
            resources.ApplyResources(this, "$this");
            Name = "SpecViewerTitleBar";
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        #region Nested type: DropDownListValueChangedEventHandler

        public delegate void DropDownListValueChangedEventHandler(object sender, bool initialSizeCombobox);

        #endregion
        #region Nested type: SpecSizeChangeEventHandler

        public delegate void SpecSizeChangeEventHandler(string size);

        #endregion
    }
}
