/*
 * Builds GraphicsPath outlines for the collapsible panel: rectangles whose corners can each be
 * rounded or square, and plain rectangles. Every RoundedRect overload converts its input to a
 * RectangleF and calls the RectangleF version. That version traces the outline clockwise from the
 * top-left corner, inset by the margin on every side.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	internal class Paths
	{
		public Paths()
		{
			
		}

		/// <summary>
		/// Flags for rounded corners specification
		/// </summary>
		public enum Corner
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = 15
		}

		/// <summary>
		/// Arguments left out with the Optional attribute arrive as zero: radius 0, margin 0 and
		/// Corner.None.
		/// </summary>
		public static GraphicsPath RoundedRect(Rectangle rect, [System.Runtime.InteropServices.Optional] int cornerradius,
			[System.Runtime.InteropServices.Optional] int margin, [System.Runtime.InteropServices.Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height),
				cornerradius,margin,roundedcorners);
		}

		public static GraphicsPath RoundedRect(Point location, Size size, [System.Runtime.InteropServices.Optional] int cornerradius,
			[System.Runtime.InteropServices.Optional] int margin, [System.Runtime.InteropServices.Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(location.X, location.Y,size.Width,size.Height),
				cornerradius,margin,roundedcorners);
		}

		public static GraphicsPath RoundedRect(PointF location, SizeF size, [System.Runtime.InteropServices.Optional] int cornerradius,
			[System.Runtime.InteropServices.Optional] int margin, [System.Runtime.InteropServices.Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(location.X, location.Y,size.Width,size.Height),
				cornerradius,margin,roundedcorners);
		}

		public static GraphicsPath RoundedRect(int x, int y, int width, int height, 
			[System.Runtime.InteropServices.Optional] int cornerradius, [System.Runtime.InteropServices.Optional] int margin,
			[System.Runtime.InteropServices.Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(x,y,width,height),
				cornerradius,margin,roundedcorners);
		}

		public static GraphicsPath RoundedRect(RectangleF rect, [System.Runtime.InteropServices.Optional] int cornerradius,
			[System.Runtime.InteropServices.Optional] int margin, [System.Runtime.InteropServices.Optional] Corner roundedcorners)		
		{
			GraphicsPath gp=new GraphicsPath();

			// m insets all four sides and r sets the arc size. For the panel body (1,21,198,78)
			// with r 5 and m 1, the top edge runs from (7,22) to (193,22).
			float x=rect.X,y=rect.Y,w=rect.Width,h=rect.Height,m=margin,r=cornerradius;

			gp.StartFigure();
			if ((roundedcorners&Corner.TopLeft) == Corner.TopLeft)
			{
				// Each rounded corner is a 90-degree arc in a 2r by 2r box. Going clockwise, the
				// sweeps start at 180, 270, 0 and 90 degrees.
				gp.AddArc(new RectangleF(x+m,y+m,2*r,2*r),180,90);
			}
			else
			{
				// A square corner is two lines of length r meeting at the inset corner point, so
				// the straight edges join it just as they would join an arc.
				gp.AddLine(new PointF(x+m,y+m+r),new PointF(x+m,y+m));
				gp.AddLine(new PointF(x+m,y+m),new PointF(x+m+r,y+m));
			}
			gp.AddLine(new PointF(x+m+r,y+m),new PointF(x+w-m-r,y+m));
			if ((roundedcorners&Corner.TopRight) == Corner.TopRight)
			{
				gp.AddArc(new RectangleF(x+w-m-2*r,y+m,2*r,2*r),270,90);
			}
			else
			{
				gp.AddLine(new PointF(x+w-m-r,y+m),new PointF(x+w-m,y+m));
				gp.AddLine(new PointF(x+w-m,y+m),new PointF(x+w-m,y+m+r));
			}
			gp.AddLine(new PointF(x+w-m,y+m+r),new PointF(x+w-m,y+h-m-r));
			if ((roundedcorners&Corner.BottomRight) == Corner.BottomRight)
			{
				gp.AddArc(new RectangleF(x+w-m-2*r,y+h-m-2*r,2*r,2*r),0,90);
			}
			else
			{
				gp.AddLine(new PointF(x+w-m,y+h-m-r),new PointF(x+w-m,y+h-m));
				gp.AddLine(new PointF(x+w-m,y+h-m),new PointF(x+w-m-r,y+h-m));
			}
			gp.AddLine(new PointF(x+w-m-r,y+h-m),new PointF(x+m+r,y+h-m));
			if ((roundedcorners&Corner.BottomLeft) == Corner.BottomLeft)
			{
				gp.AddArc(new RectangleF(x+m,y+h-m-2*r,2*r,2*r),90,90);
			}
			else
			{
				gp.AddLine(new PointF(x+m+r,y+h-m),new PointF(x+m,y+h-m));
				gp.AddLine(new PointF(x+m,y+h-m),new PointF(x+m,y+h-m-r));
			}
			// The left edge closes the loop back to the start of the top-left corner; CloseFigure
			// then seals the path.
			gp.AddLine(new PointF(x+m,y+h-m-r),new PointF(x+m,y+m+r));

			gp.CloseFigure();

			return gp;
		}

		/// <summary>
		/// Returns a closed path rather than drawing anything. The panel uses it both to fill the
		/// header gradient and to outline a collapsed header.
		/// </summary>
		public static GraphicsPath DrawRectangle(RectangleF rect)
		{
			GraphicsPath gp=new GraphicsPath();

			gp.StartFigure();

			gp.AddRectangle(rect);

			gp.CloseFigure();

			return gp;
		}
		
	}
}
