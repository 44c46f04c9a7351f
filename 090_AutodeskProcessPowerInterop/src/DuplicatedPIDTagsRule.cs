/*
 * Registers the duplicated P&ID tag check as a project rule. CreateRule gives the framework a new
 * instance, and the enabled flag is kept in the piping part settings keyed by the rule's Guid.
 */
using Autodesk.ProcessPower.Validation;
using DPWRuleSetup;
using System;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.DataLinks;
using RuleDefinitionsLib;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDDataLinks;
using Autodesk.ProcessPower.PnPDataLinks;

namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class DuplicatedPIDTagsRule : ProjectRule, IAcPpProjectValidationRule
    {
        static public AcPpValidationRule CreateRule()
        {
            return new DuplicatedPIDTagsRule();
        }

        public override bool GetEnabledFromCurrentProject()
        {
            return GetEnabledFromPipingPart(Guid);
        }

        /// <summary>
        /// Writes the flag under the same Guid that GetEnabledFromCurrentProject reads, so the two
        /// stay paired.
        /// </summary>
        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPipingPart(Guid, value);
        }
    }
}
