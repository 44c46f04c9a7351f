using System.Drawing;
using System.Drawing.Drawing2D; 
using System.Runtime.InteropServices;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    // Class containing helper functions to create path for drawing.
    internal class Paths
    {
        #region enum
        /// <summary>
        /// Corner selection for drawing custom rounded rectangle.
        /// </summary>
        public enum Corner
        {
            /// <summary>
            /// Values are bit flags, so they combine: TopLeft | BottomRight is 9, and All (15)
            /// rounds every corner.
            /// </summary>
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = 15
        }
        #endregion

        #region Constructor
        public Paths()
        {
        }
        #endregion

        #region methods to create drawing path
        // Start Helper methods for Path creation

        // Simplified methods to supplement GraphicsPath primitives.

        /// <summary>
        /// Create RoundedRect drawing path to draw rounded rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(
            Rectangle rect,
            [Optional] int cornerradius,
            [Optional] int margin,
            [Optional] Corner roundedcorners)
        {
            // All overloads forward to the RectangleF version. Arguments marked Optional that are
            // left out arrive as 0 radius, 0 margin and Corner.None, which gives a plain
            // rectangle.
            return RoundedRect(
                new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height),
                cornerradius, margin, roundedcorners);
        }

        /// <summary>
        /// Create RoundedRect drawing path to draw rounded rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(
            Point location,
            Size size,
            [Optional] int cornerradius,
            [Optional] int margin,
            [Optional] Corner roundedcorners)
        {
            return RoundedRect(
                new RectangleF(location.X, location.Y, size.Width, size.Height),
                cornerradius, margin, roundedcorners);
        }

        /// <summary>
        /// Create RoundedRect drawing path to draw rounded rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(
            PointF location,
            SizeF size,
            [Optional] int cornerradius,
            [Optional] int margin,
            [Optional] Corner roundedcorners)
        {
            return RoundedRect(
                new RectangleF(location.X, location.Y, size.Width, size.Height),
                cornerradius, margin, roundedcorners);
        }

        /// <summary>
        /// Create RoundedRect drawing path to draw rounded rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(int x, int y, int width, int height,
            [Optional] int cornerradius,
            [Optional] int margin,
            [Optional] Corner roundedcorners)
        {
            return RoundedRect(
                new RectangleF(x, y, width, height),
                cornerradius, margin, roundedcorners);
        }

        /// <summary>
        /// Create RoundedRect drawing path to draw rounded rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(
            RectangleF rect,
            [Optional] int cornerradius,
            [Optional] int margin,
            [Optional] Corner roundedcorners)
        {
            // The caller owns the returned path and must dispose it.
            GraphicsPath mPath = new GraphicsPath();

            float x = rect.X, y = rect.Y, width = rect.Width, height = rect.Height;
            float m = margin, c = cornerradius;

            // The outline runs clockwise from the top-left. A flagged corner becomes an arc. An
            // unflagged corner becomes two lines meeting at the square corner. Either way each
            // side starts and ends c in from the corner, so the segments join. Margin m insets
            // every edge. For 100x50 at 0,0 with m=5 and c=10, the outline spans (5,5) to (95,45),
            // and the top side runs from x=15 to x=85. 2*(m+c) is expected not to exceed width or
            // height.
            mPath.StartFigure();

            //The path for TopLeft
            if ((roundedcorners & Corner.TopLeft) == Corner.TopLeft)
            { mPath.AddArc(new RectangleF(x + m, y + m, 2 * c, 2 * c), 180, 90); }
            else
            { mPath.AddLine(new PointF(x + m, y + m + c), new PointF(x + m, y + m)); mPath.AddLine(new PointF(x + m, y + m), new PointF(x + m + c, y + m)); }

            //Top side
            mPath.AddLine(new PointF(x + m + c, y + m), new PointF(x + width - m - c, y + m));

            //The path for TopRight
            if ((roundedcorners & Corner.TopRight) == Corner.TopRight)
            { mPath.AddArc(new RectangleF(x + width - m - 2 * c, y + m, 2 * c, 2 * c), 270, 90); }
            else
            { mPath.AddLine(new PointF(x + width - m - c, y + m), new PointF(x + width - m, y + m)); mPath.AddLine(new PointF(x + width - m, y + m), new PointF(x + width - m, y + m + c)); }

            //Right side
            mPath.AddLine(new PointF(x + width - m, y + m + c), new PointF(x + width - m, y + height - m - c));

            //The path for BottomRight
            if ((roundedcorners & Corner.BottomRight) == Corner.BottomRight)
            { mPath.AddArc(new RectangleF(x + width - m - 2 * c, y + height - m - 2 * c, 2 * c, 2 * c), 0, 90); }
            else
            { mPath.AddLine(new PointF(x + width - m, y + height - m - c), new PointF(x + width - m, y + height - m)); mPath.AddLine(new PointF(x + width - m, y + height - m), new PointF(x + width - m - c, y + height - m)); }

            //Bottom side
            mPath.AddLine(new PointF(x + width - m - c, y + height - m), new PointF(x + m + c, y + height - m));

            //The path for BottomLeft
            if ((roundedcorners & Corner.BottomLeft) == Corner.BottomLeft)
            { mPath.AddArc(new RectangleF(x + m, y + height - m - 2 * c, 2 * c, 2 * c), 90, 90); }
            else
            { mPath.AddLine(new PointF(x + m + c, y + height - m), new PointF(x + m, y + height - m)); mPath.AddLine(new PointF(x + m, y + height - m), new PointF(x + m, y + height - m - c)); }

            //Left side
            mPath.AddLine(new PointF(x + m, y + height - m - c), new PointF(x + m, y + m + c));

            // Closes the gap from the end of the left side back to the start of the top-left
            // corner.
            mPath.CloseFigure();

            return mPath;
        }
        #endregion

    }
}
