/*
 * Decides whether an object is a plant annotation, either as an annotation entity or as a block
 * reference to an annotation style's block. It also forces an annotation's graphics to redraw. The
 * style check reads the drawing's annotation styles dictionary through DictionaryUtils and
 * compares each style's block with the reference's block.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>Which objects are plant annotations, and redrawing them.</summary>
    public static class AnnotationUtils
    {
        public static bool IsAnnotation(ObjectId id)
        {
            // Null or invalid ids return false without opening a transaction.
            if (id.IsNull || !id.IsValid)
                return false;
            // The type test uses "is", so every kind derived from Annotation counts as one.
            using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
                return tr.GetObject(id, OpenMode.ForRead) is Annotation;
        }

        /// <summary>A block reference is an annotation when its block is an annotation style's block.</summary>
        public static bool IsAnnotation(BlockReference reference)
        {
            if (reference == null || reference.Database == null)
                return false;
            // Read mode keeps the dictionary from being created. A drawing without it gives the
            // null id and returns false.
            ObjectId stylesId = DictionaryUtils.GetAnnotationStylesDictionaryId(reference.Database, OpenMode.ForRead);
            if (stylesId.IsNull)
                return false;
            using (Transaction tr = reference.Database.TransactionManager.StartOpenCloseTransaction())
            {
                // The first style whose block is the reference's block decides the result.
                foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(stylesId, OpenMode.ForRead))
                    if (BlockOfStyle(entry.Value, tr) == reference.BlockTableRecord)
                        return true;
                return false;
            }
        }

        /// <summary>Redraws the annotation.</summary>
        public static void Refresh(ObjectId id)
        {
            // A full transaction is used because the object is opened for write, and the change is
            // kept only by the Commit below.
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                // Objects that are not entities are skipped, though the transaction still commits.
                if (tr.GetObject(id, OpenMode.ForWrite) is Entity entity)
                    entity.RecordGraphicsModified(true);
                tr.Commit();
            }
        }

        /// <summary>The block a style draws (kept by the style object's BlockTableRecord property); null when none.</summary>
        internal static ObjectId BlockOfStyle(ObjectId styleId, Transaction tr)
        {
            // Reflection is used because the style's concrete type is not fixed here.
            DBObject style = tr.GetObject(styleId, OpenMode.ForRead);
            object block = style.GetType().GetProperty("BlockTableRecord")?.GetValue(style, null);
            // A missing property, or a value that is not an ObjectId, gives the null id.
            return block is ObjectId id ? id : ObjectId.Null;
        }
    }
}
