/*
 * Event args holding a source array of ObjectIds and a settable result array that starts null.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerModifyEntitiesSetEventArgs : DataManagerEventArgs
	{
		private ObjectId[] m_objectIds;
		private ObjectId[] m_extObjectIds;

		public PnPDataManagerModifyEntitiesSetEventArgs(
			PnPDataManager dm,
			ObjectId[] objectIds)
			: base(dm)
		{
			// The caller's array is stored as given, not copied.
			m_objectIds = objectIds;
			m_extObjectIds = null;
		}

		public ObjectId[] SourceSet
		{
			get {return m_objectIds;}
		}
		
		public ObjectId[] ResultSet
		{
			get {return m_extObjectIds;}
			set {m_extObjectIds = value;}
		}
	}
}
