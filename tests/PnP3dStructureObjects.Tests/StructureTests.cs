/*
 * Tests structure plates and members that wrap unmanaged memory the test allocates itself.
 * Allocate returns a zeroed 256-byte block, and the Plate and Member subclasses pass it to their
 * base constructors. Member writes its start and end points into that block by marshaling a layout
 * type found through reflection. After Miter it reads the cut normals and setbacks back the same
 * way.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dStructureObjects;
using Xunit;

namespace PnP3dStructureObjects.Tests
{
    public class StructureTests
    {
        private const string Assembly = ", Autodesk.ProcessPower.PnP3dStructureObjects";
        /// <summary>
        /// The second argument makes a missing type throw, so the class fails when it is first
        /// used.
        /// </summary>
        private static readonly Type ElementLayout = Type.GetType("Autodesk.ProcessPower.PnP3dStructureObjects.AcPpDb3dStructureElement" + Assembly, true);

        private class Plate : StructurePlate
        {
            public Plate() : base(Allocate(), true) { }
        }

        private class Member : StructureMember
        {
            public Member(Point3d start, Point3d end) : base(Allocate(), true)
            {
                object element = Activator.CreateInstance(ElementLayout);
                ElementLayout.GetField("StartPoint").SetValue(element, start);
                ElementLayout.GetField("EndPoint").SetValue(element, end);
                // The block was just zeroed and holds nothing to free, so false is passed for
                // fDeleteOld.
                Marshal.StructureToPtr(element, UnmanagedObject, false);
            }

            /// <summary>
            /// The whole structure is read again on each access, so Cut and Setback see the values
            /// Miter wrote. Field names are built from the end, for example "End" gives
            /// "EndCutNormal".
            /// </summary>
            public object Element => Marshal.PtrToStructure(UnmanagedObject, ElementLayout);
            public Vector3d Cut(string end) => (Vector3d)ElementLayout.GetField(end + "CutNormal").GetValue(Element);
            public double Setback(string end) => (double)ElementLayout.GetField(end + "Setback").GetValue(Element);
        }

        private static IntPtr Allocate()
        {
            IntPtr memory = Marshal.AllocHGlobal(256);
            // Zeroing makes every field start at 0, and the aligned test relies on this when it
            // expects the second member's setbacks to still be 0.
            for (int i = 0; i < 256; i++)
                Marshal.WriteByte(memory, i, 0);
            return memory;
        }

        [Fact]
        public void PlateThicknessIgnoresValuesUpToOneThousandth()
        {
            using (var plate = new Plate())
            {
                plate.Thickness = 5;
                // 0.0005 is below one thousandth, so it is ignored and the thickness stays 5.
                plate.Thickness = 0.0005;
                Assert.Equal(5, plate.Thickness);
            }
        }

        [Fact]
        public void BisectorMiterCutsBothEndsOnTheHalvingPlane()
        {
            // The members meet at the origin at a right angle. The bisector cut is (-1,1,0)
            // normalized for one and (1,-1,0) normalized for the other, and the setback of 2 is
            // split into 1 each.
            using (var first = new Member(new Point3d(10, 0, 0), Point3d.Origin))
            using (var second = new Member(Point3d.Origin, new Point3d(0, 10, 0)))
            {
                first.Miter(second, StructureMember.MiterType.Bisector, 2);

                Assert.True(first.Cut("End").IsEqualTo(new Vector3d(-1, 1, 0).GetNormal()));
                Assert.Equal(1, first.Setback("End"));
                Assert.True(second.Cut("Start").IsEqualTo(new Vector3d(1, -1, 0).GetNormal()));
                Assert.Equal(1, second.Setback("Start"));
            }
        }

        [Fact]
        public void AlignedMiterCutsOnlyTheFirstMemberOnTheSecondsAxis()
        {
            // The first member ends at (0,5,0), on the second member's axis x=0. Only the first
            // member is cut, along -X, and it takes the full 0.5 setback.
            using (var first = new Member(new Point3d(10, 5, 0), new Point3d(0, 5, 0)))
            using (var second = new Member(Point3d.Origin, new Point3d(0, 10, 0)))
            {
                first.Miter(second, StructureMember.MiterType.Aligned, 0.5);

                Assert.True(first.Cut("End").IsEqualTo(new Vector3d(-1, 0, 0)));
                Assert.Equal(0.5, first.Setback("End"));
                Assert.Equal(0, second.Setback("Start"));
                Assert.Equal(0, second.Setback("End"));
            }
        }
    }
}
