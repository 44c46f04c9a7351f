using System.Runtime.InteropServices;

using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dStructureObjects
{
    /// <summary>
    /// Native layout of a structure object; the derived layouts start with their base, so a pointer to a derived
    /// object is also a pointer to its base.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructure
    {
        public int Justification;
    }

    /// <summary>
    /// A linear element: its axis from StartPoint to EndPoint and, per end, the cut plane normal (pointing out of
    /// the element) and how far the end is set back from the plane through the original end point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructureElement
    {
        public AcPpDb3dStructure Structure;
        public Point3d StartPoint;
        public Point3d EndPoint;
        public Vector3d StartCutNormal;
        public Vector3d EndCutNormal;
        public double StartSetback;
        public double EndSetback;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructureMember
    {
        public AcPpDb3dStructureElement Element;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructurePlate
    {
        public AcPpDb3dStructure Structure;
        public double Thickness;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructureGrating
    {
        public AcPpDb3dStructurePlate Plate;
    }

    /// <summary>
    /// A footing: base point and height.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AcPpDb3dStructureAnchorage
    {
        public AcPpDb3dStructure Structure;
        public Point3d BasePoint;
        public double Height;
    }
}
