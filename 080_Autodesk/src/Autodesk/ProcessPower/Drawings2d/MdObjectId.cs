using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// Id of an object in a model drawing: the drawing (its id in the project part, or the file of a
	/// drawing outside the project), the object's handle, a sub-entity index and the drawing's
	/// transform into the view's model (the columns BusinessObject.CreateMdObjectIdSchema makes).
	/// </summary>
	public partial struct MdObjectId : IComparable<MdObjectId>
	{
		public int DbId;
		public long DbHandle;
		public int SubIndex;
		public string PrjName;
		public string NonPrjDwg;
		public Matrix3d Xform;

		/// <summary>No handle: the id names no object.</summary>
		public bool IsNull
		{
			get { return DbHandle == 0; }
		}

		/// <summary>Orders by drawing id, file, handle and sub-entity; 0 when both name the same object.</summary>
		public int CompareTo(MdObjectId other)
		{
			int result = DbId.CompareTo(other.DbId);
			if (result == 0)
				result = string.Compare(PrjName ?? string.Empty, other.PrjName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
			if (result == 0)
				result = string.Compare(NonPrjDwg ?? string.Empty, other.NonPrjDwg ?? string.Empty, StringComparison.OrdinalIgnoreCase);
			if (result == 0)
				result = DbHandle.CompareTo(other.DbHandle);
			if (result == 0)
				result = SubIndex.CompareTo(other.SubIndex);
			return result;
		}
	}
}
