/*
 * A per-drawing rule; when the rule is enabled, its two flags decide whether the manager opens or
 * loads each drawing.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpDrawingValidationRule : IAcPpValidationGuidItem
	{
		void Evaluate(Database dwg);

		Boolean RequeriesOpenDrawing { get; }

		Boolean RequeriesLoadDatabase { get; }

	}

}
