/*
 * Adds a settable name and description to an item keyed by Guid.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationNamedItem : IAcPpValidationGuidItem
	{
		String Description { get; set; }

		String Name { get; set; }

	}

}
