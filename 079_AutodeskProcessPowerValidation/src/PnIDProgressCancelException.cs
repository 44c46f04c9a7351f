using System;

namespace Autodesk.ProcessPower.Validation
{
	/// <summary>
	/// Thrown to cancel a run; drawing validation rethrows it instead of swallowing it like other
	/// errors.
	/// </summary>
	public class PnIDProgressCancelException : Exception
	{
		public PnIDProgressCancelException()
		{

		}

	}

}
