using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Drawings2d;

/// <summary>The box query's test (the other half of ModelQueryByBox in DwgQuery.cs).</summary>
internal partial class ModelQueryByBox
{
	/// <summary>
	/// Selects an entity whose extents, moved by its model file's transform, overlap the query box's
	/// extents; records it in the set to populate by its handle, file and transform.
	/// </summary>
	protected override void QueryEntity(Entity entity, ModelFile modelFile)
	{
		Extents3d extents = entity.GeometricExtents;
		extents.TransformBy(modelFile.Xform);
		Point3d min = extents.MinPoint, max = extents.MaxPoint;
		Point3d boxMin = m_boxExtents.MinPoint, boxMax = m_boxExtents.MaxPoint;
		double tolerance = Tolerance.Global.EqualPoint;
		if (max.X < boxMin.X - tolerance || min.X > boxMax.X + tolerance
			|| max.Y < boxMin.Y - tolerance || min.Y > boxMax.Y + tolerance
			|| max.Z < boxMin.Z - tolerance || min.Z > boxMax.Z + tolerance)
			return;
		MdObjectId mdObjectId = new MdObjectId();
		mdObjectId.DbHandle = entity.Handle.Value;
		mdObjectId.NonPrjDwg = modelFile.ModelFileName;
		mdObjectId.Xform = modelFile.Xform;
		m_setToPopulate.Add(ref mdObjectId);
	}
}
