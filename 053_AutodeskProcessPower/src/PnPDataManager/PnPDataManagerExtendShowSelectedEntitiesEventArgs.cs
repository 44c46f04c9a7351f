/*
 * Entity-set args whose ResultSet starts as an empty array rather than the base's null.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerExtendShowSelectedEntitiesEventArgs :
			PnPDataManagerModifyEntitiesSetEventArgs
	{
		public PnPDataManagerExtendShowSelectedEntitiesEventArgs(
			PnPDataManager dm,
			ObjectId[] objIds)
			: base(dm,objIds)
		{
			ResultSet = new ObjectId[0];
		}
	}
}
