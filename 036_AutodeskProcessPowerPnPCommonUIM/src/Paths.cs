/*
 * Builds closed GraphicsPath outlines of a rectangle inset by a margin, with each corner either
 * rounded by a quarter arc or left square according to Corner flags. Every overload converts its
 * arguments to a RectangleF and forwards to the RectangleF version, which walks clockwise from the
 * top-left corner. Omitted optional arguments arrive as 0 and Corner.None.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
	internal class Paths
	{
		public Paths()
		{}
		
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
		/// <summary>
		/// Each side runs between points r in from its corners, and a square corner is drawn as two
		/// segments meeting at the corner point, so consecutive pieces always join. Example with
		/// rect (0,2,100,20), r=5, m=1 and Corner.None: (1,8)-(1,3)-(6,3), along the top to
		/// (94,3)-(99,3)-(99,8), down to (99,21), back to (1,21) and up to the start, giving a
		/// plain rectangle from (1,3) to (99,21).
		/// </summary>
		public static GraphicsPath RoundedRect(RectangleF rect, [Optional] int cornerradius, [Optional] int margin, [Optional] Corner roundedcorners)
		{
			GraphicsPath path = new GraphicsPath();

			float x = rect.X;
			float y = rect.Y;
			float width = rect.Width;
			float height = rect.Height;
			float m = margin;
			float r = cornerradius;

			path.StartFigure();

			if ((roundedcorners & Corner.TopLeft) == Corner.TopLeft)
				path.AddArc(new RectangleF(x + m, y + m, 2 * r, 2 * r), 180, 90);
			else
			{
				path.AddLine(new PointF(x + m, y + m + r), new PointF(x + m, y + m));
				path.AddLine(new PointF(x + m, y + m), new PointF(x + m + r, y + m));
			}

			path.AddLine(new PointF(x + m + r, y + m), new PointF(x + width - m - r, y + m));

			if ((roundedcorners & Corner.TopRight) == Corner.TopRight)
				path.AddArc(new RectangleF(x + width - m - 2 * r, y + m, 2 * r, 2 * r), 270, 90);
			else
			{
				path.AddLine(new PointF(x + width - m - r, y + m), new PointF(x + width - m, y + m));
				path.AddLine(new PointF(x + width - m, y + m), new PointF(x + width - m, y + m + r));
			}

			path.AddLine(new PointF(x + width - m, y + m + r), new PointF(x + width - m, y + height - m - r));

			if ((roundedcorners & Corner.BottomRight) == Corner.BottomRight)
				path.AddArc(new RectangleF(x + width - m - 2 * r, y + height - m - 2 * r, 2 * r, 2 * r), 0, 90);
			else
			{
				path.AddLine(new PointF(x + width - m, y + height - m - r), new PointF(x + width - m, y + height - m));
				path.AddLine(new PointF(x + width - m, y + height - m), new PointF(x + width - m - r, y + height - m));
			}

			path.AddLine(new PointF(x + width - m - r, y + height - m), new PointF(x + m + r, y + height - m));

			if ((roundedcorners & Corner.BottomLeft) == Corner.BottomLeft)
				path.AddArc(new RectangleF(x + m, y + height - m - 2 * r, 2 * r, 2 * r), 90, 90);
			else
			{
				path.AddLine(new PointF(x + m + r, y + height - m), new PointF(x + m, y + height - m));
				path.AddLine(new PointF(x + m, y + height - m), new PointF(x + m, y + height - m - r));
			}

			path.AddLine(new PointF(x + m, y + height - m - r), new PointF(x + m, y + m + r));

			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// Bit flags meant to be OR-ed together; RoundedRect tests each bit separately, and All is
		/// 15.
		/// </summary>
		public enum Corner
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = TopLeft | TopRight | BottomLeft | BottomRight
		}
	}
}
