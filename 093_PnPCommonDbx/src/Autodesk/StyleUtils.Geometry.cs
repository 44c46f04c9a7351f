using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    public static partial class StyleUtils
    {
        /// <summary>
        /// Whether the annotation style draws geometry of its own: its block holds an entity other than attribute
        /// definitions (the class and links name the object the style is for; a style's block is the same for all).
        /// </summary>
        public static bool StyleContainsGeometry(ObjectId annotationStyleId, string className, DataLinksManager dataLinksManager)
        {
            if (annotationStyleId.IsNull)
                return false;
            using (Transaction tr = annotationStyleId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                ObjectId blockId = AnnotationUtils.BlockOfStyle(annotationStyleId, tr);
                if (blockId.IsNull)
                    return false;
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForRead) is Entity entity && !(entity is AttributeDefinition))
                        return true;
                return false;
            }
        }
    }
}
