using System;
using Autodesk.ProcessPower.PnP3dObjects;
using AcGe = Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
	public partial class RoutingHelper
	{
		/// <summary>
		/// The normal of the plane the port's direction spans with its reference port; without a reference port, or with
		/// one on the port's axis, a vector perpendicular to the direction.
		/// </summary>
		public static AcGe.Vector3d CalculateNormal(Port port, Port referencePort)
		{
			if (referencePort != null && !referencePort.IsNull)
			{
				AcGe.Vector3d normal = port.Direction.CrossProduct(referencePort.Position - port.Position);
				if (!normal.IsZeroLength())
					return normal.GetNormal();
			}
			return port.Direction.GetPerpendicularVector().GetNormal();
		}

		/// <summary>
		/// The transform that puts the port on attachToPort facing it (its direction reversed), with the port's normal
		/// turned onto the target's normal.
		/// </summary>
		public static AcGe.Matrix3d CalculateAttachMatrix(Port port, AcGe.Vector3d normal, Port attachToPort, AcGe.Vector3d toNormal)
		{
			AcGe.Vector3d fromX = port.Direction.GetNormal();
			AcGe.Vector3d fromZ = (normal - fromX * normal.DotProduct(fromX)).GetNormal();
			AcGe.Vector3d toX = attachToPort.Direction.GetNormal().Negate();
			AcGe.Vector3d toZ = (toNormal - toX * toNormal.DotProduct(toX)).GetNormal();
			return AcGe.Matrix3d.AlignCoordinateSystem(port.Position, fromX, fromZ.CrossProduct(fromX), fromZ,
				attachToPort.Position, toX, toZ.CrossProduct(toX), toZ);
		}
	}
}
