/*
 * Draws a collapsible section header as a WinForms control with a rounded title bar, bold white
 * title text and a chevron at its right edge. A click inside a narrow strip at the right edge
 * toggles Expanded. Each set of Expanded raises ExpandStateChanged and triggers a repaint. The
 * painted shape and chevron image follow the expanded state, and the bar colour follows focus.
 * OnResize keeps the height at or above MinimumHeight.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Autodesk.ZenlaTro.PnPGui;
using Autodesk.ZenlaTro.ProjectManager;

namespace Autodesk.ZenlaTro.PnIDGUIUtil
{
    public partial class CollapsibleButton : UserControl
    {
        private bool m_expanded = true;
        private string[] m_tooptipStrings;
        private int m_minHeight;
        private string m_title;
        public delegate void ExpandedEventHandler(object sender, EventArgs args);

        public event ExpandedEventHandler ExpandStateChanged;

        public CollapsibleButton()
        {
            InitializeComponent();
            // UserPaint together with double buffering and AllPaintingInWmPaint lets OnPaint draw
            // everything without flicker. ResizeRedraw repaints the control whenever its size
            // changes.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.SupportsTransparentBackColor | ControlStyles.ContainerControl, true);
        }

        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        public string[] ToolTipStrings
        {
            get { return m_tooptipStrings; }
            set { m_tooptipStrings = value; }
        }

        public int MinimumHeight
        {
            get { return m_minHeight; }
            set { m_minHeight = value; }
        }

        /// <summary>
        /// The setter raises the event and repaints on every assignment, even when the value does
        /// not change.
        /// </summary>
        public bool Expanded
        {
            get { return m_expanded; }
            set
            {
                m_expanded = value;

                if (ExpandStateChanged != null)
                    ExpandStateChanged(this, new EventArgs());

                Invalidate();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Raises any height below MinimumHeight back up to it. For example, a height of 10
            // with a minimum of 22 becomes 22. Setting Size inside this override resizes the
            // control again, but the second pass already meets the minimum, so it stops there.
            // With the default minimum of 0 nothing is clamped.
            Size ctrlSize = Size;

            if (ctrlSize.Height < m_minHeight)
            {
                ctrlSize.Height = m_minHeight;
                this.Size = ctrlSize;
            }

            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            // The hit zone is x from Width-13 to Width-3. For Width 200 that is 187 to 197, which
            // lies over the chevron drawn ending at Width-2.
            if (e.X > Width - 14 && e.X < Width - 2)
            {
                Expanded = !Expanded;
                return;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.X > Width - 14 && e.X < Width - 2)
                Cursor.Current = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            StringFormat textFormat = new StringFormat();
            textFormat.Alignment = StringAlignment.Near;
            textFormat.LineAlignment = StringAlignment.Center;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            textFormat.FormatFlags = StringFormatFlags.NoWrap;

            RectangleF titleTextRect;
            RectangleF titleRect = new RectangleF(0, 2, Width, 20);
            LinearGradientBrush titleBrush;

            // A gradient whose start and end colours match fills the title bar with one solid
            // colour: ActiveCaption when focused, otherwise ControlDark.
            if (!this.Focused)
                titleBrush = new LinearGradientBrush(titleRect, SystemColors.ControlDark, SystemColors.ControlDark, LinearGradientMode.Horizontal);
            else
                titleBrush = new LinearGradientBrush(titleRect, SystemColors.ActiveCaption, SystemColors.ActiveCaption, LinearGradientMode.Horizontal);

            GraphicsPath titlePath;
     
            // Passes Corner.Top when expanded and Corner.All when collapsed, so the header shape
            // reflects the state.
            if (m_expanded)
                titlePath = Paths.RoundedRect(titleRect, 5, 1, Paths.Corner.Top);
            else
                titlePath = Paths.RoundedRect(titleRect, 5, 1, Paths.Corner.All);

            e.Graphics.FillPath(titleBrush, titlePath);

            // Starts the text at x 8 and leaves 24 pixels of width unused, keeping the text clear
            // of the chevron. Long titles end in an ellipsis instead of wrapping.
            titleTextRect = new RectangleF(8, 2, Width - 24, Height - 4);
            
            Bitmap chevron = m_expanded ? Properties.Resources.opm_acpi_dblChevUp : Properties.Resources.opm_acpi_dblChevDn;
            // Uses the top-left pixel's colour as the transparent key for the chevron image.
            chevron.MakeTransparent(chevron.GetPixel(0, 0));
            // Centres the chevron vertically in the 20-pixel title bar that starts at y 2. For
            // example, a 16-pixel image gets (20-16)/2+2 = 4.
            Rectangle chevRect = new Rectangle(Width - chevron.Width - 2, (int)((titleRect.Height - chevron.Height) / 2 + titleRect.Y), chevron.Width, chevron.Height);
            if (chevRect.Width > 0 && chevRect.Height > 0)
            {
                e.Graphics.DrawImage(chevron, chevRect);
            }

            bool btnHover = false;
            Font titleFont = new Font("Tahoma", 8, FontStyle.Bold);
            e.Graphics.DrawString(m_title, titleFont, btnHover ? new SolidBrush(Color.FromArgb(66, 142, 255)) : new SolidBrush(Color.White), titleTextRect, textFormat);
        }
		
		/// <summary>
		/// Repaints on focus changes so the title bar colour reflects the new focus state.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
        }
    }
}
