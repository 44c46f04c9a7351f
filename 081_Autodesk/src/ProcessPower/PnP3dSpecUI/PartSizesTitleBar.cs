using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;



using Autodesk.Windows;
namespace Autodesk.ProcessPower.PnP3dSpecUI
{

	/// <summary>
	/// Owner-drawn header bar with a chevron toggle. IsUp selects the chevron image. A left click
	/// on the chevron, or a double-click anywhere else, flips it and calls one of the two
	/// callbacks.
	/// </summary>
	public class PartSizesTitleBar : System.Windows.Forms.UserControl
	{

		
#region Variables
		/// <summary>
		/// Starts up, so the first toggle invokes CallerFuncUp.
		/// </summary>
		private bool m_isUp = true;
		/// <summary>
		/// Either callback may stay null; ChangeStatus checks before calling.
		/// </summary>
		Func m_CallerFuncUp;
		Func m_CallerFuncDown;
		/// <summary>
		/// Required designer variable.
		/// </summary>
private	System.ComponentModel.Container components;

		/// <summary>
		/// Header text string.
		/// </summary>
		private string mHeaderText;
		/// <summary>
		/// Highlighted flag.
		/// </summary>
		private bool mHighlighted;
		/// <summary>
		/// Holds minimum height.
		/// </summary>
		private int mMinHeight;

#endregion
#region Construction / destruction

		/// <summary>
		/// Class constructor.
		/// </summary>
		public PartSizesTitleBar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Owner-drawn, double-buffered painting that redraws on resize.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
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
			this.SuspendLayout();
			// 
			// PartSizesTitleBar
			// 
			this.Name = "PartSizesTitleBar";
			this.Padding = new System.Windows.Forms.Padding(4);
			this.ResumeLayout(false);

		}
#endregion

		#endregion
#region OnEnter event
		/// <summary>
		/// Event routine triggered when component is entered.
		/// </summary>
		/// <param name="e">Event object.</param>
		protected override void OnEnter(System.EventArgs e)
		{		
			// Set base.
			base.OnEnter(e);

			// Check to see if we're not already highlighted.
			if(mHighlighted==false)
			{
				// Set highlight.
				mHighlighted=true;

				// Draw.
				Invalidate();
			}

		}
		#endregion

#region OnLeave event
		/// <summary>
		/// Event routine for control leaving.
		/// </summary>
		/// <param name="e">Event argument object.</param>
		/// 
		protected override void OnLeave(System.EventArgs e)
		{
			// Check to see if we're highlighted.
			if(mHighlighted)
			{
				// Clear highlight.
				mHighlighted=false;

				// Draw.
				Invalidate();
			}
		}

#endregion

#region OnResize event
		/// <summary>
		/// Event routine for control resizing.
		/// </summary>
		/// <param name="e">Event argument object.</param>
		/// 
		protected override void OnResize(System.EventArgs e)
		{
			// Get the size.
			Size size=this.Size;

			// Check to see if the height is less than minimum and impose.
			if(size.Height<mMinHeight)
			{
				// Set the height to minimum.
				size.Height=mMinHeight;

				// Set size.
				Size=size;
			}

			// Do base.
			base.OnResize(e);
		}

#endregion
#region OnMouseDown event
		/// <summary>
		/// Event routine for mouse down over control.
		/// </summary>
		/// <param name="e">Event arguments object.</param>
		/// 
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{	
			// Set base.
			base.OnMouseDown(e);
			// Only a left press inside the chevron hit box toggles; any other left press just
			// repaints.
			if(e.Button!=System.Windows.Forms.MouseButtons.Left)return;
			// The hit box is x from Width-20 to Width-10 and y from Height-20 to Height-5, edges included. With
			// Width 200 that is x 180..190.
			int lClosebtnLeftPock=Width-10;
			int lClosebtnRightPock=Width-20;
			int lClosebtnDownPock=Height-5;
			int lClosebtnTopPock=Height-20;
			if(e.X>lClosebtnLeftPock||e.X<lClosebtnRightPock)
			{
				Refresh();
				return;	
			}
			if(e.Y>lClosebtnDownPock||e.Y<lClosebtnTopPock)
			{
				Refresh();
				return;
			}
			ChangeStatus();
		}
		#endregion

		#region OnMouseDoubleClick event
		/// <summary>
		/// Event routine for mouse double click over control.
		/// </summary>
		/// <param name="e">Event arguments object.</param>
		/// 
		protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{	
			// Set base.
			base.OnMouseDoubleClick(e);
			// This is the inverse of OnMouseDown. Inside the chevron box it only repaints, because
			// the two mouse-down events of the double-click have already toggled there. Anywhere
			// else the double-click toggles once.
			if(e.Button!=System.Windows.Forms.MouseButtons.Left)return;

			int lClosebtnLeftPock=Width-10;
			int lClosebtnRightPock=Width-20;
			int lClosebtnDownPock=Height-5;
			int lClosebtnTopPock=Height-20;

			if(e.X <= lClosebtnLeftPock && e.X >= lClosebtnRightPock )
			{
				if(e.Y <= lClosebtnDownPock && e.Y >= lClosebtnTopPock)
				{
				Refresh();
					return;
				}
			}
			ChangeStatus();
		}

