// Stand-in for host API the P&ID line list (063) calls: the palette theme's popup background colour, the graphics
// device's background colour and a view's interactive mode (GraphicsSystem), the highlight styles (GraphicsInterface),
// splitting a curve at points, and the multiline entity (Mline) with its vertices.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        public System.Windows.Media.Color ColorControlPopupBackgroundColor => Pick(0xFF, 0x3B);
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum HighlightStyle { None, Glow, DashedAndThicken, Dashed, Thicken }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A multiline: its style and vertices (each appended segment adds its end vertex).</summary>
    public class Mline : Entity
    {
        private readonly System.Collections.Generic.List<Point3d> m_vertices = new System.Collections.Generic.List<Point3d>();

        public ObjectId Style { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => m_vertices.Count;

        public Point3d VertexAt(int index) => m_vertices[index];

        public void AppendSegment(Point3d newVertex) => m_vertices.Add(newVertex);

        public override Extents3d GeometricExtents
        {
            get
            {
                if (m_vertices.Count == 0)
                    throw new Runtime.Exception(ErrorStatus.InvalidExtents);
                double[] min = { double.MaxValue, double.MaxValue, double.MaxValue }, max = { double.MinValue, double.MinValue, double.MinValue };
                foreach (Point3d vertex in m_vertices)
                {
                    double[] xyz = { vertex.X, vertex.Y, vertex.Z };
                    for (int i = 0; i < 3; i++)
                    {
                        min[i] = System.Math.Min(min[i], xyz[i]);
                        max[i] = System.Math.Max(max[i], xyz[i]);
                    }
                }
                return new Extents3d(new Point3d(min[0], min[1], min[2]), new Point3d(max[0], max[1], max[2]));
            }
        }
    }
}
