/*
 * Computes a transform that attaches one port to another. When reference ports are given, it then
 * chooses between two orientations that differ by a half turn about the target port's direction.
 */
using System;
using Autodesk.ProcessPower.PnP3dObjects;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

#pragma warning disable 1591

namespace Autodesk.ProcessPower.PnP3dPipeRouting
{
	public partial class RoutingHelper
	{
		public static AcGe.Matrix3d CalculateAlignMatrix(Port port, Port referencePort, Port attachToPort, Port toReferencePort)
		{
			AcGe.Vector3d DNormal = CalculateNormal(port, referencePort);
			AcGe.Vector3d TNormal = CalculateNormal(attachToPort, toReferencePort);

			AcGe.Matrix3d tMat = CalculateAttachMatrix(port, DNormal, attachToPort, TNormal);

			// The reference position is first moved by tMat and then turned 180° about the attach
			// port's axis. The turn is kept only if it brings the reference point strictly closer
			// to toReferencePort, so a tie keeps tMat. PreMultiplyBy applies tMat first and the
			// half turn after it.
			if (referencePort != null && !referencePort.IsNull && toReferencePort != null && !toReferencePort.IsNull)
			{
				AcGe.Point3d refPos = referencePort.Position;
				refPos = refPos.TransformBy(tMat);

				AcGe.Point3d toRefPos = toReferencePort.Position;
				double dist = refPos.DistanceTo(toRefPos);

				AcGe.Point3d attachPos = attachToPort.Position;
				AcGe.Vector3d attachDir = attachToPort.Direction;

				AcGe.Matrix3d rotMat = AcGe.Matrix3d.Rotation(Math.PI, attachDir, attachPos);
				refPos = refPos.TransformBy(rotMat);

				AcGe.Point3d toRefPos2 = toReferencePort.Position;

				if (refPos.DistanceTo(toRefPos2) < dist)
					tMat = tMat.PreMultiplyBy(rotMat);
			}

			return tMat;
		}
	}
}
