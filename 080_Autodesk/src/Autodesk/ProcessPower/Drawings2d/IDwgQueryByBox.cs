using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>A query selecting the model objects inside a box.</summary>
	public interface IDwgQueryByBox : IDwgQuery
	{
		CoordinateSystem3d CoordinateSystem { get; set; }

		double XLength { get; set; }

		double YLength { get; set; }

		double ZLength { get; set; }

		uint SelectionMask { get; set; }
	}

	/// <summary>The interface's factory, as Dwg2dDef calls it.</summary>
	public static class DwgQueryByBoxFactory
	{
		extension(IDwgQueryByBox)
		{
			/// <summary>A new box query in the sheet definitions' database: a box from 'origin' along
			/// the two axes (their lengths are the box's lengths) and 'zLength' along their normal.</summary>
			public static IDwgQueryByBox New(IDwgSheetDefs sheetDefs, ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis, double zLength, uint selectionMask)
			{
				return new DwgQueryByBox((DwgSheetDefs)sheetDefs, ref origin, ref xAxis, ref yAxis, zLength, selectionMask);
			}
		}
	}
}
