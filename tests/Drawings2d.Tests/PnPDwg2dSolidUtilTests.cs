/*
 * Tests PnPDwg2dSolidUtil on a 10 by 4 by 2 box built with CreateBox: whether the box counts as an
 * ortho box, and how ClipConvertCurve cuts a line or an arc to the box's extent. The supported
 * flag is checked both ways. It is set for lines and arcs, and cleared, with a null result, for a
 * circle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Drawings2d;
using Xunit;

namespace Drawings2d.Tests
{
    public class PnPDwg2dSolidUtilTests
    {
        // A 10 x 4 x 2 box centred at (5,0,0): x 0..10, y -2..2, z -1..1.
        private static Solid3d Box(bool withHistory, double rotation = 0) =>
            PnPDwg2dSolidUtil.CreateBox(10, 4, 2,
                Matrix3d.Displacement(new Vector3d(5, 0, 0)) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin), withHistory);

        [Fact]
        public void OrthoBoxNeedsWorldAlignedAxesAndAStoredTransform()
        {
            // A rotation of pi keeps the box's edges on the world axes, while pi/6 does not. A box
            // made without history also fails the check.
            Assert.True(PnPDwg2dSolidUtil.IsOrthoBox(Box(true)));
            Assert.True(PnPDwg2dSolidUtil.IsOrthoBox(Box(true, Math.PI)));
            Assert.False(PnPDwg2dSolidUtil.IsOrthoBox(Box(true, Math.PI / 6)));
            Assert.False(PnPDwg2dSolidUtil.IsOrthoBox(Box(false)));
        }

        [Fact]
        public void LineIsClippedToTheBox()
        {
            bool supported = false;
            // The line at y = 1 crosses the whole box and is cut to x 0..10. The line at y = 3
            // lies outside y -2..2 and gives an empty list.
            List<Entity> pieces = PnPDwg2dSolidUtil.ClipConvertCurve(Box(true), new Line(new Point3d(-20, 1, 0), new Point3d(20, 1, 0)), ref supported);

            Assert.True(supported);
            Line line = Assert.IsType<Line>(Assert.Single(pieces));
            Assert.True(line.StartPoint.IsEqualTo(new Point3d(0, 1, 0)));
            Assert.True(line.EndPoint.IsEqualTo(new Point3d(10, 1, 0)));
            Assert.Empty(PnPDwg2dSolidUtil.ClipConvertCurve(Box(true), new Line(new Point3d(-20, 3, 0), new Point3d(20, 3, 0)), ref supported));
        }

        [Fact]
        public void ArcIsClippedToThePiecesInsideTheBox()
        {
            bool supported = false;
            // The arc has radius 3 about the box centre, so x stays within 2..8 and only the y
            // limits of ±2 cut it, where sin θ = ±2/3. The piece around 0 degrees is split at the
            // arc's start angle, giving 3 pieces in all.
            var arc = new Arc(new Point3d(5, 0, 0), 3, 0, 2 * Math.PI - 1e-9);
            List<Entity> pieces = PnPDwg2dSolidUtil.ClipConvertCurve(Box(true), arc, ref supported);

            Assert.True(supported);
            Assert.Equal(3, pieces.Count);
            Assert.All(pieces.Cast<Arc>(), piece => Assert.True(Math.Abs(piece.StartPoint.Y) <= 2 + 1e-6 && Math.Abs(piece.EndPoint.Y) <= 2 + 1e-6));
            // The piece around 180 degrees runs from y = 2 down to y = -2.
            Arc middle = pieces.Cast<Arc>().Single(piece => piece.StartPoint.Y > 1.9 && piece.EndPoint.Y < -1.9);
            // The middle piece spans 2·asin(2/3) ≈ 1.4595 rad.
            Assert.Equal(2 * Math.Asin(2.0 / 3.0), middle.TotalAngle, 6);
        }

        [Fact]
        public void OtherCurvesAreNotSupported()
        {
            bool supported = true;
            // supported starts as true so the test shows that a circle clears it.
            Assert.Null(PnPDwg2dSolidUtil.ClipConvertCurve(Box(true), new Circle(Point3d.Origin, Vector3d.ZAxis, 1), ref supported));
            Assert.False(supported);
        }
    }
}
