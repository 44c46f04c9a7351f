/*
 * Fills an AcPpValidationSettings; AcPpValidationSettings.Read calls it.
 */
namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationSettingsReader
	{
		void ToSettings(AcPpValidationSettings settings);

	}

}
