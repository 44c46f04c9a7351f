/*
 * Highlights or unhighlights, in each open drawing that DLManager resolves, the entities linked to
 * one data row; links whose drawing is not found or whose object is erased are skipped.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.DataGrid
{
    public partial class PnPDataGridViewControl
    {
        /// <summary>Highlights (or ends the highlight of) the entities linked to the row in the drawings that are open.</summary>
        private void Light(int rowId, bool bHighlight)
        {
            foreach (PpObjectId id in DLManager.FindAcPpObjectIds(rowId))
            {
                Database db = DLManager.GetDrawing(id);
                // A missing drawing becomes ObjectId.Null, so the single check below skips both an
                // unknown drawing and a null or erased object.
                ObjectId oid = db == null ? ObjectId.Null : DLManager.MakeAcDbObjectId(id);
                if (oid.IsNull || oid.IsErased)
                    continue;
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // Linked objects that are not entities are left untouched.
                    Entity ent = tr.GetObject(oid, OpenMode.ForRead) as Entity;
                    if (ent != null && bHighlight)
                        ent.Highlight();
                    else if (ent != null)
                        ent.Unhighlight();
                    tr.Commit();
                }
            }
        }
    }
}
