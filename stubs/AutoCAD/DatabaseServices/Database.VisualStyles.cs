// Stand-in for the CAD host's Database.VisualStyleDictionaryId: the drawing's ACAD_VISUALSTYLE dictionary, kept in the
// named objects dictionary like the other host dictionaries.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        /// <summary>The ACAD_VISUALSTYLE dictionary, made in the named objects dictionary on first use.</summary>
        public ObjectId VisualStyleDictionaryId
        {
            get
            {
                var named = (DBDictionary)NamedObjectsDictionaryId.Object;
                if (named.Contains("ACAD_VISUALSTYLE")) return named.GetAt("ACAD_VISUALSTYLE");
                var styles = new DBDictionary();
                AddDBObject(styles, NamedObjectsDictionaryId);
                named.AddEntry("ACAD_VISUALSTYLE", styles.ObjectId);
                return styles.ObjectId;
            }
        }
    }
}
