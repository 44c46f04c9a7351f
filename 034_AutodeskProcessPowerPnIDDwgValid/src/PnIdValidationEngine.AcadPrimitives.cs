using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// The base AutoCAD objects search (DrawingRuleAcadPrimitives): plain host entities in model space that no
    /// project row is linked to, i.e. drawn but never classified as P&amp;ID objects.
    /// </summary>
    partial class PnIdValidationEngine
    {
        /// <summary>
        /// One pass over model space. Lines, polylines, circles, texts (annotations) and block references are
        /// reported under their own child rule when it is on, else under the all-entities rule when that is on.
        /// </summary>
        internal void searchForAcadPrimitives(bool bAllEntities, bool bLines, bool bPolylines, bool bCircles, bool bAnnotations, bool bBlocks)
        {
            DataLinksManager DLM = GetDataLinksManager();
            using (Transaction trans = m_oDatabase.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(m_oDatabase.BlockTableId, OpenMode.ForRead);
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId id in btr)
                {
                    DrawingRuleItemNotify(String.Empty);

                    Entity ent = trans.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent == null)
                        continue;

                    string ruleGuid = AcadPrimitiveRuleGuid(ent.GetType(), bLines, bPolylines, bCircles, bAnnotations, bBlocks);
                    if (ruleGuid == null && bAllEntities && AcadPrimitiveRuleGuid(ent.GetType(), true, true, true, true, true) != null)
                        ruleGuid = Rules.AcadAllEntities.Guid;
                    if (ruleGuid == null)
                        continue;

                    PpObjectId ppId = DLM.MakeAcPpObjectId(id);
                    if (DLM.FindAcPpRowId(ppId) > 0)
                        continue;

                    DrawingErrorAcadPrimitive derror = new DrawingErrorAcadPrimitive(ruleGuid, GetDrawingGuid());
                    derror.DisplayName = Autodesk.ProcessPower.PnIDObjects.Utils.GetEntityDisplayName(ent);
                    derror.ObjectId = ppId;
                    ErrorsAdd(derror);
                }
            }
        }

        /// <summary>The child rule of a plain host entity type whose flag is on; null for other types (P&amp;ID objects included).</summary>
        private static string AcadPrimitiveRuleGuid(Type type, bool bLines, bool bPolylines, bool bCircles, bool bAnnotations, bool bBlocks)
        {
            if (type == typeof(Line))
                return bLines ? Rules.AcadLines.Guid : null;
            if (type == typeof(Polyline))
                return bPolylines ? Rules.AcadPolylines.Guid : null;
            if (type == typeof(Circle))
                return bCircles ? Rules.AcadCircles.Guid : null;
            if (type == typeof(DBText) || type == typeof(MText))
                return bAnnotations ? Rules.AcadAnnotations.Guid : null;
            if (type == typeof(BlockReference))
                return bBlocks ? Rules.AcadBlocks.Guid : null;
            return null;
        }
    }
}
