/*
 * An error carrying the Guid of a rule and the Guid of a rule group.
 */
using System;

namespace Autodesk.ProcessPower.Validation
{
	public interface IAcPpValidationError : IAcPpValidationNamedItem, IAcPpValidationGuidItem
	{
		String GroupRuleGuid { get; set; }

		String RuleGuid { get; set; }

	}

}
