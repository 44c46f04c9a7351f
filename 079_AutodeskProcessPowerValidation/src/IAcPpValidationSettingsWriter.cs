/*
 * Receives an AcPpValidationSettings to store; AcPpValidationSettings.Write calls it.
 */
namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationSettingsWriter
	{
		void FromSettings(AcPpValidationSettings settings);

	}

}
