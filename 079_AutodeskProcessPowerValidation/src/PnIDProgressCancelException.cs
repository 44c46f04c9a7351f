using System;

namespace Autodesk.ProcessPower.Validation
{
	/// <summary>
	/// Thrown to cancel a run; drawing validation rethrows it, so the whole run stops.
	/// </summary>
	public class PnIDProgressCancelException : Exception
	{
		public PnIDProgressCancelException()
		{

		}

	}

}
