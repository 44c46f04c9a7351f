/*
 * Classifies a symbol's X direction and normal as one of the six world axis directions or
 * NotAligned, and compares two orientations by those categories alone.
 */
namespace Autodesk.ProcessPower.Iso.Factory
{
	using autocad = Autodesk.AutoCAD;
	using geom = Autodesk.AutoCAD.Geometry;
	using Autodesk.ProcessPower.Iso.Core;
	using Util = Autodesk.ProcessPower.Iso.Util;
	using Autodesk.ProcessPower.Iso.Core.Service;
	using Autodesk.ProcessPower.Iso.Data;

	public struct SymbolStatus
	{
		private VectorDir XDir;
		private VectorDir Norm;

		public SymbolStatus(geom.Vector3d xdir, geom.Vector3d norm)
		{
			XDir = VectorDir.NotAligned;
			Norm = VectorDir.NotAligned;

			XDir = GetVectorDir(xdir);
			Norm = GetVectorDir(norm);
		}

		public SymbolStatus(VectorDir x, VectorDir n)
		{
			XDir = x;
			Norm = n;
		}

		/// <summary>
		/// Only the categories are compared, so two different vectors that are both NotAligned
		/// count as equal.
		/// </summary>
		public bool Equals(SymbolStatus syms)
		{
			return XDir == syms.XDir && Norm == syms.Norm;
		}

		/// <summary>
		/// Tests +X, -X, +Y, -Y, +Z and -Z in that order and returns the first match. A zero-length
		/// vector, or one near no axis, gives NotAligned.
		/// </summary>
		public static VectorDir GetVectorDir(geom.Vector3d v)
		{
			if (v.IsZeroLength())
				return VectorDir.NotAligned;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.XAxis))
				return VectorDir.X;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.XAxis.Negate()))
				return VectorDir.NX;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.YAxis))
				return VectorDir.Y;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.YAxis.Negate()))
				return VectorDir.NY;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.ZAxis))
				return VectorDir.Z;

			if (Util.IsApproxCodirectionalTo(v, geom.Vector3d.ZAxis.Negate()))
				return VectorDir.NZ;

			return VectorDir.NotAligned;
		}
	}
}
