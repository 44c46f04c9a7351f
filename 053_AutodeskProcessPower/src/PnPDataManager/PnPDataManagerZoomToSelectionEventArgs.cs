/*
 * Row-id collection args built from the selected rows, a separate type with the same data as
 * PnPDataManagerCollectRowIdsEventArgs.
 */
namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerZoomToSelectionEventArgs:
			PnPDataManagerCollectRowIdsEventArgs
	{
		public PnPDataManagerZoomToSelectionEventArgs(
			PnPDataManager dm,
			Autodesk.ProcessPower.DataObjects.PnPRowIdArray selectedRows)
			: base(dm, selectedRows)
		{
		}
	}
}
