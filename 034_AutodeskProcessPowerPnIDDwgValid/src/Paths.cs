/*
 * Builds closed GraphicsPath outlines of rectangles whose four corners can each be rounded or
 * square; CollapsibleButton uses these for its header. Every overload converts its input to a
 * RectangleF and delegates to the RectangleF version. That version traces the outline clockwise
 * from the top-left corner. The margin insets every side, and the radius sets both the arc size
 * and how far the straight segments stop short of each corner.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    class Paths
    {
        /// <summary>
        /// Bit flags combined with | to pick the rounded corners: 1, 2, 4 and 8, with All equal to
        /// 15.
        /// </summary>
        public enum Corner
        {
            None = 0,
            TopLeft = 1,
            TopRight = 1 << (1),
            BottomLeft = 1 << (2),
            BottomRight = 1 << (3),
            All = (1 | (1 << (1)) | (1 << (2)) | (1 << (3))),
        }

        /// <summary>
        /// The default radius 0 and margin 0 produce a plain rectangle with square corners.
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle rect, int cornerradius = 0, int margin = 0, Corner roundedcorners = Corner.All)
        {
            return RoundedRect(new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height), cornerradius, margin, roundedcorners);
        }
        public static GraphicsPath RoundedRect(Point location, Size size, int cornerradius = 0, int margin = 0, Corner roundedcorners = Corner.All)
        {
            return RoundedRect(new RectangleF(location.X, location.Y, size.Width, size.Height), cornerradius, margin, roundedcorners);
        }
        public static GraphicsPath RoundedRect(PointF location, SizeF size, int cornerradius = 0, int margin = 0, Corner roundedcorners = Corner.All)
        {
            return RoundedRect(new RectangleF(location.X, location.Y, size.Width, size.Height), cornerradius, margin, roundedcorners);
        }
        public static GraphicsPath RoundedRect(int x, int y, int width, int height, int cornerradius = 0, int margin = 0, Corner roundedcorners = Corner.All)
        {
            return RoundedRect(new RectangleF(x, y, width, height), cornerradius, margin, roundedcorners);
        }

        public static GraphicsPath RoundedRect(RectangleF rect, int cornerradius = 0, int margin = 0, Corner roundedcorners = Corner.All)
        {
            GraphicsPath p = new GraphicsPath();
            float x = rect.X;
            float y = rect.Y;
            float wide = rect.Width;
            float high = rect.Height;
            float margfloat = margin;
            float rad = cornerradius;
            // A zero radius turns every corner square, and the corner segments then collapse to
            // zero length.
            if (rad == 0)
                roundedcorners = Corner.None;
            p.StartFigure();
            //Top Left Corner
            if ((roundedcorners & Corner.TopLeft) == Corner.TopLeft)
            {
                // GDI+ measures angles clockwise from the positive X axis, so starting at 180 and
                // sweeping 90 runs from the left side to the top. For rect (0, 2, 100, 20) with
                // radius 5 and margin 1, the arc box is (1, 3, 10, 10) and the arc ends at (6, 3),
                // where the top side begins.
                p.AddArc(new RectangleF(x + margfloat, y + margfloat, 2 * rad, 2 * rad), 180, 90);
            }
            else
            {
                // A square corner uses two lines through the corner point that start and end where
                // an arc would, so the sides join the same way in either case.
                p.AddLine(new PointF(x + margfloat, y + margfloat + rad), new PointF(x + margfloat, y + margfloat));
                p.AddLine(new PointF(x + margfloat, y + margfloat), new PointF(x + margfloat + rad, y + margfloat));
            }
            //Top Side
            p.AddLine(new PointF(x + margfloat + rad, y + margfloat), new PointF(x + wide - margfloat - rad, y + margfloat));
            //Top Right Corner
            if ((roundedcorners & Corner.TopRight) == Corner.TopRight)
            {
                // In the same example the box is (89, 3, 10, 10), and the arc runs from the top
                // side down to the right side.
                p.AddArc(new RectangleF(x + wide - margfloat - 2 * rad, y + margfloat, 2 * rad, 2 * rad), 270, 90);
            }
            else
            {
                p.AddLine(new PointF(x + wide - margfloat - rad, y + margfloat), new PointF(x + wide - margfloat, y + margfloat));
                p.AddLine(new PointF(x + wide - margfloat, y + margfloat), new PointF(x + wide - margfloat, y + margfloat + rad));
            }
            //Right Side
            p.AddLine(new PointF(x + wide - margfloat, y + margfloat + rad), new PointF(x + wide - margfloat, y + high - margfloat - rad));
            //Bottom Right Corner
            if ((roundedcorners & Corner.BottomRight) == Corner.BottomRight)
            {
                // Starts at 0 degrees, on the right side, and sweeps down to the bottom side.
                p.AddArc(new RectangleF(x + wide - margfloat - 2 * rad, y + high - margfloat - 2 * rad, 2 * rad, 2 * rad), 0, 90);
            }
            else
            {
                p.AddLine(new PointF(x + wide - margfloat, y + high - margfloat - rad), new PointF(x + wide - margfloat, y + high - margfloat));
                p.AddLine(new PointF(x + wide - margfloat, y + high - margfloat), new PointF(x + wide - margfloat - rad, y + high - margfloat));
            }
            //Bottom Side
            p.AddLine(new PointF(x + wide - margfloat - rad, y + high - margfloat), new PointF(x + margfloat + rad, y + high - margfloat));
            //Bottom Left Corner
            if ((roundedcorners & Corner.BottomLeft) == Corner.BottomLeft)
            {
                p.AddArc(new RectangleF(x + margfloat, y + high - margfloat - 2 * rad, 2 * rad, 2 * rad), 90, 90);
            }
            else
            {
                // In the same example a square bottom-left corner runs from (6, 21) to (1, 21) to
                // (1, 16).
                p.AddLine(new PointF(x + margfloat + rad, y + high - margfloat), new PointF(x + margfloat, y + high - margfloat));
                p.AddLine(new PointF(x + margfloat, y + high - margfloat), new PointF(x + margfloat, y + high - margfloat - rad));
            }
            //Left Side
            p.AddLine(new PointF(x + margfloat, y + high - margfloat - rad), new PointF(x + margfloat, y + margfloat + rad));
            // Closing joins the end of the left side back to the top-left start.
            p.CloseFigure();
            return p;
        }
    }
}
