/*
 * Carries a set of row ids, a separate last row id and a Handled flag for a custom-view row
 * selection event.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDMCustomViewSelectRowsEventArgs :
			DataManagerEventArgs
	{
		private PnPRowIdArray m_rowids;
		private int m_lastid;
		private bool m_bHandled;

		public PnPDMCustomViewSelectRowsEventArgs(
			PnPDataManager dm,
			PnPRowIdArray  rowids,
			int rowid)
			: base(dm)
		{
			m_rowids = rowids;
			m_lastid = rowid;
			// Handled starts false and changes only when a receiver of the args sets it.
			m_bHandled = false;
		}

		public PnPRowIdArray RowIds
		{
			get {return m_rowids;}
		}

		public int LastRowId
		{
			get {return m_lastid;}
		}

		public bool Handled
		{
			get{ return m_bHandled;}
			set{ m_bHandled = value;}
		}
	}
}
