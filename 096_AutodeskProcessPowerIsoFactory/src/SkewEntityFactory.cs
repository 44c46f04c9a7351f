/*
 * Turns a Skew component into model-space entities: outline lines through its vertex points and,
 * for three points that are not collinear, a hatch lying in their plane. AsEntities returns null
 * rather than an empty list when the component is no skew or has fewer than two vertices.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Factory
{
    /// <summary>
    /// Draws a skew in model space (the 3D output): the outline through its vertices and, for a
    /// triangle, its hatch with the skew's pattern, scale and colour.
    /// </summary>
    public class SkewEntityFactory : BaseEntityFactory
    {
        public SkewEntityFactory(Controller controller)
            : base(controller)
        {
        }

        [ComponentType(typeof(Skew))]
        public override void ApplyEntitySettings(Component component, IEnumerable<DrawingEntity> entities)
        {
            ApplyComponentSettings(component, entities);
        }

        [ComponentType(typeof(Skew))]
        public override IEnumerable<DrawingEntity> AsEntities(Component component)
        {
            var skew = component as Skew;
            if (skew == null || skew.Vertices == null || skew.Vertices.Count < 2)
                return null;

            List<Point3d> points = skew.Vertices.Select(v => v.Point).ToList();
            var entities = new List<DrawingEntity>();
            for (int i = 0; i < points.Count; i++)
            {
                Point3d next = points[(i + 1) % points.Count];
                // With three or more points, the modulo index closes the outline back to the start
                // (3 points: 0→1, 1→2, 2→0); two points give one line, since a closing segment
                // would retrace it.
                if (points.Count > 2 || i == 0)
                    entities.Add(new ModelEntity(component, new Line(points[i], next)));
            }

            if (points.Count == 3)
            {
                // The cross product of two edges is the triangle's normal; a zero normal means the
                // points are collinear, so no hatch is made.
                Vector3d normal = (points[1] - points[0]).CrossProduct(points[2] - points[0]);
                if (!normal.IsZeroLength())
                {
                    var hatch = new Hatch { Normal = normal.GetNormal() };
                    // A hatch loop is 2D in the hatch's own plane, so each point is moved into it;
                    // coplanar points share one local Z, which becomes the elevation.
                    Matrix3d toPlane = hatch.Ecs.Inverse();
                    var loop = new HatchLoop(HatchLoopTypes.Polyline);
                    foreach (Point3d p in points.Concat(new[] { points[0] }))
                    {
                        Point3d local = p.TransformBy(toPlane);
                        loop.Polyline.Add(new BulgeVertex(new Point2d(local.X, local.Y), 0));
                        hatch.Elevation = local.Z;
                    }
                    // A missing pattern name falls back to LINE, and a zero or negative scale
                    // falls back to 1.
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, string.IsNullOrEmpty(skew.HatchPatternName) ? "LINE" : skew.HatchPatternName);
                    hatch.PatternScale = skew.HatchPatternScale <= 0 ? 1 : skew.HatchPatternScale;
                    hatch.ColorIndex = skew.HatchColorIndex;
                    hatch.AppendLoop(loop);
                    hatch.EvaluateHatch(true);
                    entities.Add(new ModelEntity(component, hatch));
                }
            }
            return entities;
        }
    }
}
