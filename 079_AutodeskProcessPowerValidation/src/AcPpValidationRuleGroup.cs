/*
 * A named group identified by Guid: Description, Guid and Name pass through to an
 * AcPpValidationNamedItem, with its non-empty checks. RuleGuids returns the group's own collection
 * of rule Guid strings, so edits made through it change the group.
 */
using System;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.Validation
{
	public sealed class AcPpValidationRuleGroup : IAcPpValidationGuidItem
	{
		AcPpValidationNamedItem named;
		AcPpValidationRuleGroup ruleGroups;
		StringCollection ruleGuids;

		public AcPpValidationRuleGroup()
		{
			named = new AcPpValidationNamedItem();
			ruleGroups = null;
			ruleGuids = new StringCollection();

		}

		public String Description
		{
			get { return named.Description; }
			set { named.Description = value; }

		}

		public String Guid
		{
			get { return named.Guid; }
			set { named.Guid = value; }

		}

		public String Name
		{
			get { return named.Name; }
			set { named.Name = value; }

		}

		public AcPpValidationRuleGroup RuleGroups
		{
			get { return ruleGroups; }

		}

		public StringCollection RuleGuids
		{
			get { return ruleGuids; }

		}

	}

}
