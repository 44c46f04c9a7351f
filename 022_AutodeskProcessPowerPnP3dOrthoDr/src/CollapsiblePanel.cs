/*
 * A Windows Forms panel with a header strip that collapses to a 40-pixel bar and expands back to
 * its saved height. The header holds a title, an optional icon, a chevron at the right edge and a
 * row of icon buttons to its left. Paint, mouse hit tests and tooltips all use the same 17-pixel
 * slot layout measured from the right edge. A left click on the chevron toggles Expanded, which
 * resizes the panel, hides or restores child controls and raises Collapsed. A click on an icon
 * raises HdBtnClicked with that icon's index.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	/// <summary>
	/// Summary description for CollapsiblePanel.
	/// </summary>
	public class CollapsiblePanel : System.Windows.Forms.UserControl
	{
		public delegate void ExpandedEventHandler(object sender, System.EventArgs args);
		public delegate void HeaderButtonClickedEventHandler(object sender, FireEventArgs args);

		public event CollapsiblePanel.ExpandedEventHandler Collapsed = null;
		public event CollapsiblePanel.HeaderButtonClickedEventHandler HdBtnClicked = null;
 
		/// <summary>
		/// The index is the button's position in the icon list, where 0 is the slot next to the
		/// chevron.
		/// </summary>
		public void FireHeaderButtonClickedEvent(int index)
		{
			FireEventArgs fea = new FireEventArgs(index);
			if (HdBtnClicked != null)
			{
				HdBtnClicked(this, fea);
			}
		}

		private global::System.ComponentModel.Container components = null;
		
		private ArrayList m_icons;
		private ToolTip m_tooltip;
		private string[] m_strTooltips;
		/// <summary>
		/// Set from the monitor's DPI scale converted to an integer. OnPaint uses the compact
		/// header rectangles only when this equals 1, and doubled header heights otherwise.
		/// </summary>
		private int m_isDpi100;

		/// <summary>
		/// Construct
		/// </summary>
		public CollapsiblePanel()
		{
			InitializeComponent();
			m_isDpi100 = Convert.ToInt32(HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero));

			SetStyle(ControlStyles.ResizeRedraw,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.ContainerControl,true);
			SetStyle(ControlStyles.SupportsTransparentBackColor,true);
			// A height of 0 means no expanded height has been saved yet, so the first expand keeps
			// the current size.
			mHeight=0;
			mExpanded=true;
			mControlState=new Hashtable();
		}

		/// <summary>
		/// Each entry must be a Bitmap, because OnPaint casts every element when it draws the
		/// buttons.
		/// </summary>
		public void SetIcons(ArrayList icons)
		{
			m_icons = icons;
			Invalidate();
		}

		/// <summary>
		/// Tooltip i belongs to icon i. OnMouseMove indexes this array with the icon index, so it
		/// needs at least as many entries as there are icons.
		/// </summary>
		public void SetIconToolTips(string[] tooltips)
		{
			m_strTooltips = tooltips;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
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

		/// <summary>
		/// OnEnter
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter (e);
			// The highlight flag picks the active caption colours in OnPaint. Redrawing only on a
			// change avoids needless repaints.
			if (!mHighlighted)
			{
				mHighlighted=true;
				Invalidate();
			}
		}

		/// <summary>
		/// OnLeave
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave (e);
			if (mHighlighted)
			{
				mHighlighted=false;
				Invalidate();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			Size s = Size;
			// Any resize, including the collapse to 40, is raised to MinimumHeight. For example,
			// with MinimumHeight 60 a collapsed panel stays 60 pixels tall.
			if (s.Height < mMinHeight)
			{
				s.Height = mMinHeight;
				Size = s;
			}
			base.OnResize (e);
		}

		/// <summary>
		/// OnMouseDown
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if (e.Button != MouseButtons.Left) return;

			// Only the top 32 pixels count as header, and only while Collapsible is true.
			if (!mCollapsible || e.Y > 32)
			{
				return;
			}

			if (e.X > Width-16)
			{
				Expanded=!Expanded;
				Refresh();
			}
			else
			{
				if (m_icons != null)
				{
					for (int i=0; i < m_icons.Count; ++i)
					{
						// Slot i lies strictly between Width-17*(i+2) and Width-17*(i+1). With
						// Width 200, icon 0 is hit for x from 167 to 182 and icon 1 for x from 150
						// to 165.
						if (e.X > (Width-17*(i+2)) && e.X < (Width-17*(i+1)))
						{
							FireHeaderButtonClickedEvent(i);
						}
					}
				}
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick (e);

			if (e.Button != MouseButtons.Left) return;
			// Toggles only to the left of all buttons and the chevron. With Width 200 and two
			// icons, x must be below 150, within the 32 px header, and the panel must be collapsible.
			if (mCollapsible && e.Y <= 32 && e.X < (Width - (m_icons!= null? m_icons.Count * 17 : 0) - 16))
			{	   
				Expanded=!Expanded; 
				Refresh();
			}	
		}

		/// <summary>
		/// OnMouseMove
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			bool cursorChanged = false;

			// Only the chevron sets the hand cursor. Hovering an icon just sets cursorChanged,
			// which stops the cursor from being reset to Default.
			if (e.Y <= 32 && mCollapsible)
			{
				if (e.X > Width-16)
				{
					Cursor.Current=Cursors.Hand;
					cursorChanged=true;
				}
				else
				{
					if (m_icons != null)
					{
						for (int i=0; i < m_icons.Count; ++i)
						{
							if (e.X > (Width-17*(i+2)) && e.X < (Width-17*(i+1)))
							{
								// The tooltip is created the first time the pointer reaches an
								// icon and is reused until the pointer leaves the header.
								if (m_tooltip == null)
								{
									m_tooltip = new ToolTip();
									m_tooltip.Show(i.ToString(), this, 200);
								}

								m_tooltip.SetToolTip(this, m_strTooltips[i]);
								cursorChanged = true;
							}
						}				
					}
				 }		

				if (!cursorChanged)
				{
					Cursor.Current = Cursors.Default;
				}
			}
			else
			{  
				// Leaving the header area drops the tooltip, so the next visit to an icon creates
				// a new one.
				if (m_tooltip != null)
				{
				   m_tooltip.RemoveAll();
				   m_tooltip = null;
				}
			  Cursor.Current=Cursors.Default;
			}
		}

		/// <summary>
		/// OnPaint
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			e.Graphics.SmoothingMode=SmoothingMode.AntiAlias;
			StringFormat fmt = new System.Drawing.StringFormat();
			fmt.Alignment = System.Drawing.StringAlignment.Near;
			fmt.LineAlignment = System.Drawing.StringAlignment.Center;
			fmt.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			fmt.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;

			RectangleF r2;
			Rectangle clipRect;
			Rectangle rab;
			RectangleF ra;

			// The two branches differ only in header height and the body's top offset: the body
			// starts at 21 or 41 and the header is 20 or 40 pixels tall.
			if (m_isDpi100 == 1)
			{
				clipRect = new Rectangle(1, 21, Width - 2, Height - 22);
				rab = new Rectangle(1, 21, Width - 2, Height - 22);
				r2 = new RectangleF(0, 2, (float)Width, (float)20);
				ra = new RectangleF(0, 2, (float)(Width - 64), (float)18);
			}
			else
			{
				clipRect = new Rectangle(1, 41, Width - 2, Height - 22);
				rab = new Rectangle(1, 41, Width - 2, Height - 22);
				r2 = new RectangleF(0, 2, (float)Width, (float)40);
				ra = new RectangleF(0, 4, (float)(Width - 64), (float)40);
			}

			LinearGradientBrush br;
			bool active = mHighlighted && Enabled;

			if (active)
			{
				br=new LinearGradientBrush(r2,SystemColors.ControlDarkDark,SystemColors.GradientActiveCaption,LinearGradientMode.Horizontal);
			}
			else
			{
				br=new LinearGradientBrush(r2,SystemColors.ControlDark,SystemColors.GradientInactiveCaption,LinearGradientMode.Horizontal);
			}

			Pen p=new Pen(SystemColors.ControlDark,1.0f);

			GraphicsPath gp;
			// When expanded, the body is filled with the parent's back colour, so a Parent must
			// exist at paint time.
			if (mExpanded)
			{
				gp=Paths.RoundedRect(clipRect,5,1,Paths.Corner.All);
				e.Graphics.FillPath(new SolidBrush(Parent.BackColor),gp);
			}

			gp=Paths.DrawRectangle(r2);
			e.Graphics.FillPath(br,gp);

			// Expanded panels get a border around the body; collapsed ones outline only the header
			// strip.
			if (mExpanded)
			{
				e.Graphics.DrawRectangle(p,rab);
			}
			else
			{
				e.Graphics.DrawPath(p,gp);
			}
			if (mIcon != null)
			{
				e.Graphics.DrawIcon(new Icon(mIcon,new Size(16,16)),new Rectangle(4,8,32,32));
			}
			if (mCollapsible)
			{
				Bitmap b;
				b = mExpanded ? LocalResources.dblChevUp : LocalResources.dblChevDn;
				b.MakeTransparent(b.GetPixel(0,0));
				// The chevron is drawn in the same Width-16 zone that the mouse handlers treat as
				// the toggle.
				e.Graphics.DrawImage(b, new Rectangle(Width - 16, 7, 12, 12));

				if (m_icons != null) 
				{      
					for (int i=0; i < m_icons.Count; ++i)
					{
						Bitmap c = (Bitmap)m_icons[i];
						// Uses the same 17-pixel slots as the hit tests, so what is drawn lines up
						// with what can be clicked.
						e.Graphics.DrawImage(c, new Rectangle(Width - 17 * (i + 2), 6, 14, 14));
					}
				}
			}

			e.Graphics.DrawString(mHeaderText,new Font("Tahoma",8,FontStyle.Bold),active?new SolidBrush(SystemColors.ActiveCaptionText):new SolidBrush(SystemColors.InactiveCaptionText),ra,fmt);
		}

		public bool EnableExpanded
		{
			set
			{
				mEnableExpand=value;
			}
			get
			{
				return mEnableExpand;
			}
		}
		/// <summary>
		/// Ignored entirely while EnableExpanded is false. This also blocks the toggles from mouse
		/// clicks and double-clicks.
		/// </summary>
		public bool Expanded
		{
			set
			{
				if (mEnableExpand)
				{
					mExpanded=value;
					ChangeHeight();
					Invalidate();
				}
			}
			get
			{
				return mExpanded;
			}
		}
		[System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Localizable(true),
		System.ComponentModel.DefaultValue("Title"),
		System.ComponentModel.Description("Panel text."),
		System.ComponentModel.Browsable(true)]
		public string HeaderText
		{
			get
			{
				return mHeaderText;
			}
			set
			{
				mHeaderText=value;
				Invalidate();
			}
		}
		[
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Description("Icon"),
		System.ComponentModel.DefaultValue(typeof(System.Drawing.Icon),""),
		System.ComponentModel.Localizable(true)]
		public Icon Icon
		{
			get
			{
				return mIcon;
			}
			set
			{
				mIcon=value;
				Invalidate();
			}
		}

		[
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Description("MinimumHeight"),
		System.ComponentModel.DefaultValue(typeof(System.Drawing.Icon),""),
		System.ComponentModel.Localizable(false)]
		public int MinimumHeight
		{
			get
			{
				return mMinHeight;
			}
			set
			{
				mMinHeight=value;
			}
		}
		[
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Description("Collapsible"),
		System.ComponentModel.DefaultValue(typeof(System.Drawing.Icon),""),
		System.ComponentModel.Localizable(false)]
		public bool Collapsible
		{
			get
			{
				return mCollapsible;
			}
			set
			{
				mCollapsible=value;
			}
		}

		public void Collapse()
		{
			// The guard matters because the setter does not check for a change itself. Collapsing
			// an already collapsed panel would save 40 as the height to restore.
			if (Expanded)
			{
				Expanded=false;
			}
		}
		public void Expand()
		{
			if (!Expanded)
			{
				Expanded=true;
			}
		}
		public void FireCollapsedEvent()
		{
			if (Collapsed != null) 
			{
				Collapsed(this,new System.EventArgs());
			}
		}

		private void ChangeHeight()
		{
			if (!mExpanded)
			{
				// The current height is saved before the shrink so that expanding can restore it.
				mHeight=Height;
				Height=40;
				HideChildControls();
			}
			else
			{
				if (mHeight > 0)
				{
					Height=mHeight;
				}
				ShowChildControls();
			}
			// Raised on both collapse and expand, so handlers must read Expanded to know the
			// direction.
			FireCollapsedEvent();
		}

		private void HideChildControls()
		{
			mControlState.Clear();
			foreach (Control c in Controls)
			{
				// Visibility is keyed by child Name. Hashtable.Add throws if two children share a
				// Name.
				mControlState.Add(c.Name,c.Visible);
				c.Visible=false;
			}
		}

		private void ShowChildControls()
		{
			foreach (Control c in Controls)
			{
				if (mControlState.ContainsKey(c.Name))
				{
					c.Visible=(bool)mControlState[c.Name];
				}
				else
				{
					// Children that were not recorded at collapse time, such as those added while
					// collapsed, become visible.
					c.Visible=true;
				}
			}
		}

		private bool mHighlighted;
		private ImageList _ilCollapsibelPanel;
		private System.Windows.Forms.ImageList ilCollapsibelPanel
		{
			get { return _ilCollapsibelPanel; }
			set { _ilCollapsibelPanel = value; }
		}
		
		private string mHeaderText;
		private int mHeight;
		
		private Icon mIcon;

		private bool mExpanded;

		private Hashtable mControlState;
		bool mEnableExpand=true;
		int mMinHeight;
		bool mCollapsible=true;
	}
}
