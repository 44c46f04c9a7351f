using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// Clips a view's model geometry by a box: the ortho cube solid, or the box of a view definition (its layout
	/// width and height around its centre point, its clipping planes along the view direction).
	/// </summary>
	public interface IDwgSetClipper
	{
		/// <summary>
		/// True when the extents lie wholly inside the (inflated) clip box; 'overlap' tells whether they meet it at all.
		/// </summary>
		bool ExtentsOverlap(Extents3d extents, ref bool overlap);
	}

	public static class IDwgSetClipperFactory
	{
		extension(IDwgSetClipper)
		{
			public static IDwgSetClipper New(Solid3d solid, double clipInflateBy)
			{
				return new DwgSetClipper(solid, clipInflateBy);
			}

			public static IDwgSetClipper New(IDwgViewDef viewDef, double clipInflateBy)
			{
				return new DwgSetClipper(viewDef, clipInflateBy);
			}
		}
	}

	/// <summary>
	/// Generates a view's drawing: the edges of the model entities (lines, arcs, circles, solids) of the view's model
	/// files, clipped to the clip box and projected onto the view plane (x to the right, y up, origin at the view's
	/// centre point), turned by the viewport rotation plus the rotation and moved by the offset.
	/// </summary>
	public interface IDwgGenerator
	{
		/// <summary>The view's lines, in the view plane (z = 0), each tagged (xdata) with the view and its model object.</summary>
		List<Line> Generate();
	}

	public static class IDwgGeneratorFactory
	{
		extension(IDwgGenerator)
		{
			public static IDwgGenerator New(Autodesk.ProcessPower.ProjectManager.Project dwgProjectPart, IDwgSheetDef dwgSheetDef, string viewName,
				bool clipFlag, bool isOrthoUpdateCmd, IDwgSetClipper clipper, double viewportRotation, StringCollection frozenLayers,
				StringCollection offLayers, StringCollection unloadedXrefs, Vector3d offset, double rotation)
			{
				return new DwgGenerator(dwgSheetDef, viewName, clipFlag, clipper, viewportRotation + rotation, frozenLayers, offLayers, unloadedXrefs, offset);
			}
		}
	}

	internal class DwgSetClipper : IDwgSetClipper
	{
		internal Solid3d Box { get; }

		internal DwgSetClipper(Solid3d solid, double clipInflateBy)
		{
			// The box's corner with its three edges gives its axes and sizes.
			List<Point3d> points;
			using (Brep brep = new Brep(solid))
			{
				Point3d corner = brep.Vertices[0].Point;
				points = brep.Edges.Where(e => e.Vertex1.Point == corner || e.Vertex2.Point == corner)
					.Select(e => e.Vertex1.Point == corner ? e.Vertex2.Point : e.Vertex1.Point).Take(3).ToList();
				Vector3d a = points[0] - corner, b = points[1] - corner, c = points[2] - corner;
				Point3d center = corner + (a + b + c) / 2;
				double depth = c.Length;
				Box = MakeBox(center, a.GetNormal(), b.GetNormal(), a.Length, b.Length, depth, clipInflateBy);
			}
		}

		internal DwgSetClipper(IDwgViewDef viewDef, double clipInflateBy)
		{
			Vector3d zAxis = viewDef.ViewDirection.GetNormal();
			Vector3d yAxis = viewDef.UpVector.GetNormal();
			Vector3d xAxis = yAxis.CrossProduct(zAxis);
			double front = Math.Max(viewDef.FrontClip, viewDef.BackClip), back = Math.Min(viewDef.FrontClip, viewDef.BackClip);
			Point3d center = viewDef.CenterPoint + zAxis * ((front + back) / 2);
			Box = MakeBox(center, xAxis, yAxis, viewDef.ViewWidth, viewDef.ViewHeight, front - back, clipInflateBy);
		}

		private static Solid3d MakeBox(Point3d center, Vector3d xAxis, Vector3d yAxis, double length, double width, double height, double inflateBy)
		{
			Matrix3d transform = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
				center, xAxis, yAxis, xAxis.CrossProduct(yAxis));
			return PnPDwg2dSolidUtil.CreateBox(length + 2 * inflateBy, width + 2 * inflateBy, height + 2 * inflateBy, transform, false);
		}

		internal Extents3d BoxExtents
		{
			get
			{
				using (Brep brep = new Brep(Box))
				{
					Point3d first = brep.Vertices[0].Point;
					Extents3d extents = new Extents3d(first, first);
					foreach (Vertex vertex in brep.Vertices)
						extents.AddPoint(vertex.Point);
					return extents;
				}
			}
		}

		public bool ExtentsOverlap(Extents3d extents, ref bool overlap)
		{
			Extents3d box = BoxExtents;
			Point3d min = extents.MinPoint, max = extents.MaxPoint;
			overlap = !(max.X < box.MinPoint.X || min.X > box.MaxPoint.X || max.Y < box.MinPoint.Y || min.Y > box.MaxPoint.Y
				|| max.Z < box.MinPoint.Z || min.Z > box.MaxPoint.Z);
			return min.X >= box.MinPoint.X && min.Y >= box.MinPoint.Y && min.Z >= box.MinPoint.Z
				&& max.X <= box.MaxPoint.X && max.Y <= box.MaxPoint.Y && max.Z <= box.MaxPoint.Z;
		}

		/// <summary>The parts of the curve inside the box (lines and arcs; other curves are kept whole).</summary>
		internal List<Entity> Clip(Curve curve)
		{
			bool supported = false;
			List<Entity> clipped = PnPDwg2dSolidUtil.ClipConvertCurve(Box, curve, ref supported);
			return supported ? clipped : new List<Entity> { curve };
		}
	}

	internal class DwgGenerator : ModelQuery, IDwgGenerator
	{
		private const int ArcSegments = 16;
		private readonly IDwgViewDef m_viewDef;
		private readonly string m_viewName;
		private readonly bool m_clipFlag;
		private readonly DwgSetClipper m_clipper;
		private readonly Matrix3d m_toView;
		private readonly List<Line> m_lines = new List<Line>();

		internal DwgGenerator(IDwgSheetDef sheetDef, string viewName, bool clipFlag, IDwgSetClipper clipper, double rotation,
			StringCollection frozenLayers, StringCollection offLayers, StringCollection unloadedXrefs, Vector3d offset)
			: base(ModelFilesOf(FindView(sheetDef, viewName), unloadedXrefs))
		{
			m_viewDef = FindView(sheetDef, viewName);
			m_viewName = viewName;
			m_clipFlag = clipFlag;
			m_clipper = clipper as DwgSetClipper;
			FrozenLayers = frozenLayers;
			OffLayers = offLayers;
			Vector3d zAxis = m_viewDef.ViewDirection.GetNormal();
			Vector3d yAxis = m_viewDef.UpVector.GetNormal();
			Vector3d xAxis = yAxis.CrossProduct(zAxis);
			Matrix3d worldToView = Matrix3d.AlignCoordinateSystem(m_viewDef.CenterPoint, xAxis, yAxis, zAxis,
				Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
			m_toView = Matrix3d.Displacement(offset) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * worldToView;
		}

		private static IDwgViewDef FindView(IDwgSheetDef sheetDef, string viewName)
		{
			IDwgViewDef viewDef = sheetDef.DwgViewDefs.AsArray().FirstOrDefault(v => string.Equals(v.ViewName, viewName, StringComparison.OrdinalIgnoreCase));
			if (viewDef == null)
				throw new ArgumentException("No view " + viewName + " in sheet " + sheetDef.DwgName);
			return viewDef;
		}

		private static ModelFile[] ModelFilesOf(IDwgViewDef viewDef, StringCollection unloadedXrefs)
		{
			ModelFile[] files = viewDef.DwgQuery?.ModelFiles ?? new ModelFile[0];
			if (unloadedXrefs == null)
				return files;
			return files.Where(f => !unloadedXrefs.Contains(f.ModelFileName)).ToArray();
		}

		public List<Line> Generate()
		{
			m_lines.Clear();
			QueryModel();
			return m_lines;
		}

		protected override void QueryEntity(Entity entity, ModelFile modelFile)
		{
			MdObjectId modelId = new MdObjectId { DbHandle = entity.Handle.Value, NonPrjDwg = modelFile.ModelFileName, Xform = modelFile.Xform };
			foreach (Curve curve in Edges(entity))
			{
				curve.TransformBy(modelFile.Xform);
				IEnumerable<Entity> pieces = m_clipFlag && m_clipper != null ? m_clipper.Clip(curve) : new List<Entity> { curve };
				foreach (Curve piece in pieces.OfType<Curve>())
					AddProjected(piece, modelId);
			}
		}

		private static IEnumerable<Curve> Edges(Entity entity)
		{
			switch (entity)
			{
				case Line line:
					yield return new Line(line.StartPoint, line.EndPoint);
					break;
				case Arc arc:
					yield return new Arc(arc.Center, arc.Normal, arc.Radius, arc.StartAngle, arc.EndAngle);
					break;
				case Circle circle:
					yield return new Arc(circle.Center, circle.Normal, circle.Radius, 0, 2 * Math.PI);
					break;
				case Solid3d solid:
					using (Brep brep = new Brep(solid))
					{
						foreach (Edge edge in brep.Edges)
							yield return new Line(edge.Vertex1.Point, edge.Vertex2.Point);
					}
					break;
			}
		}

		/// <summary>A line as it is, an arc as chords; each put into the view plane, dropping what is seen end on.</summary>
		private void AddProjected(Curve curve, MdObjectId modelId)
		{
			List<Point3d> points = new List<Point3d>();
			if (curve is Arc arc)
			{
				double sweep = arc.EndAngle - arc.StartAngle;
				if (sweep <= 0)
					sweep += 2 * Math.PI;
				for (int i = 0; i <= ArcSegments; i++)
					points.Add(arc.GetPointAtParameter(arc.StartAngle + sweep * i / ArcSegments));
			}
			else
			{
				points.Add(curve.StartPoint);
				points.Add(curve.EndPoint);
			}
			for (int i = 1; i < points.Count; i++)
			{
				Point3d start = Flat(points[i - 1].TransformBy(m_toView)), end = Flat(points[i].TransformBy(m_toView));
				if (start.IsEqualTo(end))
					continue;
				if (m_lines.Any(l => (l.StartPoint.IsEqualTo(start) && l.EndPoint.IsEqualTo(end)) || (l.StartPoint.IsEqualTo(end) && l.EndPoint.IsEqualTo(start))))
					continue;
				Line line = new Line(start, end);
				line.XData = DwgView.RepData(m_viewName, modelId);
				m_lines.Add(line);
			}
		}

		private static Point3d Flat(Point3d point) => new Point3d(point.X, point.Y, 0);
	}
}
