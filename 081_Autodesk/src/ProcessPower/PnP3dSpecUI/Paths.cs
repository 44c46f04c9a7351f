/*
 * Builds closed GDI+ outlines of rectangles with any chosen corners rounded. The int, Point and
 * PointF overloads only repackage their arguments into a RectangleF for the main overload. That
 * overload traces the outline clockwise from the top-left, drawing each corner as a quarter arc or
 * as a square corner, and joins the corners with straight edges. Every call returns a new
 * GraphicsPath, which the caller owns.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
	internal class Paths
	{
		/// <summary>
		/// Bit flags, so corners combine with |; All (0xF) sets all four bits and None rounds no
		/// corner.
		/// </summary>
		[Flags]
		public enum Corner
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = 0xF
		}
		/// <summary>
		/// When a parameter marked [Optional] with no default is omitted, it takes its type's
		/// default: radius 0, margin 0 and Corner.None, which give a plain rectangle.
		/// </summary>
		public static GraphicsPath RoundedRect(Rectangle rect, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height), cornerradius, margin, roundedcorners);
		}
		
		public static GraphicsPath RoundedRect(Point location, Size size, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(location.X, location.Y, size.Width, size.Height), cornerradius, margin, roundedcorners);
		}
		
		public static GraphicsPath RoundedRect(PointF location, SizeF size, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(location.X, location.Y, size.Width, size.Height), cornerradius, margin, roundedcorners);
		}
		
		public static GraphicsPath RoundedRect(int x, int y, int width, int height, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			return RoundedRect(new RectangleF(x, y, width, height), cornerradius, margin, roundedcorners);
		}
		
		public static GraphicsPath RoundedRect(RectangleF rect, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			float x = rect.X;
			float y = rect.Y;
			float width = rect.Width;
			float height = rect.Height;
			// The margin moves every side inward. For a 100x50 rectangle at the origin with margin
			// 2, the outline runs from x 2 to 98 and from y 2 to 48.
			float inset = checked(margin);
			float radius = checked(cornerradius);
			graphicsPath.StartFigure();
			if ((roundedcorners & Corner.TopLeft) == Corner.TopLeft)
			{
				// The arc's bounding box is a 2r square in the inset corner. GDI+ angles turn
				// clockwise on screen, so 180 to 270 runs from the left edge to the top edge. For
				// r 5 at the origin the arc runs from (0,5) to (5,0).
				graphicsPath.AddArc(new RectangleF(x + inset, y + inset, 2f * radius, 2f * radius), 180f, 90f);
			}
			else
			{
				// A square corner is drawn as two legs of length radius that meet at the exact
				// corner and end where the arc would end, so the next edge line joins up either
				// way.
				graphicsPath.AddLine(new PointF(x + inset, y + inset + radius), new PointF(x + inset, y + inset));
				graphicsPath.AddLine(new PointF(x + inset, y + inset), new PointF(x + inset + radius, y + inset));
			}
			graphicsPath.AddLine(new PointF(x + inset + radius, y + inset), new PointF(x + width - inset - radius, y + inset));
			if ((roundedcorners & Corner.TopRight) == Corner.TopRight)
			{
				// The other corners follow the same pattern: the arc starts at 270 here, 0 at
				// bottom right and 90 at bottom left, each sweeping 90 degrees clockwise.
				graphicsPath.AddArc(new RectangleF(x + width - inset - 2f * radius, y + inset, 2f * radius, 2f * radius), 270f, 90f);
			}
			else
			{
				graphicsPath.AddLine(new PointF(x + width - inset - radius, y + inset), new PointF(x + width - inset, y + inset));
				graphicsPath.AddLine(new PointF(x + width - inset, y + inset), new PointF(x + width - inset, y + inset + radius));
			}
			graphicsPath.AddLine(new PointF(x + width - inset, y + inset + radius), new PointF(x + width - inset, y + height - inset - radius));
			if ((roundedcorners & Corner.BottomRight) == Corner.BottomRight)
			{
				graphicsPath.AddArc(new RectangleF(x + width - inset - 2f * radius, y + height - inset - 2f * radius, 2f * radius, 2f * radius), 0f, 90f);
			}
			else
			{
				graphicsPath.AddLine(new PointF(x + width - inset, y + height - inset - radius), new PointF(x + width - inset, y + height - inset));
				graphicsPath.AddLine(new PointF(x + width - inset, y + height - inset), new PointF(x + width - inset - radius, y + height - inset));
			}
			graphicsPath.AddLine(new PointF(x + width - inset - radius, y + height - inset), new PointF(x + inset + radius, y + height - inset));
			if ((roundedcorners & Corner.BottomLeft) == Corner.BottomLeft)
			{
				graphicsPath.AddArc(new RectangleF(x + inset, y + height - inset - 2f * radius, 2f * radius, 2f * radius), 90f, 90f);
			}
			else
			{
				graphicsPath.AddLine(new PointF(x + inset + radius, y + height - inset), new PointF(x + inset, y + height - inset));
				graphicsPath.AddLine(new PointF(x + inset, y + height - inset), new PointF(x + inset, y + height - inset - radius));
			}
			graphicsPath.AddLine(new PointF(x + inset, y + height - inset - radius), new PointF(x + inset, y + inset + radius));
			// The last edge ends at the point where the top-left corner began, so closing the
			// figure adds no visible segment.
			graphicsPath.CloseFigure();
			return graphicsPath;
		}
	}
}
