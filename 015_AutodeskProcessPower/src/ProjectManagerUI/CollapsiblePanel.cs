/*
 * Draws a themed, user-painted panel whose header strip toggles the panel between an expanded
 * height and a fixed collapsed height, and can show a row of clickable bitmaps. Mouse handlers map
 * positions in the top 32 pixels either to the chevron at the right edge, which flips Expanded, or
 * to icon slots laid out right to left, which raise HdBtnClicked with the slot index. Setting
 * Expanded runs ChangeHeight, which saves or restores the height, hides or restores child
 * visibility through mControlState, and raises Collapsed. OnPaint and the hit tests use the same
 * DPI-scaled lengths, so drawn icons line up with their click areas.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class CollapsiblePanel : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;
        private ArrayList m_icons;
        private ToolTip m_tooltip;
        private StringCollection m_strTooltips;

        /// <summary>
        /// Header strip height in pixels; starts at 20 and is multiplied by the monitor DPI scale
        /// in the constructor.
        /// </summary>
        public int m_headerHeight;
        /// <summary>
        /// Edge length of a header icon; each icon slot is this plus 3 pixels wide.
        /// </summary>
        int m_iconLength;
        /// <summary>
        /// Edge length of the chevron; its zone spans this plus 4 pixels from the right edge.
        /// </summary>
        int m_chevronLength;

        /// <summary>
        /// Set when focus enters the panel and cleared when it leaves, each change causing a
        /// repaint.
        /// </summary>
        bool mHighlighted = false;
        private ImageList _ilCollapsibelPanel;

        public delegate void ExpandedEventHandler(object sender, System.EventArgs args);

        public delegate void HeaderButtonClickedEventHandler(object sender, FireEventArgs args);

        private string mHeaderText;
        /// <summary>
        /// Height saved at the moment of collapsing, restored on expand; 0 means nothing has been
        /// saved yet.
        /// </summary>
        private int mHeight;
        private Icon mIcon;
        private bool mExpanded;
        private bool mEnableExpand = true;
        private bool mCollapsible = true;
        /// <summary>
        /// Maps each child control's Name to its Visible flag as it was just before collapsing.
        /// </summary>
        private Hashtable mControlState;
        /// <summary>
        /// Lower bound applied in OnResize; its default of 0 means no clamping.
        /// </summary>
        private int mMinHeight;

        public CollapsiblePanel()
        {
            m_headerHeight = 20;
            m_iconLength = 14;
            m_chevronLength = 12;
            InitializeComponent();
            mHeight = 0;
            mExpanded = true;
            mControlState = new Hashtable();

            this.SetStyle(ControlStyles.ResizeRedraw, true);

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);

            this.SetStyle(ControlStyles.DoubleBuffer, true);

            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            this.SetStyle(ControlStyles.ContainerControl, true);

            // Must run exactly once after the base lengths are set, because it multiplies the
            // current values; a second call would scale them twice.
            HippiScaleControls();
        }

        #region methods

        private void HippiScaleControls()
        {
            Double dpiScale = Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            // Convert.ToInt32 rounds to the nearest integer, ties to even: at a scale of 1.25 the
            // header becomes 25, the icon 17.5 becomes 18 and the chevron 15.
            m_headerHeight = Convert.ToInt32(m_headerHeight * dpiScale);
            m_iconLength = Convert.ToInt32(m_iconLength * dpiScale);
            m_chevronLength = Convert.ToInt32(m_chevronLength * dpiScale);
        }
        /// <summary>
        /// The list is kept by reference; OnPaint casts each entry to Bitmap, and its count sets
        /// how many slots are hit-tested.
        /// </summary>
        public void SetIcons(ArrayList icons)
        {
            m_icons = icons;
            Invalidate();
        }

        /// <summary>
        /// Looked up by icon slot index in OnMouseMove, so it needs an entry for every icon.
        /// </summary>
        public void SetIconToolTips(StringCollection tooltips)
        {
            m_strTooltips = tooltips;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapsiblePanel));
            this.SuspendLayout();
            // 
            // CollapsiblePanel
            // 
            this.Name = "CollapsiblePanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
        #region event handlers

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
            base.OnLeave(e);

            if (mHighlighted)
            {
                mHighlighted = false;
                Invalidate();
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            // during the first instantiation of the control, the hight set by
            // the parent form could be too small, ignor it.

            Size size = this.Size;
            // Setting Size below raises OnResize again, but the height then equals mMinHeight, so
            // the clamp does not repeat. A collapse to 40 pixels is also raised to mMinHeight when
            // that is larger.
            if (size.Height < mMinHeight)
            {
                size.Height = mMinHeight;
                Size = size;
            }
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                base.OnMouseDown(e);
                return;
            }

            // The header hit zone is a fixed 32 pixels and does not follow m_headerHeight.
            if ((!mCollapsible) || e.Y > 32)
            {
                base.OnMouseDown(e);
                return;
            }

            // With Width 200 and a chevron length of 12, the chevron zone is x above 184.
            if (e.X > Width - (m_chevronLength + 4))
            {
                base.OnMouseDown(e);
                // The Expanded setter does nothing when EnableExpanded is false; Refresh then
                // repaints at once rather than waiting for the queued invalidation.
                Expanded = !Expanded;

                Refresh();
            }
            else
            {
                if (m_icons == null)
                    return;

                // Only a single click fires an icon, so the second press of a double-click does
                // not fire it again; base.OnMouseDown is not called for clicks in the icon area.
                if (e.Clicks != 1)
                    return;

                for (int i = 0; i < m_icons.Count; i++)
                {
                    // Slot i lies strictly between Width - (m_iconLength + 3) * (i + 2) and Width
                    // - (m_iconLength + 3) * (i + 1), with slot 0 next to the chevron. With Width
                    // 200 and an icon length of 14, slot 0 is 166 < x < 183 and slot 1 is 149 < x
                    // < 166; the boundary pixels hit nothing.
                    if (e.X > Width - (m_iconLength + 3) * (i + 2) && e.X < Width - (m_iconLength + 3) * (i + 1))
                    {
                        FireHeaderButtonClickedEvent(i);

                        break;
                    }
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            int iconCount = 0;
            if (m_icons != null)
                iconCount = m_icons.Count;

            // The toggle zone stops left of the icons and the chevron, which OnMouseDown already
            // handles. For example, with Width 200, two icons, an icon length of 14 and a chevron
            // length of 12, x must be below 200 - 34 - 16 = 150. y must lie in the same fixed
            // 32-pixel header zone as OnMouseDown, and the panel must be collapsible.
            if (mCollapsible && e.Y <= 32 && e.X < Width - iconCount * (m_iconLength + 3) - (m_chevronLength + 4))
            {
                // This toggle uses the same Expanded gate and immediate Refresh as a click on the
                // chevron.
                Expanded = !Expanded;
                Refresh();
            }
            else
            {
                return;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            bool bHotSpot = false;

            // The hand cursor marks only the chevron; hovering over an icon slot attaches a
            // tooltip instead.
            if (e.Y <= 32 && mCollapsible)
            {
                // on exapnd/collapse button
                if (e.X > Width - (m_chevronLength + 4))
                {
                    Cursor.Current = Cursors.Hand;
                    bHotSpot = true;

                }
                else
                {
                    if (m_icons == null)
                    {
                        if (!bHotSpot)
                            Cursor.Current = Cursors.Default;

                        return;
                    }
                    for (int i = 0; i < m_icons.Count; i++)
                    {
                        if (e.X > Width - (m_iconLength + 3) * (i + 2) && e.X < Width - (m_iconLength + 3) * (i + 1))
                        {
                            // The tooltip is created the first time the pointer reaches any slot
                            // and then reused until the pointer leaves the header zone.
                            if (m_tooltip == null)
                            {
                                m_tooltip = new ToolTip();
                                m_tooltip.Show(i.ToString(), this, 200);
                            }

                            // Replaces the tooltip text with the entry for slot i, so
                            // m_strTooltips must be non-null at this point.
                            m_tooltip.SetToolTip(this, m_strTooltips[i]);
                            bHotSpot = true;
                        }
                    }
                }
                if (!bHotSpot)
                    Cursor.Current = Cursors.Default;
            }
            else
            {
                // Leaving the header discards the tooltip, so the next hover over a slot creates a
                // new one.
                if (m_tooltip != null)
                {
                    m_tooltip.RemoveAll();
                    m_tooltip = null;
                }
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion
        #region Paint

        /// <summary>
        /// Drawing order matters: the body fill and border come first, then the header icon,
        /// chevron and header icons, with the text last so it sits on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            System.Drawing.Drawing2D.GraphicsPath path;

            //  Draw the headre text with an elipsis if too long; on one line
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Near;
            drawFormat.LineAlignment = StringAlignment.Center;
            drawFormat.Trimming = StringTrimming.EllipsisCharacter;
            drawFormat.FormatFlags = StringFormatFlags.NoWrap;

            // The header fill is inset one pixel on the left and right to sit inside the border.
            Rectangle headerRect = new Rectangle(1, 2, Width - 2, m_headerHeight);

            RectangleF headerTextRect = new RectangleF(0, 40, Width, Height - 40);
            if (mIcon != null)
            {
                // With an icon the text starts at x 40, clear of the 32-pixel icon at x 4, and
                // ends at Width - 24; without one it runs from 8 to Width - 16. Both leave room at
                // the right for the chevron.
                headerTextRect = new RectangleF(40, 2, Width - 64, m_headerHeight - 2);
            }
            else
            {
                headerTextRect = new RectangleF(8, 2, Width - 24, m_headerHeight - 2);
            }
            // The body starts one pixel below the header; with Height 100 and a header of 20 it
            // spans y 21 to 99.
            Rectangle clientRect = new Rectangle(1, m_headerHeight + 1, Width - 2, Height - m_headerHeight - 2);

            Autodesk.Windows.Palettes.PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            Color containerBorderColor = ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteContainerBackgroundColor);

            bool highlight = mHighlighted && (this.Enabled);

            if (mExpanded == true)
            {
                using (SolidBrush brush = new SolidBrush(this.Parent.BackColor))
                {
                    // The body is filled as a rounded rectangle with a corner radius of 5 and a
                    // 1-pixel inset, using the parent's back color.
                    path = Paths.RoundedRect(clientRect, 5, 1, Paths.Corner.All);
                    e.Graphics.FillPath(brush, path);
                }
            }

            using (SolidBrush brush = new SolidBrush(containerBorderColor))
            {
                e.Graphics.FillRectangle(brush, headerRect);
            }

            using (Pen pen = new Pen(SystemColors.InactiveCaption, 1))
            {
                if (mExpanded)
                {
                    e.Graphics.DrawRectangle(pen, clientRect);
                }
                else
                {
                    // A collapsed panel is outlined around its header only.
                    e.Graphics.DrawRectangle(pen, headerRect);
                }
            }
            if (mIcon != null)
            {
                // The 16x16 variant of the icon is selected and stretched into a 32x32 area.
                using (Icon icon = new Icon(mIcon, new Size(16, 16)))
                {
                    e.Graphics.DrawIcon(icon, new Rectangle(4, 8, 32, 32));
                }
            }

            if (mCollapsible)
            {
                Bitmap bt;
                // The up arrow is shown when expanded and the down arrow when collapsed, in a dark
                // or light version according to IsDarkTheme.
                if (IsDarkTheme())
                    bt = mExpanded ? Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_UP")
                                   : Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_ARROW_DOWN_16");
                else
                    bt = mExpanded ? Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_ARROW_UP")
                                   : Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_DOWN_16");

                // The top-left pixel's color is treated as the background and made transparent.
                bt.MakeTransparent(bt.GetPixel(0, 0));
                // The chevron is drawn at the same x, Width - (m_chevronLength + 4), that
                // OnMouseDown uses as its threshold.
                e.Graphics.DrawImage(bt, new Rectangle(
                    Width - (m_chevronLength + 4), 7, m_chevronLength, m_chevronLength));

                if (m_icons != null)
                {
                    for (int i = 0; i < m_icons.Count; i++)
                    {
                        Bitmap bm = (Bitmap)m_icons[i];
                        // Makes magenta transparent on the caller's bitmap itself, on every paint.
                        bm.MakeTransparent(Color.Magenta);

                        // Each icon is drawn at the left bound of its hit-test slot, so its
                        // picture and click area coincide.
                        e.Graphics.DrawImage(
                            bm, new Rectangle(
                                Width - (m_iconLength + 3) * (i + 2), 6, m_iconLength, m_iconLength
                                ));
                    }
                }
            }

            using (Brush brush = new SolidBrush(ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor)))
            {
                // The font is a fixed 8-point Tahoma and is not scaled by DPI.
                using (Font normalFont = new Font("Tahoma", 8, FontStyle.Bold))
                {
                    e.Graphics.DrawString(mHeaderText, normalFont, brush, headerTextRect, drawFormat);
                }
            }
        }

        //Tested the CurrentThemeName but it does not support for the Manually applying Dark Theme.
        //AutoCAD enviorment system variable color mode is used to test the Dark theme.
        internal static Boolean IsDarkTheme()
        {
            // Unboxes the ColorTheme value as short, which throws if it is not a boxed short, and
            // reports dark only when it equals 0.
            return ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ColorTheme") == 0);
        }

        #endregion

        #region properties

        /// <summary>
        /// Raised after every accepted change of Expanded, on expand as well as on collapse.
        /// </summary>
        public event ExpandedEventHandler Collapsed;
        public event HeaderButtonClickedEventHandler HdBtnClicked;
        /// <summary>
        /// The index is the icon slot counted from the right, 0 being the slot next to the chevron.
        /// </summary>
        public void FireHeaderButtonClickedEvent(int index)
        {
            FireEventArgs args = new FireEventArgs(index);
            if (HdBtnClicked != null)
            {
                HdBtnClicked(this, args);
            }
        }

        /// <summary>
        /// When false, the Expanded setter ignores writes, which blocks mouse toggles as well as
        /// Collapse and Expand.
        /// </summary>
        public bool EnableExpanded
        {
            get
            {
                return this.mEnableExpand;
            }
            set
            {
                mEnableExpand = value;
            }
        }

        /// <summary>
        /// The setter does not compare against the current value, so assigning the same value again
        /// reruns ChangeHeight and raises Collapsed; Collapse and Expand check the state first.
        /// </summary>
        public bool Expanded
        {
            get { return mExpanded; }
            set
            {
                if (mEnableExpand == true)
                {
                    mExpanded = value;
                    ChangeHeight();
                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [Description("Panel text.")]
        [Localizable(true)]
        [DefaultValue("Title")]
        [Browsable(true)]
        public string HeaderText
        {
            get { return mHeaderText; }
            set
            {
                mHeaderText = value;
                Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("Icon")]
        [Localizable(true)]
        [DefaultValue(typeof(Icon), "")]
        public Icon Icon
        {
            get { return mIcon; }
            set
            {
                mIcon = value;
                Invalidate();
            }
        }

        [Category("Appearance")]
        [Description("MinimumHeight")]
        [Localizable(false)]
        [DefaultValue(typeof(Icon), "")]
        public int MinimumHeight
        {
            get { return mMinHeight; }
            set
            {
                mMinHeight = value;
            }
        }

        /// <summary>
        /// When false, the mouse neither toggles nor hits icons, and the chevron and icons are not
        /// drawn; Expanded can still be set in code.
        /// </summary>
        [Category("Appearance")]
        [Description("Collapsible")]
        [Localizable(false)]
        [DefaultValue(typeof(Icon), "")]
        public bool Collapsible
        {
            get { return mCollapsible; }
            set
            {
                mCollapsible = value;
            }
        }

        private System.Windows.Forms.ImageList ilCollapsibelPanel
        {
            get { return _ilCollapsibelPanel; }
            set { _ilCollapsibelPanel = value; }
        }
        #endregion

        #region methods

        public void Collapse()
        {
            if (Expanded)
                Expanded = false;
        }

        public void Expand()
        {
            if (!Expanded)
                Expanded = true;
        }

        public void FireCollapsedEvent()
        {
            if (this.Collapsed != null)
                Collapsed(this, new System.EventArgs());
        }

        /// <summary>
        /// Collapsing saves the current height and shrinks to a fixed 40 pixels; for example 180
        /// becomes 40, and a later expand restores 180. The height is saved before the children are
        /// hidden.
        /// </summary>
        private void ChangeHeight()
        {
            if (!mExpanded)
            {
                // mHeight starts at 0 and is filled only here, so an expand before any collapse
                // keeps the height.
                mHeight = Height;
                Height = 40;
                HideChildControls();
            }
            else
            {
                if (mHeight > 0)
                {
                    Height = mHeight;
                }
                ShowChildControls();
            }

            FireCollapsedEvent();
        }

        private void HideChildControls()
        {
            Control control;
            // Clearing first means only the snapshot from the latest collapse is kept.
            mControlState.Clear();
            foreach (Control tempLoopVarControl in Controls)
            {
                control = tempLoopVarControl;
                // Hashtable.Add throws if two children share a Name.
                mControlState.Add(control.Name, control.Visible);
                control.Visible = false;
            }
        }

        private void ShowChildControls()
        {
            Control control;
            foreach (Control tempLoopVarControl in Controls)
            {
                control = tempLoopVarControl;
                // A child missing from the snapshot, for example one added while collapsed,
                // becomes visible on expand.
                if (mControlState.ContainsKey(control.Name))
                    control.Visible = (bool)mControlState[control.Name];
                else
                    control.Visible = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the slot index of the clicked header icon to HdBtnClicked handlers.
    /// </summary>
    public class FireEventArgs : EventArgs
    {
        public int index;
        // constructor
        public FireEventArgs(int index)
        {
            this.index = index;
        }
    }
}
