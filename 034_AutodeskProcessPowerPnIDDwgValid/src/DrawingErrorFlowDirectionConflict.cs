/*
 * Describes a conflict in flow direction, filed under the valid-flow-direction rule, with an
 * update-flow-direction fix. Its details view holds a single error-type row.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingErrorFlowDirectionConflict : DrawingError
    {
        public DrawingErrorFlowDirectionConflict(string drawingGuid) :
            base(LocalResources.IDS_CHILDREN_PID_FLOWDIRECTIONCONFLICTS,
                 LocalResources.IDS_CONFLICTS_FLOW_DIRECTION_HELPER,
                 Rules.ValidFlowDirection.Guid,
                 drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_FlowDirectionConflict_ACTION_HELPER;
            // The display name and the detail row's value use the same resource string.
            DisplayName = LocalResources.IDS_CHILDREN_PID_FLOWDIRECTIONCONFLICTS;
            FixedActionDisplayString = LocalResources.IDS_UpdateFlowDirection_ACTION_DISPLAYNAME;
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // A fresh list is built on every read, so changes made by the caller do not
                // persist.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                ValidationDetail detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_ERROR_TYPE;
                detail.Value = LocalResources.IDS_CHILDREN_PID_FLOWDIRECTIONCONFLICTS;
                detail.HelperString = LocalResources.IDS_CONFLICTS_FLOW_DIRECTION_HELPER;
                details.AddLast(detail);

                return details;
            }
        }
    }
}
