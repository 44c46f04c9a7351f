/*
 * Event args naming one row id and whether its highlight is on or off, plus a Handled flag that
 * starts false and is changed only by a receiver.
 */
namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDataManagerHighlightRowIdEventArgs : DataManagerEventArgs
	{
		private int m_rowid;
		private bool m_hightlight;
		private bool m_handled;

		public PnPDataManagerHighlightRowIdEventArgs(
			PnPDataManager dm,
			int rowid,
			bool light)
			: base(dm)
		{
			m_rowid = rowid;
			m_hightlight = light;
			m_handled = false;
		}

		public bool Highlight
		{
			get {return m_hightlight;}
		}
		
		public int RowId
		{
			get {return m_rowid;}
		}

		public bool Handled
		{
			get
			{
				return m_handled;
			}

			set
			{
				m_handled = value;
			}
		}
	}
}
