/*
 * Draws a themed header strip with a bold title and an up or down arrow, and flips an expanded
 * state when the user clicks the arrow strip at the right or double-clicks the title area. Setting
 * Expanded raises ExpandStateChanged and repaints, and OnPaint draws only the header. Every resize
 * clamps the height between MinimumHeight and a DPI-scaled maximum. The outline comes from
 * Paths.RoundedRect, DPI scales and arrow bitmaps from HiPPiUtils, and colours from the current
 * palette theme.
 */
using System;
using Autodesk.ProcessPower.HiPPI; 
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes; 
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using System.Windows.Forms; 
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;




namespace  Autodesk.ProcessPower.PnIDDwgValidation
{
	public class CollapsibleButton : UserControl
	{
        /// <summary>
        /// Stored and returned by ToolTipStrings only; no other code in this class reads it.
        /// </summary>
        private string[] m_tooptipStrings;

        /// <summary>
        /// Lower height bound enforced in OnResize; it starts at 0, so there is no lower clamp
        /// until MinimumHeight is set.
        /// </summary>
        private int m_minHeight;

        /// <summary>
        /// Upper height bound, set once in the constructor to the scaled header height of 20, the
        /// same height as the header rectangle drawn in OnPaint.
        /// </summary>
        private int m_maxHeight;

        /// <summary>
        /// Starts expanded, so the first paint shows the up arrow and rounds only the top corners.
        /// </summary>
        private bool m_expanded = true;


        private string m_title;


        /// <summary>
        /// Raised from the Expanded setter on every assignment, even one that leaves the value
        /// unchanged.
        /// </summary>
        public event ExpandedEventHandler ExpandStateChanged;

        public delegate void ExpandedEventHandler(object sender, EventArgs args);

        //Declare the components container


        private IContainer components;
		public CollapsibleButton()
		{



			//This call is required by the Windows Form Designer.
			InitializeComponent();
            // ResizeRedraw repaints the whole control on resize, so the arrow, whose position is
            // computed from Width, stays at the right edge.
            SetStyle(ControlStyles.ResizeRedraw, true);
            // Double buffering together with user painting in WM_PAINT only keeps the header from
            // flickering when focus or state changes redraw it.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.ContainerControl, true);

            // At a Y scale of 1.5 this gives 25, as traced in HippiScaleControlHeight.
            m_maxHeight = HippiScaleControlHeight(20);











        }

        /// <summary>
		/// This utility function will bring back the actual device dpi scale for the y axis for the
		/// current user screen.
		/// </summary>
		/// <param name="height"></param>
		/// <returns>scaled dimension</returns>
		public int HippiScaleControlHeight(int height)
		{
			double comFactor = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
			// Only half of the extra DPI scale is applied to heights: a factor of 1.5 becomes
			// 1.25, so 20 becomes 25, while a factor of 1.0 leaves the height unchanged.
			comFactor = ((comFactor - 1) / 2) + 1;
			return Convert.ToInt32(height * comFactor);
		}

		/// <summary>
		/// This utility function will bring back the actual device dpi scale for the x axis for the
		/// current user screen.
		/// </summary>
		/// <param name="width"></param>
		/// <returns>scaled dimension</returns>
		public int HippiScaleControlWidth(int width)
		{
			// Widths use the full X scale, so 14 at a factor of 1.5 becomes 21.
			double comFactor = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
			return Convert.ToInt32(width * comFactor);
		}

        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }


        public string[] ToolTipStrings
        {
            get
            {
                return m_tooptipStrings;
            }
            set
            {
                m_tooptipStrings = value;
            }
        }

        public int MinimumHeight
        {
            get
            {
                return m_minHeight;
            }
            set
            {
                m_minHeight = value;
            }
        }

        public bool Expanded
        {
            get
            {
                return m_expanded;
            }
            set
            {
                m_expanded = value;
                if (ExpandStateChanged != null)
                {
                    ExpandStateChanged(this, new EventArgs());
                }

                // Repainting swaps the arrow bitmap and the corner rounding to match the new
                // state.
                Invalidate();
            }
        }


        protected override void OnResize(EventArgs e)
        {
            Size ols = Size;
            // The minimum is applied first and the maximum second, so when MinimumHeight exceeds
            // the maximum the maximum wins. Width is never changed. Setting Size here raises
            // another resize, and that one stops because the clamped height passes both checks.
            if (ols.Height < m_minHeight)
            {
                ols.Height = m_minHeight;
                Size = ols;
            }
            if (ols.Height > m_maxHeight)
            {
                ols.Height = m_maxHeight;
                Size = ols;
            }
            base.OnResize(e);
  
        }


