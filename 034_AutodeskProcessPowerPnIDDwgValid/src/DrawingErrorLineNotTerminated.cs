/*
 * Describes a line whose end is not terminated, reported under the lines-terminated rule with a
 * create-connection fix. Details returns one error-type row.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
	public sealed class DrawingErrorLineNotTerminated : DrawingError
	{
		public DrawingErrorLineNotTerminated(string drawingGuid) :
			base(LocalResources.IDS_CHILDREN_PID_NONTERMINATINGLINES,
				 LocalResources.IDS_NONTERMINATINGLINES_HELPER,
				 Rules.LinesTerminated.Guid,
				 drawingGuid)
		{
			// DisplayName is not assigned here, so it keeps whatever value the base class gives
			// it.
			ActionHelperString = LocalResources.IDS_LineNotTerminated_ACTION_HELPER;
			FixedActionDisplayString = LocalResources.IDS_CreateConnection_ACTION_DISPLAYNAME;
		}

		public override LinkedList<ValidationDetail> Details
		{
			get
			{
				LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

				ValidationDetail detail = new ValidationDetail();
				detail.Field = LocalResources.IDS_ERROR_TYPE;
				detail.Value = LocalResources.IDS_CHILDREN_PID_NONTERMINATINGLINES;
				detail.HelperString = LocalResources.IDS_NONTERMINATINGLINES_HELPER;
				details.AddLast(detail);

				return details;
			}
		}
	}
}
