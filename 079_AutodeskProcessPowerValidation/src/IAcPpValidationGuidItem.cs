/*
 * The single member AcPpValidationGuidCollection uses to key and compare items.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationGuidItem
	{
		String Guid { get; }

	}

}
