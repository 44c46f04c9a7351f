/*
 * Hides a window for the lifetime of a using block: the constructor saves its visibility and sets
 * Hidden, and Dispose restores the saved value.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
	public class VisiblityLocker : IDisposable
	{
		#region Private Fields

		private System.Windows.Window lockee;
		private System.Windows.Visibility preVisibility;

		#endregion

		#region Constructor

		public VisiblityLocker(System.Windows.Window win)
		{
			lockee = win;
			preVisibility = lockee.Visibility;
			lockee.Visibility = System.Windows.Visibility.Hidden;
		}


		#endregion

		#region IDisposable Members

		/// <summary>
		/// Restores the saved value unconditionally, so any visibility set on the window inside the
		/// block is overwritten.
		/// </summary>
		public void Dispose()
		{
			lockee.Visibility = this.preVisibility;
		}

		#endregion
	}
}
