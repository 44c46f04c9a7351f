/*
 * Paints a grey header bar with a bold title on the left and an up or down arrow bitmap on the
 * right, and toggles an expanded flag when the arrow area is clicked. OnMouseDown flips Expanded,
 * whose setter raises ExpandStateChanged and then invalidates, so OnPaint redraws the arrow for
 * the new state; listeners do any actual collapsing of content. Arrow hit testing and bar height
 * scale with the monitor DPI factors from HiPPiUtils, and OnResize keeps the height at or above
 * MinimumHeight.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
	public class CollapsibleButton : UserControl
	{

        /// <summary>
        /// Starts true, so a new control paints the up arrow until it is toggled.
        /// </summary>
        private bool m_expanded = true;
		private string[] m_tooptipStrings;
		/// <summary>
		/// Zero by default, which leaves the clamp in OnResize inactive.
		/// </summary>
		private int m_minHeight;
		private string m_title;
		private System.ComponentModel.IContainer components;

		public delegate void ExpandedEventHandler(object sender,EventArgs args);
		public event ExpandedEventHandler ExpandStateChanged;

		public CollapsibleButton()
		{
			InitializeComponent();
			// All drawing happens in OnPaint with double buffering; ResizeRedraw repaints on every
			// size change so the right-aligned arrow and the title width follow the new Width.
			SetStyle (ControlStyles.ResizeRedraw, true);
			SetStyle (ControlStyles.AllPaintingInWmPaint, true);
			SetStyle (ControlStyles.UserPaint, true);
			SetStyle (ControlStyles.DoubleBuffer, true);
			SetStyle (ControlStyles.SupportsTransparentBackColor, true);
			SetStyle (ControlStyles.ContainerControl, true);
		}

		public string Title
		{
			get{return m_title;}
			set{m_title = value;}
		}
		public string[] ToolTipStrings
		{
			get{return m_tooptipStrings;}
			set{m_tooptipStrings = value;}
		}

		public int MinimumHeight
		{
			get{return m_minHeight;}
			set{m_minHeight = value;}
		}

		public bool Expanded
		{
			get{return m_expanded;}
			set
			{
				m_expanded = value;
				// Raised on every set, even when the value is unchanged, and before the repaint
				// request.
				if(ExpandStateChanged != null)
					ExpandStateChanged(this,new EventArgs());

				Invalidate();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			Size size = Size;
			// Growing back to the minimum sets Size again, which re-enters OnResize; that second
			// pass sees Height equal to m_minHeight and does not reassign.
			if(size.Height < m_minHeight)
			{
				size.Height = m_minHeight;
				Size = size;
			}
			base.OnResize(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
            double sy = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            Focus();
			// The clickable band is the strip just inside the right edge, where OnPaint draws the
			// arrow: at scale 1.5 and Width 200 it is 179 < X < 197. Clicks elsewhere only take
			// focus.
			if (e.X > Width - Convert.ToInt32(14 * sy) && e.X < Width - Convert.ToInt32(2 * sy))
				Expanded = !Expanded;
			else
                return;
		}

        protected override void OnMouseMove(MouseEventArgs e)
        {
            double sy = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            if (e.X > Width - Convert.ToInt32(14 * sy) && e.X < Width - Convert.ToInt32(2 * sy))
			{
				// Cursor.Current is set only inside the arrow band; outside it the cursor is left
				// as it is.
				Cursor.Current = Cursors.Hand;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
            base.OnPaint(e);
            GraphicsPath path;
            double scaleY = HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;


			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.FormatFlags = StringFormatFlags.NoWrap;

			RectangleF theRectangle;
			// The bar spans the full width from y=2, with a height of 20 pixels times the vertical
			// DPI scale, rounded to an int.
			RectangleF grabBarRectangle = new RectangleF(0, 2, Width, Convert.ToInt32(20 * scaleY));
			// Both gradient stops are ControlDark, so the fill is a solid colour.
			LinearGradientBrush headerBrush = new LinearGradientBrush(grabBarRectangle, System.Drawing.SystemColors.ControlDark, System.Drawing.SystemColors.ControlDark, LinearGradientMode.Horizontal);

			// Corner.None gives square corners, so the radius only sets where side segments split;
			// the 1 pixel margin insets the bar on every side.
			path = Paths.RoundedRect(grabBarRectangle,5,1,Paths.Corner.None);  
			e.Graphics.FillPath(headerBrush ,path);
			headerBrush.Dispose();
			path.Dispose();

			// The title area starts 8 px in and stops 16 px before the right edge, leaving room
			// for the arrow; the ellipsis trimming in format cuts longer titles.
			theRectangle = new RectangleF(8, 2, Width - 24, Height-4);

			Bitmap imgarrow = (m_expanded) ? HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_UP") : HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_ARROW_BIG_DOWN");

			//// Make the background color of the image transparent (use the top left pixel as the reference)
			imgarrow.MakeTransparent(imgarrow.GetPixel(0, 0));
			// Placed 2 px from the right edge and centred vertically in the bar: a 16 px image in
			// a 20 px bar starting at y=2 gets y = (20-16)/2 + 2 = 4.
			Rectangle rec = new Rectangle(Width-imgarrow.Width-2,(int)(((float)grabBarRectangle.Height-(float)imgarrow.Height)/2+grabBarRectangle.Y),imgarrow.Width,imgarrow.Height);

			if (rec.Width > 0 && rec.Height > 0)
            {
				e.Graphics.DrawImage(imgarrow,rec);
			}

			bool mouseOverLabel = false;

			System.Drawing.Font tahoma = new Font("Tahoma", 8, FontStyle.Bold);
			SolidBrush titleBrush = (mouseOverLabel) ? new SolidBrush(System.Drawing.Color.FromArgb(66,142,255)) : 
									new SolidBrush(System.Drawing.SystemColors.ControlText);
			e.Graphics.DrawString(m_title, tahoma, titleBrush,theRectangle,format);
			format.Dispose();
			titleBrush.Dispose();
			tahoma.Dispose();
			imgarrow.Dispose();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollapsibleButton));
            this.SuspendLayout();
            // 
            // CollapsibleButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CollapsibleButton";
            this.ResumeLayout(false);
		}

		#endregion
	}
}
