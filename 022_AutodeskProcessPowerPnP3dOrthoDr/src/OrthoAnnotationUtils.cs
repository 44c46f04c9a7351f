using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.PnPCommonDbx;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    /// <summary>The ortho annotations of a drawing: which objects are ones, their styles, leaders and redraw.</summary>
    internal static class OrthoAnnotationUtils
    {
        /// <summary>Whether the object is an ortho annotation (a block reference carrying the ortho annotation data).</summary>
        public static bool IsOrthoAnnotationType(ObjectId id)
        {
            if (id.IsNull || id.IsErased)
                return false;
            using (OpenCloseTransaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication(OrthoAnnotation.Application) != null;
        }

        /// <summary>Whether the annotation style labels BOM items: its block has an attribute whose tag starts with BOM.</summary>
        public static bool StyleContainsBOM(ObjectId styleId)
        {
            using (OpenCloseTransaction tr = styleId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                ObjectId blockId = InternalOrthoAnnoUtils.BlockOfStyle(tr.GetObject(styleId, OpenMode.ForRead));
                if (blockId.IsNull)
                    return false;
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition && definition.Tag.StartsWith("BOM", StringComparison.OrdinalIgnoreCase))
                        return true;
                return false;
            }
        }

        public static void RefreshAnnos(ObjectIdCollection ids)
        {
            foreach (ObjectId id in ids)
                if (IsOrthoAnnotationType(id))
                    AnnotationUtils.Refresh(id);
        }

        /// <summary>Redraws every ortho annotation of the drawing's spaces.</summary>
        public static void RefreshAnnos(Database db)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                BlockTable blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId blockId in blocks)
                {
                    BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                    if (block.IsLayout)
                        foreach (ObjectId id in block)
                            ids.Add(id);
                }
            }
            RefreshAnnos(ids);
        }

        /// <summary>Where an annotation of the entity goes by default: the centre of its extents.</summary>
        public static Point3d GetAnnotationDefaultBasePoint(Entity entity)
        {
            Extents3d extents = entity.GeometricExtents;
            return extents.MinPoint + (extents.MaxPoint - extents.MinPoint) / 2;
        }

        /// <summary>A leader from the start point to the end point, in the annotation's space, attached to it.</summary>
        public static void AddLeader(ObjectId annotationId, Point3d endPoint, Point3d startPoint)
        {
            Database db = annotationId.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity annotation = (Entity)tr.GetObject(annotationId, OpenMode.ForRead);
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(annotation.OwnerId, OpenMode.ForWrite);
                Leader leader = new Leader();
                leader.SetDatabaseDefaults(db);
                leader.AppendVertex(startPoint);
                leader.AppendVertex(endPoint);
                space.AppendEntity(leader);
                tr.AddNewlyCreatedDBObject(leader, true);
                leader.Annotation = annotationId;
                tr.Commit();
            }
        }
    }

    /// <summary>The state annotations are created with (sub id, BOM table type, model to paper transform) and style changes.</summary>
    internal static class InternalOrthoAnnoUtils
    {
        public static int CurrentSubId { get; private set; }
        public static int CurrentBOMType { get; private set; }
        public static Matrix3d CurrentModelToPaperXform { get; private set; } = Matrix3d.Identity;

        public static void SetCurrentSubId(int subId) => CurrentSubId = subId;
        public static void SetCurrentBOMType(int tableType) => CurrentBOMType = tableType;
        public static void SetCurrentModelToPaperXform(Matrix3d xform) => CurrentModelToPaperXform = xform;

        /// <summary>An ortho drawing: one that keeps a view list.</summary>
        public static bool IsOrthoDrawing(Database db) => Dwg2dDbx.IsDwg2dSheetDwg(db);

        /// <summary>Keeps the model to paper transform with the annotation (xdata PnPOrthoAnnoXform).</summary>
        public static void SetModelToPaperXform(Matrix3d xform, ObjectId annotationId)
        {
            using (Transaction tr = annotationId.Database.TransactionManager.StartTransaction())
            {
                DBObject annotation = tr.GetObject(annotationId, OpenMode.ForWrite);
                annotation.XData = new ResultBuffer(new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, "PnPOrthoAnnoXform") }
                    .Concat(xform.ToArray().Select(v => new TypedValue((int)DxfCode.ExtendedDataReal, v))).ToArray());
                tr.Commit();
            }
        }

        /// <summary>Draws the annotation with another style's block.</summary>
        public static void ReplaceAnnotationStyle(ObjectId annotationId, ObjectId styleId, bool keepAttributes)
        {
            using (Transaction tr = annotationId.Database.TransactionManager.StartTransaction())
            {
                ObjectId blockId = BlockOfStyle(tr.GetObject(styleId, OpenMode.ForRead));
                if (!blockId.IsNull && tr.GetObject(annotationId, OpenMode.ForWrite) is BlockReference reference)
                    reference.BlockTableRecord = blockId;
                tr.Commit();
            }
        }

        /// <summary>The block a style draws (the style object's BlockTableRecord); null when none.</summary>
        internal static ObjectId BlockOfStyle(DBObject style)
        {
            object block = style.GetType().GetProperty("BlockTableRecord")?.GetValue(style, null);
            return block is ObjectId id ? id : ObjectId.Null;
        }
    }

    /// <summary>Viewport helpers of the ortho drawing.</summary>
    internal static class PnPDwg2dUtil
    {
        /// <summary>The margin a view's viewport gets around its content: a tenth of the content's size.</summary>
        public static double ViewportPadding() => 0.1;

        /// <summary>From the viewport's model (view plane) coordinates to paper: about the view's target to the viewport's centre, scaled.</summary>
        public static Matrix3d ModelToPaperXForm(Viewport viewport)
        {
            return Matrix3d.Displacement(viewport.CenterPoint - Point3d.Origin)
                * Matrix3d.Scaling(viewport.CustomScale, Point3d.Origin)
                * Matrix3d.Displacement(Point3d.Origin - viewport.ViewTarget);
        }
    }

    /// <summary>
    /// A scope in which the ortho views' data are read once and kept (the view data are read from the drawing on
    /// each use here, so the scope holds nothing to drop).
    /// </summary>
    internal sealed class Dwg2dCacheView : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