        /// <summary>
        /// Toggles only when X falls strictly between the scaled 14 pixels short of the right edge
        /// and 2 pixels short of it. At width 200 and scale 1.0 that is X from 187 to 197. Focus is
        /// taken first so the header paints highlighted.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            //Do not add code to test for distance outside control - it has consequences
            if (e.X > Width - HippiScaleControlWidth(14) && e.X < Width - 2)
            {
                //Toggle Mode
                Expanded = Expanded ^ true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Shows the hand cursor over the same strip that OnMouseDown tests; elsewhere the
            // cursor is left unchanged.
            if (e.X > Width - HippiScaleControlWidth(14) && e.X < Width - 2)
            {
                Cursor.Current = Cursors.Hand;
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The theme is read on every paint, so a theme switch shows at the next repaint.
            PaletteTheme paletteTheme = ThemeManager.PaletteSettings.CurrentTheme;
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            //Set up Format & Rectangles
            StringFormat sf = new StringFormat();
            // The title is left-aligned and vertically centred, and it ends in an ellipsis when it
            // does not fit innerPrimaryRect.
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.FormatFlags = StringFormatFlags.NoClip;
            RectangleF expandButtonRect;

            GraphicsPath expandedTooltip;


            // Both states use the same header rectangle. Expanded leaves the bottom corners
            // square; collapsed rounds all four.
            if (m_expanded)
            {
                expandButtonRect = new RectangleF(0, 2, Width, HippiScaleControlHeight(20));
                // Radius 5 and margin 1 inset the outline by one pixel on every side of the
                // rectangle.
                expandedTooltip = Paths.RoundedRect(expandButtonRect, 5, 1, Paths.Corner.TopLeft | Paths.Corner.TopRight);
            }
            else
            {
                expandButtonRect = new RectangleF(0, 2, Width, HippiScaleControlHeight(20));
                expandedTooltip = Paths.RoundedRect(expandButtonRect, 5, 1, Paths.Corner.All);
            }



            // The title area starts 8 pixels in and stops 16 pixels short of the right edge, which
            // leaves room for the arrow.
            RectangleF innerPrimaryRect = new RectangleF(8,
                2,
                Width - 24,
                HippiScaleControlHeight(20));

            SolidBrush expandButtonBrush;
            // Uses the system highlight colour while focused or active in the container (see
            // ShowHighLight), and otherwise the theme's palette background.
            if (ShowHighLight())
            {
                expandButtonBrush = new SolidBrush(SystemColors.Highlight);
            }
            else
            {
                expandButtonBrush = new SolidBrush(PnPCommonUtilClass.FromMediaColor(paletteTheme.PaletteContainerBackgroundColor));
            }



            e.Graphics.FillPath(expandButtonBrush, expandedTooltip);


            Bitmap downUpArrow;
            // Chooses one of four bitmaps by theme darkness and state: the up arrow when expanded
            // and the down arrow when collapsed.
            if (paletteTheme.IsDark)
            {
                if (m_expanded == true)
                {
                    downUpArrow = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_OPM_UP");
                }
                else
                {
                    downUpArrow = HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_OPM_DOWN");
                }
            }
            else
            {
                if (m_expanded == true)
                {
                    downUpArrow = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_OPM_UP");
                }
                else
                {
                    downUpArrow = HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_OPM_DOWN");
                }
            }
            // Treats the colour of the top-left pixel as the background and makes it transparent.
            downUpArrow.MakeTransparent(downUpArrow.GetPixel(0, 0));
            // The arrow sits 2 pixels from the right edge and is centred vertically in the header.
            // A header height of 20 and a bitmap height of 16 give Y = (20 - 16) / 2 + 2 = 4.
            Rectangle downUpRect = new Rectangle(Width - downUpArrow.Width - 2, (int)((expandButtonRect.Height - downUpArrow.Height) / (float)2 + expandButtonRect.Y), downUpArrow.Width, downUpArrow.Height);
            // Skips drawing a bitmap of zero size.
            if (downUpRect.Width > 0 && downUpRect.Height > 0)
            {
                e.Graphics.DrawImage(downUpArrow, downUpRect);
            }

            // drawHot stays false, so the title always uses the theme's active text colour.
            bool drawHot = false;

            Font innerFont = new Font("Tahoma", 8, FontStyle.Bold);


            e.Graphics.DrawString(m_title, innerFont, (drawHot == true) ? new SolidBrush(Color.FromArgb(66, 142, 255)) : new SolidBrush(PnPCommonUtilClass.FromMediaColor(paletteTheme.ControlActiveTextColor)), innerPrimaryRect, sf);

        }


        /// <summary>
        /// True when the control has focus or when its parent's container control reports it as the
        /// active control; without a parent, only focus counts.
        /// </summary>
        protected bool ShowHighLight()
        {
            if (Focused)
            {
                return true;
            }
            if (Parent != null)
            {
                IContainerControl aT = Parent.GetContainerControl();
                return (aT != null) && aT.ActiveControl == this;
            }
            return false;

        }

        /// <summary>
        /// Repaints on focus changes so the header switches between the highlight and background
        /// colours.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.Invalidate();
        }




        /// <summary>
        /// The range ends where the OnMouseDown strip begins. A click in the arrow strip therefore
        /// toggles through OnMouseDown, and a click over the title toggles only on a double-click.
        /// </summary>
        private void CollapsibleButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Focus();
            //Do not add code to test for distance outside control - it has consequences
            if (e.X > 0 && e.X < Width - HippiScaleControlWidth(14))
            {
                //Toggle Mode
                Expanded = Expanded ^ true;
            }
        }

        /// <summary>
        /// Disposes the designer components container; the base class disposes the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Checks to see if Dispose has been called
            if (disposing)
            {
                //If so, check for container.
                if ((components != null))
                {
                    //Dispose components in container.
                    components.Dispose();
                }

                
            }

            //Call Dispose on the base object class.     
            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code

        // <summary> 
        // Required method for Designer support - do not modify 
        // the contents of this method with the code editor.
        // </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapsibleButton));
            this.SuspendLayout();
            //
            //CollapsibleButton
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CollapsibleButton";
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.CollapsibleButton_MouseDoubleClick);
            this.ResumeLayout(false);

        }

        #endregion

	}
}
