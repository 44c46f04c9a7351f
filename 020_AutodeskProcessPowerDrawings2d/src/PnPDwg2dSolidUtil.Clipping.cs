using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Box topology, the box transform kept with the solid, and clipping of lines and arcs by a convex solid.
    /// </summary>
    public partial class PnPDwg2dSolidUtil
    {
        private const string TransformationAppName = "PnPDwg2dSolidTransform";

        /// <summary>
        /// True for a solid with the topology of a box: 8 vertices, 12 edges, 6 four-sided faces, and the three
        /// edges at each vertex perpendicular to each other.
        /// </summary>
        public static bool IsBox(Solid3d solid)
        {
            if (solid == null)
                return false;
            using (Brep brep = new Brep(solid))
            {
                if (brep.Vertices.Count != 8 || brep.Edges.Count != 12 || brep.Faces.Count != 6)
                    return false;
                if (brep.Faces.Any(face => face.Vertices.Count != 4))
                    return false;
                foreach (Vertex vertex in brep.Vertices)
                {
                    List<Vector3d> directions = brep.Edges
                        .Where(edge => edge.Vertex1 == vertex || edge.Vertex2 == vertex)
                        .Select(edge => (edge.Vertex1 == vertex ? edge.Vertex2 : edge.Vertex1).Point - vertex.Point)
                        .ToList();
                    if (directions.Count != 3)
                        return false;
                    if (!directions[0].IsPerpendicularTo(directions[1]) || !directions[1].IsPerpendicularTo(directions[2])
                        || !directions[0].IsPerpendicularTo(directions[2]))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the transform stored with the solid by SetTransformation; false when none is stored.
        /// </summary>
        public static bool GetTransformation(Solid3d solid, ref Matrix3d transform)
        {
            ResultBuffer data = solid?.GetXDataForApplication(TransformationAppName);
            if (data == null)
                return false;
            double[] values = data.AsArray().Skip(1).Select(value => (double)value.Value).ToArray();
            if (values.Length != 16)
                return false;
            transform = new Matrix3d(values);
            return true;
        }

        public static void SetTransformation(Solid3d solid, Matrix3d transform)
        {
            List<TypedValue> values = new List<TypedValue> { new TypedValue((int)DxfCode.ExtendedDataRegAppName, TransformationAppName) };
            values.AddRange(transform.ToArray().Select(value => new TypedValue((int)DxfCode.ExtendedDataReal, value)));
            solid.XData = new ResultBuffer(values.ToArray());
        }

        /// <summary>
        /// Face planes of a convex solid as (point on plane, outward normal).
        /// </summary>
        private static List<Tuple<Point3d, Vector3d>> GetFacePlanes(Solid3d solid)
        {
            List<Tuple<Point3d, Vector3d>> planes = new List<Tuple<Point3d, Vector3d>>();
            using (Brep brep = new Brep(solid))
            {
                foreach (Face face in brep.Faces)
                {
                    Point3d origin = face.Vertices[0].Point;
                    Vector3d normal = (face.Vertices[1].Point - origin).CrossProduct(face.Vertices[2].Point - origin);
                    if (!normal.IsZeroLength())
                        planes.Add(Tuple.Create(origin, normal.GetNormal()));
                }
            }
            return planes;
        }

        private static bool IsInside(List<Tuple<Point3d, Vector3d>> planes, Point3d point) =>
            planes.All(plane => (point - plane.Item1).DotProduct(plane.Item2) <= Tolerance.Global.EqualPoint);

        /// <summary>
        /// The part of the line inside the solid (one line, with the line's properties), or an empty list.
        /// </summary>
        private static List<Entity> ClipConvertLine(Solid3d solid, Line line)
        {
            List<Entity> result = new List<Entity>();
            Point3d start = line.StartPoint;
            Vector3d delta = line.EndPoint - start;
            double enter = 0.0, leave = 1.0;
            foreach (Tuple<Point3d, Vector3d> plane in GetFacePlanes(solid))
            {
                double distance = (start - plane.Item1).DotProduct(plane.Item2);
                double rate = delta.DotProduct(plane.Item2);
                if (Math.Abs(rate) < 1e-12)
                {
                    if (distance > Tolerance.Global.EqualPoint)
                        return result;
                    continue;
                }
                double t = -distance / rate;
                if (rate < 0)
                    enter = Math.Max(enter, t);
                else
                    leave = Math.Min(leave, t);
                if (enter > leave)
                    return result;
            }
            if ((leave - enter) * delta.Length <= Tolerance.Global.EqualPoint)
                return result;
            Line clipped = new Line(start + delta * enter, start + delta * leave);
            clipped.SetPropertiesFrom(line);
            result.Add(clipped);
            return result;
        }

        /// <summary>
        /// The pieces of the arc inside the solid, as arcs with the arc's properties; the sweep is sampled and each
        /// piece's ends are found by bisection.
        /// </summary>
        private static List<Entity> ClipConvertArc(Solid3d solid, Arc arc)
        {
            List<Entity> result = new List<Entity>();
            List<Tuple<Point3d, Vector3d>> planes = GetFacePlanes(solid);
            Func<double, bool> inside = angle => IsInside(planes, arc.GetPointAtParameter(angle));
            double startAngle = arc.StartParam, endAngle = arc.EndParam;
            const int samples = 720;
            double step = (endAngle - startAngle) / samples;

            double? pieceStart = inside(startAngle) ? startAngle : (double?)null;
            for (int i = 1; i <= samples; i++)
            {
                double previous = startAngle + step * (i - 1), current = i == samples ? endAngle : startAngle + step * i;
                bool nowInside = inside(current);
                if (pieceStart == null && nowInside)
                {
                    pieceStart = Boundary(inside, previous, current);
                }
                else if (pieceStart != null && !nowInside)
                {
                    AddArcPiece(result, arc, pieceStart.Value, Boundary(inside, current, previous));
                    pieceStart = null;
                }
            }
            if (pieceStart != null)
                AddArcPiece(result, arc, pieceStart.Value, endAngle);
            return result;
        }

        /// <summary>
        /// Bisects between an outside angle and an inside angle to the angle where the arc crosses the solid.
        /// </summary>
        private static double Boundary(Func<double, bool> inside, double outsideAngle, double insideAngle)
        {
            for (int i = 0; i < 50; i++)
            {
                double middle = (outsideAngle + insideAngle) / 2;
                if (inside(middle))
                    insideAngle = middle;
                else
                    outsideAngle = middle;
            }
            return insideAngle;
        }

        private static void AddArcPiece(List<Entity> result, Arc arc, double startAngle, double endAngle)
        {
            if ((endAngle - startAngle) * arc.Radius <= Tolerance.Global.EqualPoint)
                return;
            Arc piece = new Arc(arc.Center, arc.Normal, arc.Radius, startAngle, endAngle);
            piece.SetPropertiesFrom(arc);
            result.Add(piece);
        }
    }
}
