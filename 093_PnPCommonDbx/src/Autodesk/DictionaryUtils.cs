using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>
    /// The plant dictionaries of a drawing, under the named objects dictionary's Autodesk_PNP: the graphical styles
    /// (PNP_STYLES) and the annotation styles (PNP_ANNOTATIONSTYLES). Asked for read, a missing dictionary gives the
    /// null id; asked for write, it is made.
    /// </summary>
    public static class DictionaryUtils
    {
        public const string RootDictionary = "Autodesk_PNP";
        public const string StylesDictionary = "PNP_STYLES";
        public const string AnnotationStylesDictionary = "PNP_ANNOTATIONSTYLES";

        public static ObjectId GetStylesDictionaryId(Database db, OpenMode mode)
        {
            return GetDictionaryId(db, StylesDictionary, mode);
        }

        public static ObjectId GetAnnotationStylesDictionaryId(Database db, OpenMode mode)
        {
            return GetDictionaryId(db, AnnotationStylesDictionary, mode);
        }

        private static ObjectId GetDictionaryId(Database db, string name, OpenMode mode)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId id = GetDictionaryId(tr, db.NamedObjectsDictionaryId, RootDictionary, mode);
                if (!id.IsNull)
                    id = GetDictionaryId(tr, id, name, mode);
                tr.Commit();
                return id;
            }
        }

        private static ObjectId GetDictionaryId(Transaction tr, ObjectId ownerId, string name, OpenMode mode)
        {
            DBDictionary owner = (DBDictionary)tr.GetObject(ownerId, OpenMode.ForRead);
            if (owner.Contains(name))
                return owner.GetAt(name);
            if (mode != OpenMode.ForWrite)
                return ObjectId.Null;
            owner.UpgradeOpen();
            var dictionary = new DBDictionary();
            ObjectId id = owner.SetAt(name, dictionary);
            tr.AddNewlyCreatedDBObject(dictionary, true);
            return id;
        }
    }
}
