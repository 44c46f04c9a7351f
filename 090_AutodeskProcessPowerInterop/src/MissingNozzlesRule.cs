/*
 * Exposes the missing-nozzles check as a project validation rule. CreateRule builds a new instance
 * for the framework, and the enabled state is kept in the piping part settings keyed by the rule's
 * Guid.
 */
using DPWRuleSetup;
using System;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataLinks;

using Autodesk.ProcessPower.PnIDDataLinks;
using Autodesk.ProcessPower.Validation;


namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class MissingNozzlesRule : ProjectRule, IAcPpProjectValidationRule
    {
        static public AcPpValidationRule CreateRule()
        {
            return new MissingNozzlesRule();
        }

        public override bool GetEnabledFromCurrentProject()
        {
            return GetEnabledFromPipingPart(Guid);
        }

        /// <summary>
        /// Persists the flag under the key that GetEnabledFromCurrentProject reads.
        /// </summary>
        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPipingPart(Guid, value);
        }
    }
}