		#endregion
#region OnMouseMouse event
		/// <summary>
		/// Event routine for mouse move over control.
		/// </summary>
		/// <param name="e">Event data arguments.</param>
		/// 
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			// do base.
			base.OnMouseMove(e);
		}

#endregion
#region OnPaint event
		/// <summary>
		/// onPaint event routine.
		/// </summary>
		/// <param name="e">Paint event parameters.</param>
		/// 
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Do base.
			base.OnPaint(e);

			// Get the current palette theme.
			Autodesk.Windows.Palettes.PaletteTheme lPaletteTheme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
			// Keep a copy of the graphics device.
			Graphics g=e.Graphics;


			// Turn on anti-aliasing.
			g.SmoothingMode=SmoothingMode.HighQuality;


			// Set centered format.
			StringFormat sf=new StringFormat();
			// Text stays on one line, vertically centred, and is cut with an ellipsis instead of
			// wrapping.
			sf.Alignment=StringAlignment.Near;
			sf.LineAlignment=StringAlignment.Center;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			sf.FormatFlags = StringFormatFlags.NoWrap;

			// Set the region.
			RectangleF fullBar = new RectangleF(2, 0, (Width-8), (Height+10));
			// The label ends at Width-20, leaving the right strip for the chevron. With Width 200
			// the text spans x 5..180.
			RectangleF headerLabel = new RectangleF(5, 1, (Width-25), Height);

			// Paint color
			System.Drawing.SolidBrush nrmBrush = new System.Drawing.SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(lPaletteTheme.PaletteContainerBackgroundColor));
	

			// Show focus cue.
			bool showFocus=mHighlighted && Enabled;

			// Paint.
			g.FillRectangle(nrmBrush, fullBar);

			//Button
			Rectangle lDlBtnRect = new Rectangle(Width-22,Height-18,12,12);
			// The top-left pixel's colour is taken as background and made transparent before
			// drawing into the 12x12 box at (Width-22, Height-18).
			Bitmap lCloseBitMap = m_isUp ? LocalResources.dblChevUp : LocalResources.dblChevDn;
			lCloseBitMap.MakeTransparent(lCloseBitMap.GetPixel(0,0));
			g.DrawImage(lCloseBitMap,lDlBtnRect);


			// Draw text.
			g.DrawString(mHeaderText,new System.Drawing.Font("Tahoma", 8, FontStyle.Bold),
				showFocus?new System.Drawing.SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(lPaletteTheme.ControlTextColor)):
				new System.Drawing.SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(lPaletteTheme.ControlInactiveTextColor)),
				headerLabel, sf);

		}
#endregion

		#region OnClick events
		void m_Btn_ChevronUp_Click(object sender, System.EventArgs e)
		{
			ChangeStatus();
		}
		#endregion
#region Properties
		/// <summary>
		/// Header Text property.
		/// </summary>
		[
		Category("Appearance"),
		Browsable(true),
		DefaultValue("Title"),
		Description("Panel text."),
		Localizable(true)
		]
		public string HeaderText
		{
			get{return mHeaderText;}
			set
			{
				// Set.
				mHeaderText=value;

				// Repaint control.
				Invalidate();
			}
		}
		#endregion

		#region MinimumHeight property
		/// <summary>
		/// MinimumHeight property.
		/// </summary>
		/// 
		[
		Category("Appearance"),
		Localizable(false),
		Description("MinimumHeight"),
		DefaultValue(typeof(Icon), "")
		]
		public int MinimumHeight
		{
			// Only stored here; the limit takes effect on the next resize, and the default of 0
			// imposes none.
			get{return mMinHeight;}
			set{mMinHeight=value;}
		}
		#endregion


		/// <summary>
		/// Setting this neither repaints nor invokes a callback.
		/// </summary>
		public bool IsUp
		{
			get{return m_isUp;}
			set{m_isUp = value;}
		}
		public Func CallerFuncDown
		{
			get{return m_CallerFuncDown;}
			set{m_CallerFuncDown = value;}
		}
		public Func CallerFuncUp
		{
			get{return m_CallerFuncUp;}
			set{m_CallerFuncUp = value;}
		}


		/// <summary>
		/// Flips and repaints like ChangeStatus but never invokes the callbacks, so callers can
		/// sync the chevron without re-entering their own handler.
		/// </summary>
		public void ChangeDisplayStatus()
		{
			if(m_isUp)
			{
				m_isUp = false;
			}
			else
			{m_isUp = true;}
			Refresh();
		}

		/// <summary>
		/// State changes and repaints before the callback runs, so a callback reading IsUp sees the
		/// new value. CallerFuncUp fires on the up-to-down flip, CallerFuncDown on down-to-up.
		/// </summary>
		void ChangeStatus()
		{
			if(m_isUp)
			{m_isUp = false;
				Refresh();
				if(m_CallerFuncUp!=null )m_CallerFuncUp();}
			else {m_isUp = true;
				Refresh();
				if(m_CallerFuncDown!=null )m_CallerFuncDown();}
		}
	}

}
