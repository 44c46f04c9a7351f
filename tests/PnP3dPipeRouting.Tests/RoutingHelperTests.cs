/*
 * These tests check RoutingHelper.CalculateAlignMatrix, whose transform puts a part's port on the
 * target port with its direction reversed, so the two face each other. When reference ports are
 * given, the same transform also lands the part's reference port on the target's reference.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dPipeRouting;
using Xunit;

namespace PnP3dPipeRouting.Tests
{
    public class RoutingHelperTests
    {
        [Fact]
        public void APartIsTurnedOverWhenThatBringsItsReferencePortOntoTheTargetsReference()
        {
            Port port = new Port("S1", Point3d.Origin, Vector3d.XAxis);
            Port reference = new Port("S2", new Point3d(0, 1, 0), Vector3d.YAxis);
            Port attachTo = new Port("S1", new Point3d(10, 0, 0), Vector3d.XAxis);
            // The reference offset is (0,1,0) and the target offset is (0,-1,0). A half-turn about
            // Z maps +X to -X and (0,1,0) to (0,-1,0), which with a shift of 10 satisfies all
            // three checks.
            Port toReference = new Port("S2", new Point3d(10, -1, 0), -Vector3d.YAxis);

            Matrix3d align = RoutingHelper.CalculateAlignMatrix(port, reference, attachTo, toReference);

            Assert.True(port.Position.TransformBy(align).IsEqualTo(attachTo.Position));
            Assert.True(port.Direction.TransformBy(align).IsEqualTo(-Vector3d.XAxis));
            Assert.True(reference.Position.TransformBy(align).IsEqualTo(toReference.Position));
        }

        [Fact]
        public void WithoutReferencePortsThePortIsOnlyAttached()
        {
            Port port = new Port("S1", new Point3d(1, 2, 3), Vector3d.YAxis);
            Port attachTo = new Port("S1", new Point3d(5, 5, 5), Vector3d.ZAxis);

            // With both references null, only position and reversed direction are constrained.
            Matrix3d align = RoutingHelper.CalculateAlignMatrix(port, null, attachTo, null);

            Assert.True(port.Position.TransformBy(align).IsEqualTo(attachTo.Position));
            Assert.True(port.Direction.TransformBy(align).IsEqualTo(-Vector3d.ZAxis));
        }
    }
}
