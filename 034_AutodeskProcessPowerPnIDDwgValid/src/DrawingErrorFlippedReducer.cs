/*
 * Describes a reducer drawn in the wrong orientation, reported under the flipped-reducers rule
 * with a flip fix. Details returns one error-type row.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
	public sealed class DrawingErrorFlippedReducer : DrawingError
	{
		public DrawingErrorFlippedReducer(string drawingGuid) :
			base(LocalResources.IDS_CHILDREN_PID_FLIPPEDREDUCER,
				 LocalResources.IDS_FLIPPED_REDUCER_HELPER,
				 Rules.FlippedReducers.Guid,
				 drawingGuid)
		{
			ActionHelperString = LocalResources.IDS_FlippedReducer_ACTION_HELPER;
			// This literal is not localized, unlike the other strings set here.
			DisplayName = "flipped reducer";
			FixedActionDisplayString = LocalResources.IDS_Flip_ACTION_DISPLAYNAME;
		}

		public override LinkedList<ValidationDetail> Details
		{
			get
			{
				LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

				ValidationDetail detail = new ValidationDetail();
				detail.Field = LocalResources.IDS_ERROR_TYPE;
				detail.Value = LocalResources.IDS_CHILDREN_PID_FLIPPEDREDUCER;
				detail.HelperString = LocalResources.IDS_FLIPPED_REDUCER_HELPER;
				details.AddLast(detail);

				return details;
			}
		}
	}
}
