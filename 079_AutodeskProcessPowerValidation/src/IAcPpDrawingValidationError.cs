/*
 * An error tied to a drawing; AcPpValidationErrorCollection indexes these by DrawingGuid.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpDrawingValidationError :
		IAcPpValidationError,
		IAcPpValidationNamedItem,
		IAcPpValidationGuidItem
	{
		String DrawingGuid { get; }

	}

}
