using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dStructureObjects;

/// <summary>
/// Native functions behind the structure wrappers: plate thickness and mitering of two members.
/// </summary>
internal static class Module1
{
    /// <summary>
    /// Thickness of a plate.
    /// </summary>
    internal static unsafe double GetPlateThickness(AcPpDb3dStructurePlate* plate)
    {
        return plate->Thickness;
    }

    internal static unsafe void SetPlateThickness(AcPpDb3dStructurePlate* plate, double thickness)
    {
        plate->Thickness = thickness;
    }

    /// <summary>
    /// Miters two members at their nearest ends. Bisector: both ends are cut by the plane through the joint that
    /// halves the angle between them, each set back by half the gap. Aligned: only the first member is cut, by the
    /// plane through the second member's axis, set back by the whole gap. Parallel members are left unchanged.
    /// </summary>
    internal static unsafe void MiterMembers(AcPpDb3dStructureElement* first, AcPpDb3dStructureElement* second, int type, double gap)
    {
        bool firstAtEnd, secondAtEnd;
        FindJoint(first, second, out firstAtEnd, out secondAtEnd);
        Point3d joint = firstAtEnd ? first->EndPoint : first->StartPoint;
        Vector3d firstDirection = ((firstAtEnd ? first->StartPoint : first->EndPoint) - joint).GetNormal();
        Point3d secondJoint = secondAtEnd ? second->EndPoint : second->StartPoint;
        Vector3d secondDirection = ((secondAtEnd ? second->StartPoint : second->EndPoint) - secondJoint).GetNormal();
        if (firstDirection.IsParallelTo(secondDirection))
            return;

        if (type == (int)StructureMember.MiterType.Bisector)
        {
            Vector3d normal = (secondDirection - firstDirection).GetNormal();
            SetCut(first, firstAtEnd, normal, gap / 2);
            SetCut(second, secondAtEnd, normal.Negate(), gap / 2);
        }
        else if (type == (int)StructureMember.MiterType.Aligned)
        {
            // The component of the way out of the first member that is square to the second member's axis.
            Vector3d outward = firstDirection.Negate();
            Vector3d normal = (outward - secondDirection * outward.DotProduct(secondDirection)).GetNormal();
            SetCut(first, firstAtEnd, normal, gap);
        }
    }

    private static unsafe void FindJoint(AcPpDb3dStructureElement* first, AcPpDb3dStructureElement* second, out bool firstAtEnd, out bool secondAtEnd)
    {
        firstAtEnd = false;
        secondAtEnd = false;
        double best = double.MaxValue;
        for (int i = 0; i < 4; i++)
        {
            Point3d a = (i & 1) == 0 ? first->StartPoint : first->EndPoint;
            Point3d b = (i & 2) == 0 ? second->StartPoint : second->EndPoint;
            double distance = a.DistanceTo(b);
            if (distance < best)
            {
                best = distance;
                firstAtEnd = (i & 1) != 0;
                secondAtEnd = (i & 2) != 0;
            }
        }
    }

    private static unsafe void SetCut(AcPpDb3dStructureElement* element, bool atEnd, Vector3d normal, double setback)
    {
        if (atEnd)
        {
            element->EndCutNormal = normal;
            element->EndSetback = setback;
        }
        else
        {
            element->StartCutNormal = normal;
            element->StartSetback = setback;
        }
    }
}
