/*
 * Masks a leader or dimension where another entity crosses it, adding one wipeout square per
 * crossing point to the gapped entity's space and layer. Both public methods share one path, and
 * each call commits its own transaction. A call that finds nothing to mask returns before
 * committing, so the drawing is left unchanged.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// Breaks a line of the drawing where another crosses it: at each crossing (seen along the
    /// drawing's Z) a wipeout square masks the gapped entity, drawn above it and below the crossing
    /// one. The gap is twice the leader's arrow size, or the dimension's extension line offset.
    /// </summary>
    public static class GapGenerator
    {
        public static void CreateLeaderLineGap(ObjectId leaderId, ObjectId crossingId) => CreateGap(leaderId, crossingId);

        public static void CreateDimensionExtensionLineGap(ObjectId dimensionId, ObjectId crossingId) => CreateGap(dimensionId, crossingId);

        private static void CreateGap(ObjectId gappedId, ObjectId crossingId)
        {
            // Null ids, or an entity tested against itself, leave the drawing as it is.
            if (gappedId.IsNull || crossingId.IsNull || gappedId == crossingId)
                return;
            Database db = gappedId.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var gapped = (Entity)tr.GetObject(gappedId, OpenMode.ForRead);
                var crossing = (Entity)tr.GetObject(crossingId, OpenMode.ForRead);
                // This is half the square's side: an ArrowSize of 0.5 gives a 1 by 1 square, and a
                // Dimexo of 0.25 also gives a half of 0.5. Any other entity type gets 0, so no gap
                // is made.
                double half = gapped is MLeader leader ? leader.ArrowSize : gapped is Dimension dimension ? dimension.Dimexo * 2 : 0;
                if (half <= 0)
                    return;
                var points = new Point3dCollection();
                // Crossings are taken as projected along Z onto the XY plane, on the entities as
                // drawn, without extending either one.
                gapped.IntersectWith(crossing, Intersect.OnBothOperands, new Plane(Point3d.Origin, Vector3d.ZAxis), points, System.IntPtr.Zero, System.IntPtr.Zero);
                if (points.Count == 0)
                    return;

                var space = (BlockTableRecord)tr.GetObject(gapped.OwnerId, OpenMode.ForWrite);
                var order = (DrawOrderTable)tr.GetObject(space.DrawOrderTableId, OpenMode.ForWrite);
                foreach (Point3d p in points.Cast<Point3d>().ToList())
                {
                    // The frame closes by repeating its first corner.
                    var frame = new Point2dCollection(new[]
                    {
                        new Point2d(p.X - half, p.Y - half), new Point2d(p.X + half, p.Y - half),
                        new Point2d(p.X + half, p.Y + half), new Point2d(p.X - half, p.Y + half), new Point2d(p.X - half, p.Y - half),
                    });
                    var wipeout = new Wipeout();
                    wipeout.SetFrom(frame, Vector3d.ZAxis);
                    wipeout.LayerId = gapped.LayerId;
                    ObjectId id = space.AppendEntity(wipeout);
                    tr.AddNewlyCreatedDBObject(wipeout, true);
                    // The order matters: the wipeout is first moved above the gapped entity, then
                    // the crossing entity above the wipeout, so only the gapped line is hidden.
                    order.MoveAbove(new ObjectIdCollection(new[] { id }), gappedId);
                    order.MoveAbove(new ObjectIdCollection(new[] { crossingId }), id);
                }
                tr.Commit();
            }
        }
    }
}
