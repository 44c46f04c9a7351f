using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>
    /// An annotation of an ortho view's object: a reference of its annotation style's block placed at a base point
    /// (plus an offset on paper), linked by xdata (PnPOrthoAnno) to its style, the annotated object and the base.
    /// </summary>
    public class OrthoAnnotation
    {
        public const string Application = "PnPOrthoAnno";

        public OrthoAnnotation()
        {
        }

        /// <summary>The annotation of an existing block reference.</summary>
        public OrthoAnnotation(ObjectId annotationId)
        {
            ObjectId = annotationId;
            using (OpenCloseTransaction tr = annotationId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                ResultBuffer data = tr.GetObject(annotationId, OpenMode.ForRead).GetXDataForApplication(Application);
                TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                if (values.Length > 3)
                {
                    StyleId = HandleId(annotationId.Database, (string)values[1].Value);
                    AnnotatedId = HandleId(annotationId.Database, (string)values[2].Value);
                    BasePoint = (Point3d)values[3].Value;
                }
            }
        }

        public Vector3d CoordOffset { get; set; }
        public double CoordRotation { get; set; }
        public ObjectId ObjectId { get; private set; } = ObjectId.Null;
        public ObjectId StyleId { get; private set; } = ObjectId.Null;
        public ObjectId AnnotatedId { get; private set; } = ObjectId.Null;
        public Point3d BasePoint { get; private set; }

        /// <summary>Where the annotation sits from its base point on paper; setting it moves the annotation.</summary>
        public Point2d Offset
        {
            get
            {
                if (ObjectId.IsNull)
                    return Point2d.Origin;
                using (OpenCloseTransaction tr = ObjectId.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    Point3d position = ((BlockReference)tr.GetObject(ObjectId, OpenMode.ForRead)).Position;
                    return new Point2d(position.X - BasePoint.X, position.Y - BasePoint.Y);
                }
            }
            set
            {
                using (Transaction tr = ObjectId.Database.TransactionManager.StartTransaction())
                {
                    BlockReference reference = (BlockReference)tr.GetObject(ObjectId, OpenMode.ForWrite);
                    reference.Position = new Point3d(BasePoint.X + value.X, BasePoint.Y + value.Y, BasePoint.Z);
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Places the style's block at the base point in the space, rotated by the view's coordinate rotation; no
        /// annotation (ObjectId null) when the style draws no block.
        /// </summary>
        public void Create(Point3d basePt, ObjectId styleId, ObjectId annotatedId, ObjectId spaceId, bool bIsReference, bool bLeader)
        {
            Database db = spaceId.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId blockId = AnnotationUtils.BlockOfStyle(styleId, tr);
                if (blockId.IsNull)
                    return;
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForWrite);
                BlockReference reference = new BlockReference(basePt, blockId);
                reference.SetDatabaseDefaults(db);
                reference.Rotation = CoordRotation;
                ObjectId = space.AppendEntity(reference);
                tr.AddNewlyCreatedDBObject(reference, true);
                reference.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, Application),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, styleId.Handle.ToString()),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, annotatedId.Handle.ToString()),
                    new TypedValue((int)DxfCode.ExtendedDataXCoordinate, basePt));
                tr.Commit();
            }
            StyleId = styleId;
            AnnotatedId = annotatedId;
            BasePoint = basePt;
        }

        private static ObjectId HandleId(Database db, string handle)
        {
            return db.TryGetObjectId(new Handle(System.Convert.ToInt64(handle, 16)), out ObjectId id) ? id : ObjectId.Null;
        }
    }
}
