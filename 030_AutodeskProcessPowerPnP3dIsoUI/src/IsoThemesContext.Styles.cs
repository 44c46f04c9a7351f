using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public partial class IsoThemesContext
    {
        /// <summary>
        /// The dimension, table and text styles and the layers of the current drawing, for the theme settings to pick from
        /// (read anew on each call: 074's themes dialog calls it again).
        /// </summary>
        public void GetStylesNames()
        {
            Database db = Application.DocumentManager.MdiActiveDocument?.Database;
            if (db == null)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                AddNames(tr, db.DimStyleTableId, DimensionStyles);
                AddNames(tr, db.TextStyleTableId, TextStyles);
                AddNames(tr, db.LayerTableId, LayerNames);
                AddEntries(tr, db.TableStyleDictionaryId, TableStyles);
                tr.Commit();
            }
        }

        private static void AddNames(Transaction tr, ObjectId tableId, StringCollection names)
        {
            names.Clear();
            if (tableId.IsNull)
                return;
            foreach (ObjectId id in (SymbolTable)tr.GetObject(tableId, OpenMode.ForRead))
                names.Add(((SymbolTableRecord)tr.GetObject(id, OpenMode.ForRead)).Name);
        }

        private static void AddEntries(Transaction tr, ObjectId dictionaryId, StringCollection names)
        {
            names.Clear();
            if (dictionaryId.IsNull)
                return;
            foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(dictionaryId, OpenMode.ForRead))
                names.Add(entry.Key);
        }
    }
}
