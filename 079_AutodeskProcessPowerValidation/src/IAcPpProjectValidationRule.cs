/*
 * A rule evaluated once per run, before any drawing is visited.
 */
namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpProjectValidationRule : IAcPpValidationGuidItem
	{
		void Evaluate(IAcPpValidationDrawingManager drawings);

	}

}
