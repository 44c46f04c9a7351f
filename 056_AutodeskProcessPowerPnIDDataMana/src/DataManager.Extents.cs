using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataManager;

namespace Autodesk.ProcessPower.PnIdDataManager
{
    // Members DataManager.cs calls that the part did not hold.
    public partial class DataManager
    {
        /// <summary>
        /// Extents of a line group row, which has no entity of its own: those of its lines' segments. Other rows are
        /// left to the data manager's own extents.
        /// </summary>
        private void DataManager_ExtentsNeeded(object sender, DataManagerGeometricExtentsEventArgs args)
        {
            DataLinksManager dlm = GetCurrentDMLinksMananger(args.DataManager);
            if (dlm == null)
                return;

            PnPRowIdArray lineRowIds;
            if (IsKindOf(dlm, args.RowId, ClassTypeEnum.PIPELINEGROUP))
                lineRowIds = dlm.GetRelatedRowIds("PipeLineGroupRelationship", "PipeLineGroup", args.RowId, "PipeLine");
            else if (IsKindOf(dlm, args.RowId, ClassTypeEnum.SIGNALLINEGROUP))
                lineRowIds = dlm.GetRelatedRowIds("SignalLineGroupRelationship", "SignalLineGroup", args.RowId, "SignalLine");
            else
                return;

            Extents3d extents = new Extents3d();
            bool found = false;
            foreach (int lineRowId in lineRowIds)
            {
                foreach (PpObjectId ppId in dlm.FindAcPpObjectIds(lineRowId))
                {
                    ObjectId id = dlm.MakeAcDbObjectId(ppId);
                    if (id.IsNull)
                        continue;
                    using (Entity ent = id.GetObject(OpenMode.ForRead) as Entity)
                    {
                        if (ent == null)
                            continue;
                        if (found)
                            extents.AddExtents(ent.GeometricExtents);
                        else
                            extents = ent.GeometricExtents;
                        found = true;
                    }
                }
            }
            if (found)
                args.Extents = extents;
        }

        /// <summary>
        /// False for an annotation, whose tag is not edited on its own; true for the objects whose tag the tag dialog
        /// edits.
        /// </summary>
        private bool isNoTagComponent(ObjectId id)
        {
            using (DBObject obj = id.GetObject(OpenMode.ForRead))
                return !(obj is Autodesk.ProcessPower.PnPCommonDbx.Annotation);
        }
    }
}
