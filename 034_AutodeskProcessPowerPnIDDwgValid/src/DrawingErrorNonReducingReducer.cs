/*
 * Describes one non-reducing reducer finding for a drawing: the constructor fills in the action
 * texts, and Details turns the error into a single row for display.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingErrorNonReducingReducer : DrawingError
    {
        /// <summary>
        /// Passes the non-reducing reducers rule's Guid and the given drawing guid to DrawingError.
        /// </summary>
        public DrawingErrorNonReducingReducer(string drawingGuid) :
            base(LocalResources.IDS_CHILDREN_PID_NONREDUCINGREDUCER, LocalResources.IDS_NONREDUCING_REDUCER_HELPER, Rules.NonReducingReducers.Guid, drawingGuid)
        {
            ActionHelperString = LocalResources.IDS_NonReducingReducer_ACTION_HELPER;
            DisplayName = "non-reducing reducer";
            FixedActionDisplayString = LocalResources.IDS_Resolve_ACTION_DISPLAYNAME;
        }

        #region ValidationError Member Implementations

        public override LinkedList<ValidationDetail> Details
        {
            get
            {
                // A fresh list is built on every read, so callers may change it without touching
                // the error; unlike the mismatch errors, it holds only the error-type row.
                LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

                ValidationDetail detail = new ValidationDetail();
                detail.Field = LocalResources.IDS_ERROR_TYPE;
                detail.Value = LocalResources.IDS_CHILDREN_PID_NONREDUCINGREDUCER;
                detail.HelperString = LocalResources.IDS_NONREDUCING_REDUCER_HELPER;
                details.AddLast(detail);

                return details;
            }
        }

        #endregion
    }
}
