/*
 * Row-id collection args built from the selected rows, adding nothing to
 * PnPDataManagerCollectRowIdsEventArgs beyond a distinct type.
 */
namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerHighlightRowIdsNeededEventArgs:
		PnPDataManagerCollectRowIdsEventArgs
	{
		public PnPDataManagerHighlightRowIdsNeededEventArgs(
			PnPDataManager dm,
			Autodesk.ProcessPower.DataObjects.PnPRowIdArray selectedRows)
			: base(dm, selectedRows)
		{
		}
	}
}
