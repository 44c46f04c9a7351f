using System.Drawing;
using System.Drawing.Drawing2D;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Builds closed rounded-rectangle paths. The caller owns the returned GraphicsPath, which is
    /// IDisposable.
    /// </summary>
    class Paths
    {
        #region ENUMS

        /// <summary>
        /// Flag values that can be combined to choose which corners are rounded.
        /// </summary>
        public enum Corner
        {
            None = 0,
            TopLeft = 1,
            TopRight = 2,
            BottomLeft = 4,
            BottomRight = 8,
            All = TopLeft | TopRight | BottomLeft | BottomRight

        };
        #endregion

        #region Constructors

        ///<summary>
        ///Initializes a new instance of the Paths class
        ///</summary>
        public Paths()
        {
        }
        #endregion

        #region Static Methods
        ///<summary>
        ///Returns a GraphicsPath instance representing a rounded rectangle
        ///</summary>
        ///<param name="rect">Rectangle structure defining the area of the rounded rectangle</param>
        ///<param name="cornerradius">int defining the radius of the corners of the rounded rectangle</param>
        ///<param name="margin">int defining the margin, or inset, of the rounded rectangle (defaults to 0)</param>
        ///<param name="roundedcorners">Paths.Corner defining which corners should be rounded</param>
        ///<returns>GraphicsPath object</returns>
        public static GraphicsPath RoundedRect(Rectangle rect,
            [System.Runtime.InteropServices.Optional] int cornerradius,
            [System.Runtime.InteropServices.Optional] int margin,
            [System.Runtime.InteropServices.Optional] Corner roundedcorners)
        {
            // Every overload converts to a RectangleF and delegates. Omitted [Optional] arguments
            // arrive as default values: radius 0, margin 0 and Corner.None, which give a square
            // rectangle.
            RectangleF newRect = new RectangleF(rect.Left, rect.Top, rect.Width, rect.Height);
            return RoundedRect(newRect, cornerradius, margin, roundedcorners);
        }
        ///<summary>
        ///Returns a GraphicsPath instance representing a rounded rectangle
        ///</summary>
        ///<param name="location">Point containing the upper left hand corner of the rounded rectangle</param>
        ///<param name="size">Size holding the size of the rounded rectangle</param>
        ///<param name="cornerradius">int defining the radius of the corners of the rounded rectangle</param>
        ///<param name="margin">int defining the margin, or inset, of the rounded rectangle (defaults to 0)</param>
        ///<param name="roundedcorners">Paths.Corner defining which corners should be rounded</param>
        ///<returns>GraphicsPath object</returns>
        public static GraphicsPath RoundedRect(Point location, Size size,
            [System.Runtime.InteropServices.Optional] int cornerradius,
            [System.Runtime.InteropServices.Optional] int margin,
            [System.Runtime.InteropServices.Optional] Corner roundedcorners)
        {
            RectangleF rect = new RectangleF(location.X, location.Y, size.Width, size.Height);
            return RoundedRect(rect, cornerradius, margin, roundedcorners);
        }

        ///<summary>
        ///Returns a GraphicsPath instance representing a rounded rectangle
        ///</summary>
        ///<param name="location">PointF containing the upper left hand corner of the rounded rectangle</param>
        ///<param name="size">SizeF holding the size of the rounded rectangle</param>
        ///<param name="cornerradius">int defining the radius of the corners of the rounded rectangle</param>
        ///<param name="margin">int defining the margin, or inset, of the rounded rectangle (defaults to 0)</param>
        ///<param name="roundedcorners">Paths.Corner defining which corners should be rounded</param>
        ///<returns>GraphicsPath object</returns>
        public static GraphicsPath RoundedRect(PointF location, SizeF size,
            [System.Runtime.InteropServices.Optional] int cornerradius,
            [System.Runtime.InteropServices.Optional] int margin,
            [System.Runtime.InteropServices.Optional] Corner roundedcorners)
        {
            RectangleF rect = new RectangleF(location.X, location.Y, size.Width, size.Height);
            return RoundedRect(rect, cornerradius, margin, roundedcorners);
        }
        ///<summary>
        ///Returns a GraphicsPath instance representing a rounded rectangle
        ///</summary>
        ///<param name="x">int defining the x-coordinate of the upper left corner of the rounded rectangle</param>
        ///<param name="y">int defining the y-coordinate of the upper left corner of the rounded rectangle</param>
        ///<param name="width">int holding the width of the rounded rectangle</param>
        ///<param name="height">int holding the height of the rounded rectangle</param>
        ///<param name="cornerradius">int defining the radius of the corners of the rounded rectangle</param>
        ///<param name="margin">int defining the margin, or inset, of the rounded rectangle (defaults to 0)</param>
        ///<param name="roundedcorners">Paths.Corner defining which corners should be rounded</param>
        ///<returns>GraphicsPath object</returns>
        public static GraphicsPath RoundedRect(int x, int y, int width, int height,
            [System.Runtime.InteropServices.Optional] int cornerradius,
            [System.Runtime.InteropServices.Optional] int margin,
            [System.Runtime.InteropServices.Optional] Corner roundedcorners)
        {
            RectangleF rect = new RectangleF(x, y, width, height);
            return RoundedRect(rect, cornerradius, margin, roundedcorners);
        }

        ///<summary>
        ///Returns a GraphicsPath instance representing a rounded rectangle
        ///</summary>
        ///<param name="rect">RectangleF structure defining the area of the rounded rectangle</param>
        ///<param name="cornerradius">int defining the radius of the corners of the rounded rectangle</param>
        ///<param name="margin">int defining the margin, or inset, of the rounded rectangle (defaults to 0)</param>
        ///<param name="roundedcorners">Paths.Corner defining which corners should be rounded</param>
        ///<returns>GraphicsPath object</returns>
        public static GraphicsPath RoundedRect(RectangleF rect,
            [System.Runtime.InteropServices.Optional] int cornerradius,
            [System.Runtime.InteropServices.Optional] int margin,
            [System.Runtime.InteropServices.Optional] Corner roundedcorners)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            float L = rect.X;
            float T = rect.Y;
            float W = rect.Width;
            float H = rect.Height;
            float M = margin; // margin
            // The shape is well formed only while 2*D is no more than W - 2M and H - 2M. Beyond
            // that the edges run backwards and the arcs overlap.
            float D = cornerradius; // corner radius

            // Start Point is on the left side of the Top Left corner arc
            // go clockwise
            path.StartFigure();

            // Top Left Corner
            if ((roundedcorners & Corner.TopLeft) == Corner.TopLeft)
            {
                // GDI+ angles run clockwise from the positive x-axis, so 180 to 270 is the
                // top-left quarter. For example, rect (1,21,198,h) with radius 5 and margin 1
                // gives the arc box (2,22,10,10), which ends at (7,22), where the top edge begins.
                path.AddArc(new RectangleF(L + M, T + M, 2f * D, 2f * D), 180, 90);
            }
            else
            {
                // A square corner is drawn as two segments of length D, so its ends meet the edges
                // where an arc would have, and the figure stays continuous.
                path.AddLine(new PointF(L + M, T + M + D), new PointF(L + M, T + M));
                path.AddLine(new PointF(L + M, T + M), new PointF(L + M + D, T + M));
            }

            // Top Edge
            path.AddLine(new PointF(L + M + D, T + M), new PointF(L + W - M - D, T + M));

            // Top Right Corner
            if ((roundedcorners & Corner.TopRight) == Corner.TopRight)
            {
                // 270 to 360: ends at the top of the right edge, T+M+D.
                path.AddArc(new RectangleF(L + W - M - (2f * D), T + M, 2f * D, 2f * D), 270, 90);
            }
            else
            {
                path.AddLine(new PointF(L + W - M - D, T + M), new PointF(L + W - M, T + M));
                path.AddLine(new PointF(L + W - M, T + M), new PointF(L + W - M, T + M + D));
            }

            // Right Edge
            path.AddLine(new PointF(L + W - M, T + M + D), new PointF(L + W - M, T + H - M - D));

            // Bottom Right Corner
            if ((roundedcorners & Corner.BottomRight) == Corner.BottomRight)
            {
                // 0 to 90: starts at the bottom of the right edge and ends at the start of the
                // bottom edge.
                path.AddArc(new RectangleF(L + W - M - (2f * D), T + H - M - (2f * D), 2f * D, 2f * D), 0, 90);
            }
            else
            {
                path.AddLine(new PointF(L + W - M, T + H - M - D), new PointF(L + W - M, T + H - M));
                path.AddLine(new PointF(L + W - M, T + H - M), new PointF(L + W - M - D, T + H - M));
            }

            // Bottom Edge
            path.AddLine(new PointF(L + W - M - D, T + H - M), new PointF(L + M + D, T + H - M));

            // Bottom Left Corner
            if ((roundedcorners & Corner.BottomLeft) == Corner.BottomLeft)
            {
                // 90 to 180: ends at L+M, T+H-M-D, where the left edge begins. CloseFigure then
                // joins the left edge back to the start point.
                path.AddArc(new RectangleF(L + M, T + H - M - (2f * D), 2f * D, 2f * D), 90, 90);
            }
            else
            {
                path.AddLine(new PointF(L + M + D, T + H - M), new PointF(L + M, T + H - M));
                path.AddLine(new PointF(L + M, T + H - M), new PointF(L + M, T + H - M - D));
            }

            // Left Edge
            path.AddLine(new PointF(L + M, T + H - M - D), new PointF(L + M, T + M + D));

            // End of Figure
            path.CloseFigure();

            return path;
        }

        #endregion
    }
}
