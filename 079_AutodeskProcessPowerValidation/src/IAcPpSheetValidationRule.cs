/*
 * A rule the manager evaluates once for each layout of every drawing.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpSheetValidationRule : IAcPpValidationGuidItem
	{
		void Evaluate(BlockTableRecord sheet);

	}

}
