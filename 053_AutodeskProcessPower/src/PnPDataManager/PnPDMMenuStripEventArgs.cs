/*
 * Event args for menu-strip events that carry only the data manager.
 */
namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDMMenuStripEventArgs : DataManagerEventArgs
	{
		public PnPDMMenuStripEventArgs(PnPDataManager dm)
			: base(dm)
		{
		}
	}
}
