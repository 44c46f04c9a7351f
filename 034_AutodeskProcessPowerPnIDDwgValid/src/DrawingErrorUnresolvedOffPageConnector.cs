/*
 * Describes an off-page connector that has not been resolved, reported under the off-page-resolved
 * rule with a resolve fix. Details returns one error-type row.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
	public sealed class DrawingErrorUnresolvedOffPageConnector : DrawingError
	{
		public DrawingErrorUnresolvedOffPageConnector(string drawingGuid) :
			base(LocalResources.IDS_CHILDREN_PID_UnresolvedOffPageConnectors,
				 LocalResources.IDS_UnresolvedOffPageConnectors_HELPER,
				 Rules.OffPageResolved.Guid,
				 drawingGuid)
		{
			ActionHelperString = LocalResources.IDS_UnresolvedOffPageConnector_ACTION_HELPER;
			// This literal display name is not localized.
			DisplayName = "OffpageConnector";
			FixedActionDisplayString = LocalResources.IDS_Resolve_ACTION_DISPLAYNAME;
		}

		public override LinkedList<ValidationDetail> Details
		{
			get
			{
				LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();

				ValidationDetail detail = new ValidationDetail();
				detail.Field = LocalResources.IDS_ERROR_TYPE;
				detail.Value = LocalResources.IDS_CHILDREN_PID_UnresolvedOffPageConnectors;
				detail.HelperString = LocalResources.IDS_UnresolvedOffPageConnectors_HELPER;
				details.AddLast(detail);
				
				return details;
			}
		}
	}
}
