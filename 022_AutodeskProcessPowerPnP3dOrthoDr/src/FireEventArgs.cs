/*
 * Carries the zero-based index of the clicked header icon button.
 */
using System;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
	public class FireEventArgs: System.EventArgs
	{
		public int		index;
	
		public FireEventArgs(int index)
		{
			this.index = index;
		}
	}
}
