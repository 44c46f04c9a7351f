using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// Drawing-area helpers of the layout steps.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The sheet's drawing area less the margins, cut back by each no-draw area that spans its
        /// whole width (from the top or bottom) or its whole height (from the left or right).
        /// </summary>
        public static Extents3d GetDrawingAreaExtents(IsoViewConfig view, double rightMargin, double leftMargin)
        {
            Extents3d area = Iso.Util.GetDrawingAreaExtentsWithoutRestriction(view, rightMargin, leftMargin);
            double minX = area.MinPoint.X, minY = area.MinPoint.Y, maxX = area.MaxPoint.X, maxY = area.MaxPoint.Y;
            var noDraws = (view?.TitleBlockArea?.DrawingAreas ?? Enumerable.Empty<IsoTitleBlockArea>()).Where(a => a.AreaType == AreaType.No_Draw);
            foreach (Extents3d e in noDraws.Select(a => a.Extents))
            {
                bool acrossWidth = e.MinPoint.X <= minX && e.MaxPoint.X >= maxX;
                bool acrossHeight = e.MinPoint.Y <= minY && e.MaxPoint.Y >= maxY;
                if (acrossWidth && e.MinPoint.Y <= minY)
                    minY = Math.Max(minY, e.MaxPoint.Y);
                else if (acrossWidth && e.MaxPoint.Y >= maxY)
                    maxY = Math.Min(maxY, e.MinPoint.Y);
                else if (acrossHeight && e.MinPoint.X <= minX)
                    minX = Math.Max(minX, e.MaxPoint.X);
                else if (acrossHeight && e.MaxPoint.X >= maxX)
                    maxX = Math.Min(maxX, e.MinPoint.X);
            }
            if (minX > maxX || minY > maxY)
                return area;
            return new Extents3d(new Point3d(minX, minY, 0), new Point3d(maxX, maxY, 0));
        }

        public static Polyline3d ConvertDimensionToPolyline(RotatedDimension dimension) => Iso.Util.ConvertDimensionToPolyline(dimension);
    }
}
