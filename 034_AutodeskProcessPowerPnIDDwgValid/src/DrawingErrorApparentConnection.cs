/*
 * Describes a P&ID asset that only appears to be connected. It is reported under the
 * fully-connected rule, offers a create-connection fix, and exposes a single error-type row for
 * the report's detail view.
 */
using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingErrorApparentConnection : DrawingError
    {
        public DrawingErrorApparentConnection(string drawingGuid) :
            base(LocalResources.IDS_CHILDREN_PID_APPARENTCONNECTIONS,
                 LocalResources.IDS_APPARENTCONNECTIONS_HELPER,
                 Rules.AssetsFullyConnected.Guid,
                 drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_ApparentConnection_ACTION_HELPER;
            // The display name uses the missing-connection text, while the details row below shows
            // the apparent-connections text, so the two labels differ on purpose.
            DisplayName = LocalResources.IDS_CHILDREN_PID_MISSINGCONNECTION;
            FixedActionDisplayString = LocalResources.IDS_CreateConnection_ACTION_DISPLAYNAME;
        }

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // A new single-row list is built on every read, so callers may change it without
                // touching later results.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                ValidationDetail detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_ERROR_TYPE;
                detail.Value = LocalResources.IDS_CHILDREN_PID_APPARENTCONNECTIONS;
                detail.HelperString = LocalResources.IDS_APPARENTCONNECTIONS_HELPER;
                details.AddLast(detail);

                return details;
            }
        }
    }
}
