/*
 * Describes one basic AutoCAD object found by a primitive-category rule. The rule guid passed in
 * is the child category that matched. GroupRuleGuid points at the parent primitives rule, and
 * Details turns the error into rows for the report.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingErrorAcadPrimitive : DrawingError
    {
        public DrawingErrorAcadPrimitive(string ruleGuid, string drawingGuid) :
            base(
                LocalResources.IDS_TOP_BASEAUTOCAD,
                LocalResources.IDS_TOP_BASEAUTOCAD_HELPER,
                ruleGuid,
                drawingGuid)
        { 
            ActionFlags = 15;
            
            ActionHelperString = LocalResources.IDS_AcadPrimitive_ACTION_HELPER;
            // The error keeps the child rule guid it was built with, while this groups it under
            // the parent primitives rule.
            GroupRuleGuid = Rules.AcadPrimitives.Guid;
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // Each read builds a new two-row list: error type first, then object type. The
                // object row shows DisplayName, which this constructor never sets, so it carries
                // whatever the base class or a later caller gives it.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                // Error Type Detail
                ValidationDetail typeDetail = new ValidationDetail();
                typeDetail.Field = LocalResources.IDS_ERROR_TYPE;
                typeDetail.Value = LocalResources.IDS_TOP_BASEAUTOCAD;
                typeDetail.HelperString = LocalResources.IDS_TOP_BASEAUTOCAD_HELPER;
                details.AddLast(typeDetail);

                // Object Type Detail
                ValidationDetail objectDetail = new ValidationDetail();
                objectDetail.Field = LocalResources.IDS_OBJECT_TYPE;
                objectDetail.Value = DisplayName;
                objectDetail.HelperString = LocalResources.IDS_BASEAUTOCAD_TYPE_HELPER;
                details.AddLast(objectDetail);
                
                return details;
            }
        }
    }
}
