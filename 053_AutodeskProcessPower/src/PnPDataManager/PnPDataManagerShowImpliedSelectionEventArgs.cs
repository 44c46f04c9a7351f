/*
 * Entity-set args whose ResultSet starts as a copy of the source ids.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerShowImpliedSelectionEventArgs :
			PnPDataManagerModifyEntitiesSetEventArgs
	{
		public PnPDataManagerShowImpliedSelectionEventArgs(
			PnPDataManager dm,
			ObjectId[] objIds)
			: base(dm,objIds)
		{
			// A null source gives an empty result. Three ids give a new three-element array, so
			// replacing ResultSet's elements leaves SourceSet alone.
			ObjectId[] IdArray = new ObjectId[ objIds != null ? objIds.Length : 0 ];
			if ( IdArray.Length > 0 )
			{
				for ( int i=0; i<objIds.Length; ++i )
				{
					IdArray[i] = objIds[i];
				}
			}
			ResultSet = IdArray;
		}
	}
}
