/*
 * A rule the manager evaluates once for each entity of every layout.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpEntityValidationRule : IAcPpValidationGuidItem
	{
		void Evaluate(Entity entity);

	}

}
