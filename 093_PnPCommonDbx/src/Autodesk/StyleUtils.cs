/*
 * Looks up styles by name and inspects the block of an annotation style. GetStyleIdFromName reads
 * from the working drawing's graphical or annotation styles dictionary. StyleContainsTag walks the
 * block that AnnotationUtils.BlockOfStyle finds for a style, looking for an attribute definition
 * tagged TAG.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>Styles of the working drawing by name, in its graphical (PNP_STYLES) or annotation styles dictionary.</summary>
    public static partial class StyleUtils
    {
        public static ObjectId GetStyleIdFromName(string name, bool bAnnotationStyle, bool bCreate)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null || string.IsNullOrEmpty(name))
                return ObjectId.Null;
            // bCreate only changes the open mode handed to the dictionary lookup; this method adds
            // no style itself, so an unknown name still gives ObjectId.Null.
            OpenMode mode = bCreate ? OpenMode.ForWrite : OpenMode.ForRead;
            ObjectId dictionaryId = bAnnotationStyle ? DictionaryUtils.GetAnnotationStylesDictionaryId(db, mode) : DictionaryUtils.GetStylesDictionaryId(db, mode);
            if (dictionaryId.IsNull)
                return ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var dictionary = (DBDictionary)tr.GetObject(dictionaryId, OpenMode.ForRead);
                return dictionary.Contains(name) ? dictionary.GetAt(name) : ObjectId.Null;
            }
        }

        /// <summary>Whether the annotation style's block shows the tag: an attribute definition with the tag "TAG".</summary>
        public static bool StyleContainsTag(ObjectId annotationStyleId)
        {
            using (Transaction tr = annotationStyleId.Database.TransactionManager.StartOpenCloseTransaction())
            {
                ObjectId blockId = AnnotationUtils.BlockOfStyle(annotationStyleId, tr);
                if (blockId.IsNull)
                    return false;
                // The tag is compared ignoring case, so "tag" counts too; the first match ends the
                // walk, and a block with only geometry gives false.
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
                    if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition definition && string.Equals(definition.Tag, "TAG", System.StringComparison.OrdinalIgnoreCase))
                        return true;
                return false;
            }
        }
    }
}
