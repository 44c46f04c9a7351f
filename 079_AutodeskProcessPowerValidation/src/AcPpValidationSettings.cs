/*
 * Holds the enabled rule Guids and the rule groups; the manager reads EnabledRuleGuids afresh for
 * each run. Read lets a reader fill this object and Write hands it to a writer, so the storage
 * format is kept outside this class.
 */
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationSettings
	{
		StringCollection enabledGuids;
		AcPpValidationGuidCollection<AcPpValidationRuleGroup> ruleGroups;

		public AcPpValidationSettings()
		{
			enabledGuids = new StringCollection();
			ruleGroups = new AcPpValidationGuidCollection<AcPpValidationRuleGroup>();

		}

		public StringCollection EnabledRuleGuids
		{
			get { return enabledGuids; }

		}

		public AcPpValidationGuidCollection<AcPpValidationRuleGroup> RuleGroups
		{
			get { return ruleGroups; }

		}

		public void Read(IAcPpValidationSettingsReader settingsReader)
		{
			settingsReader.ToSettings(this);

		}

		public void Write(IAcPpValidationSettingsWriter settingsWriter)
		{
			settingsWriter.FromSettings(this);

		}

	}

}
