/*
 * Wraps an AutoCAD entity as a 3D symbol definition under one fixed name, and hands back the
 * entity given to the constructor as its geometry.
 */
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d;

internal class PipeInsulationSymbol3d : ISymbol3dDef
{
	protected Autodesk.AutoCAD.DatabaseServices.Entity entity;

	public PipeInsulationSymbol3d(Autodesk.AutoCAD.DatabaseServices.Entity ent)
	{
		this.entity = ent;
	}

	public virtual string Name
	{
		get
		{
			return "PipeInsulationSymbol";
		}
	}

	public virtual Autodesk.AutoCAD.DatabaseServices.Entity Geometry
	{
		get
		{
			// Returns the stored reference itself, so a null entity passed to the constructor
			// comes back as null.
			return this.entity;
		}
	}
}
