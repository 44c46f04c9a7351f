using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// One view of a drawing sheet: camera, clipping planes, layout on the sheet, ortho cube and
	/// scale, with the query that selects its model objects.
	/// </summary>
	public interface IDwgViewDef : IComparable
	{
		/// <summary>The camera, clipping planes and layout a new view is made with.</summary>
		public struct ViewParams
		{
			public Point3d m_eyePoint;
			public Vector3d m_viewDirection;
			public Vector3d m_upVector;
			public double m_frontClip;
			public double m_backClip;
			public double m_width;
			public double m_height;
			public Point3d m_centerPoint;
		}

		IDwgQuery DwgQuery { get; set; }

		bool SetOrientation(ref Point3d eyePoint, ref Vector3d viewDirection, ref Vector3d upVector);

		bool SetClippingPlanes(double frontClip, double backClip);

		bool SetLayout(double width, double height, ref Point3d centerPoint);

		string ViewName { get; set; }

		Point3d EyePoint { get; }

		Vector3d ViewDirection { get; }

		Vector3d UpVector { get; }

		double FrontClip { get; }

		double BackClip { get; }

		double ViewWidth { get; }

		double ViewHeight { get; }

		Point3d CenterPoint { get; }

		Point3d OCCenterPoint { get; set; }

		double OCHeight { get; set; }

		double OCWidth { get; set; }

		double OCLength { get; set; }

		Matrix3d HlrTrans { get; }

		double ViewScale { get; set; }

		string ViewType { get; set; }

		string ViewCreationTime { get; set; }

		void Erase();
	}

	/// <summary>The interface's factory, as Dwg2dDef calls it.</summary>
	public static class DwgViewDefFactory
	{
		extension(IDwgViewDef)
		{
			public static IDwgViewDef New(IDwgSheetDefs sheetDefs, string viewName, ref IDwgViewDef.ViewParams viewParams)
			{
				return new DwgViewDef((DwgSheetDefs)sheetDefs, viewName, ref viewParams);
			}
		}
	}
}
