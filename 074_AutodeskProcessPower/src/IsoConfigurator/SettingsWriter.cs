/*
 * Passes each interview settings group's chosen InterviewOption to a matching ConfiguratorUtils
 * write call, adding a style name, theme or unit type where that group needs one. The class holds
 * no state, so its methods can be called in any order.
 */
using Autodesk.ProcessPower.PnP3dIsoUI;

namespace Autodesk.ProcessPower.IsoConfigurator
{
	public class SettingsWriter
	{
		public SettingsWriter()
		{
		}

		public void WriteSettingsForTitleBlockGroup(string strStyleName, InterviewOption option)
		{
			ConfiguratorUtils.ResetTitleBlock(strStyleName, option);
		}

		public void WriteSettingsForTextGroup(string strStyleName, InterviewOption option, UnitType unitType)
		{
			ConfiguratorUtils.WriteDimensionTextHeight(strStyleName, option, unitType);
			ConfiguratorUtils.WriteSymbolScale(option);
			ConfiguratorUtils.WriteAnnotationTextScale(option);	
		}

		public void WriteSettingsForRibbonPlaneGroup(InterviewOption option)
		{
			ConfiguratorUtils.WriteRibbonPlaneSettings(option);
		}

		public void WriteSettingsForAnnotationGroup(string strStyleName, InterviewOption option)
		{
			ConfiguratorUtils.WriteAnnotationSettings(strStyleName, option);
		}

		public void WriteSettingsForDimensionGroup(string strTheme, InterviewOption option)
		{
			// The theme comes after the option here, the reverse of this method's parameter order.
			ConfiguratorUtils.WriteDimensionSettings(option,strTheme);
		}

		private const string TitleBlockName = "Title Block";
	}
}
