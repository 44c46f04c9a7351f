/*
 * Static entry points for the 2D drawing definitions. Each method passes its arguments unchanged
 * to a factory on DwgSheetDefs or on a view, configuration or box-query interface and returns that
 * result. The sheet definitions come from CreateSheetDefsInstance or CreateDatabaseSchema, and the
 * other factories take them as their first argument.
 */
using System.Runtime.CompilerServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	public class Dwg2dDef
	{
		public static IDwgSheetDefs CreateSheetDefsInstance(DataLinksManager dlm)
		{
			return DwgSheetDefs.CreateInstance(dlm);
		}
		public static IDwgSheetDefs CreateDatabaseSchema(DataLinksManager dlm)
		{
			return DwgSheetDefs.CreateDatabaseSchema(dlm);
		}
		public static IDwgViewDef NewViewDef(IDwgSheetDefs sheetDefs, string viewName, ref IDwgViewDef.ViewParams viewParams)
		{
			return IDwgViewDef.New(sheetDefs, viewName, ref viewParams);
		}
		public static IDwgViewConfiguration NewViewConfiguration(IDwgSheetDefs sheetDefs, string viewConfName)
		{
			return IDwgViewConfiguration.New(sheetDefs, viewConfName);
		}
		/// <summary>
		/// The box is given by an origin, two axis vectors and a depth along the third direction.
		/// The mask is passed through unread.
		/// </summary>
		public static IDwgQueryByBox NewQueryByBox(IDwgSheetDefs sheetDefs, ref Point3d origin, ref Vector3d xAxis, ref Vector3d yAxis, double zLength, uint selectionMask)
		{
			return IDwgQueryByBox.New(sheetDefs, ref origin, ref xAxis, ref yAxis, zLength, selectionMask);
		}
	}
}
