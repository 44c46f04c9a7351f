/*
 * Helpers for 3D solids: one tests whether a box solid's stored transform lines up with the world
 * axes, one builds a box and can store its placement transform with history, and one routes a
 * curve to line or arc clipping against a solid.
 */
using System.Windows;
using Microsoft.Win32;
using System.Collections.Generic;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using omsg = Autodesk.ProcessPower.LanguageServices.PnPDwgLanguageUtil;
 
namespace Autodesk.ProcessPower.Drawings2d
{
    public partial class PnPDwg2dSolidUtil
    {

        public static bool IsOrthoBox(Solid3d solid)
        {
            // This only uses the transform to determine if the box is orthogonal

            if (!IsBox(solid))
                return false;

            Matrix3d matrix = new();
            // If the transformation can't be read, the box counts as not orthogonal.
            if (!GetTransformation(solid, ref matrix))
                return false;

            CoordinateSystem3d coordinates = matrix.CoordinateSystem3d;

            // IsParallelTo also accepts opposite directions, so a box turned 180 degrees about Z
            // (X becomes -X, Y becomes -Y) still counts as orthogonal.
            if (coordinates.Xaxis.IsParallelTo(Vector3d.XAxis))
            {
                if (coordinates.Yaxis.IsParallelTo(Vector3d.YAxis))
                {
                    if (coordinates.Zaxis.IsParallelTo(Vector3d.ZAxis))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static Solid3d CreateBox(double length, double width, double height, Matrix3d transform, bool bWithHistory)
        {
            Solid3d solid = new();
            solid.CreateBox(length, width, height);
            // The box is shaped first and then placed by the matrix.
            solid.TransformBy(transform);
            if (bWithHistory)
            {
                solid.RecordHistory = true;
                SetTransformation(solid, transform);
            }
            return solid;
        }

        /// <summary>
        /// bSupported is false and the result is null for any curve other than Line or Arc, such as
        /// a Circle.
        /// </summary>
        public static List<Autodesk.AutoCAD.DatabaseServices.Entity> ClipConvertCurve(Solid3d solid, Curve curve, ref bool bSupported)
        {
             // Supports Line and Arc

            bSupported = true;

            Line line = curve as Line;
            if (line != null)
                return ClipConvertLine(solid, line);

            Arc arc = curve as Arc;
            if (arc != null)
                return ClipConvertArc(solid, arc);

            bSupported = false;
            return null;

        }

    }
}
