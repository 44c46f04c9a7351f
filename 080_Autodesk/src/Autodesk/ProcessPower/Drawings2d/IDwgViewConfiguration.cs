using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>A named view configuration: ortho view, lower left corner, extents and scale.</summary>
	public interface IDwgViewConfiguration : IComparable
	{
		string ViewConfigurationName { get; }

		string OrthoView { get; set; }

		Point3d LowerLeft { get; set; }

		double Length { get; set; }

		double Width { get; set; }

		double Height { get; set; }

		string Scale { get; set; }

		void Erase();
	}

	/// <summary>The interface's factory, as Dwg2dDef calls it.</summary>
	public static class DwgViewConfigurationFactory
	{
		extension(IDwgViewConfiguration)
		{
			public static IDwgViewConfiguration New(IDwgSheetDefs sheetDefs, string viewConfName)
			{
				return new DwgViewConfiguration((DwgSheetDefs)sheetDefs, viewConfName);
			}
		}
	}
}
