using System;
using System.Globalization;
using System.IO;
using System.Linq;

using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// The ortho cube's box: its faces and their normals, its position and sizes, copies, and the orthocube
    /// library file (the box's sizes and transform as text).
    /// </summary>
    public partial class PnPDwg2dSolidUtil
    {
        /// <summary>The sub-entities of a type: faces are numbered from 1 in the solid's face order.</summary>
        public static SubentityId[] GetAllSubentities(Solid3d solid, SubentityType type)
        {
            using (Brep brep = new Brep(solid))
            {
                int count = type == SubentityType.Face ? brep.Faces.Count : type == SubentityType.Edge ? brep.Edges.Count : type == SubentityType.Vertex ? brep.Vertices.Count : 0;
                return Enumerable.Range(1, count).Select(i => new SubentityId(type, new IntPtr(i))).ToArray();
            }
        }

        /// <summary>The outward unit normal of a face (pointing away from the solid's centre).</summary>
        public static bool GetFaceNormal(Solid3d solid, SubentityId faceId, ref Vector3d normal)
        {
            using (Brep brep = new Brep(solid))
            {
                int index = faceId.IndexPtr.ToInt32() - 1;
                if (faceId.Type != SubentityType.Face || index < 0 || index >= brep.Faces.Count || brep.Faces[index].Vertices.Count < 3)
                    return false;
                Point3d[] points = brep.Faces[index].Vertices.Select(v => v.Point).ToArray();
                Vector3d n = (points[1] - points[0]).CrossProduct(points[2] - points[1]);
                if (n.IsZeroLength())
                    return false;
                Point3d centre = Centre(brep);
                if (n.DotProduct(points[0] - centre) < 0)
                    n = -n;
                normal = n.GetNormal();
                return true;
            }
        }

        /// <summary>
        /// A box's centre (position), its sizes along its own x, y, z and its transform (from a box of those sizes
        /// centred at the origin): the transform kept with the solid when there is one, else the box's edges.
        /// </summary>
        public static bool GetProperties(Solid3d box, ref Point3d position, ref double length, ref double width, ref double height, ref Matrix3d trans)
        {
            if (box == null || !IsBox(box))
                return false;
            using (Brep brep = new Brep(box))
            {
                Point3d corner = brep.Vertices[0].Point;
                Vector3d[] edges = brep.Edges.Where(e => e.Vertex1.Point == corner || e.Vertex2.Point == corner)
                    .Select(e => (e.Vertex1.Point == corner ? e.Vertex2.Point : e.Vertex1.Point) - corner).ToArray();
                Matrix3d stored = Matrix3d.Identity;
                if (GetTransformation(box, ref stored))
                {
                    Vector3d x = Vector3d.XAxis.TransformBy(stored).GetNormal(), y = Vector3d.YAxis.TransformBy(stored).GetNormal();
                    length = edges.Select(e => Math.Abs(e.DotProduct(x))).Max();
                    width = edges.Select(e => Math.Abs(e.DotProduct(y))).Max();
                    height = edges.Select(e => Math.Abs(e.DotProduct(x.CrossProduct(y)))).Max();
                    trans = stored;
                }
                else
                {
                    length = edges[0].Length;
                    width = edges[1].Length;
                    height = edges[2].Length;
                    Vector3d x = edges[0].GetNormal(), y = edges[1].GetNormal();
                    trans = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                        corner + (edges[0] + edges[1] + edges[2]) / 2, x, y, x.CrossProduct(y));
                }
                position = Centre(brep);
                return true;
            }
        }

        /// <summary>A new box like the given one (same sizes and place); with history, its transform is kept with it.</summary>
        public static Solid3d MakeSolidCopy(Solid3d solid, bool bWithHistory)
        {
            Point3d position = Point3d.Origin;
            double length = 0, width = 0, height = 0;
            Matrix3d trans = Matrix3d.Identity;
            if (!GetProperties(solid, ref position, ref length, ref width, ref height, ref trans))
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            return CreateBox(length, width, height, trans, bWithHistory);
        }

        /// <summary>
        /// Adds a jog to the box face picked at the point: not done on the host stand-in's polyhedral solids (no
        /// boolean operations), so the box stays as it is.
        /// </summary>
        public static bool AddJog(Solid3d solid, SubentityId faceId, Point3d pickPoint, Vector3d pickDirection, bool bWithHistory)
        {
            return false;
        }

        /// <summary>Writes the box (sizes, then its 16 transform values, one a line) to an orthocube library file.</summary>
        public static void SaveToFile(ObjectId boxId, string fileName)
        {
            using (OpenCloseTransaction tr = boxId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                Solid3d box = (Solid3d)tr.GetObject(boxId, OpenMode.ForRead);
                Point3d position = Point3d.Origin;
                double length = 0, width = 0, height = 0;
                Matrix3d trans = Matrix3d.Identity;
                if (!GetProperties(box, ref position, ref length, ref width, ref height, ref trans))
                    throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
                File.WriteAllLines(fileName, new[] { length, width, height }.Concat(trans.ToArray())
                    .Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
                tr.Commit();
            }
        }

        /// <summary>The box an orthocube library file holds (SaveToFile's form).</summary>
        public static Solid3d RestoreFromFile(string fileName)
        {
            double[] values = File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0)
                .Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray();
            if (values.Length != 19)
                throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
            return CreateBox(values[0], values[1], values[2], new Matrix3d(values.Skip(3).ToArray()), true);
        }

        private static Point3d Centre(Brep brep)
        {
            Point3d[] points = brep.Vertices.Select(v => v.Point).ToArray();
            return new Point3d(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
        }
    }
}
