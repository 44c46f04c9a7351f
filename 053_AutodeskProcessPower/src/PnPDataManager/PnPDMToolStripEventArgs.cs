/*
 * Event args for tool-strip events, whose CancelSystemHandling flag starts false and may be set by
 * a receiver.
 */
namespace Autodesk.ProcessPower.PnPDataManager
{
	public class PnPDMToolStripEventArgs : DataManagerEventArgs
	{
		private bool m_cancel;

		public PnPDMToolStripEventArgs(PnPDataManager dm)
				: base(dm)
		{
			m_cancel = false;
		}

		public bool CancelSystemHandling
		{
			get {return m_cancel;}
			set {m_cancel=value;}
		}
	}
}
