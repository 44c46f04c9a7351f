/*
 * Exposes the excess-nozzles check as a project validation rule. CreateRule creates it, and its
 * on/off state lives in the piping part settings under the rule's Guid.
 */
using DPWRuleSetup;
using System;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.ValidationRules;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataLinks;

using Autodesk.ProcessPower.PnIDDataLinks;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.Interop
{
    [ComVisible(true)]
    public partial class ExcessNozzlesRule : ProjectRule, IAcPpProjectValidationRule
    {
        static public AcPpValidationRule CreateRule()
        {
            return new ExcessNozzlesRule();
        }

        /// <summary>
        /// Reads the flag that SetEnabledToCurrentProject writes; both use the same Guid key.
        /// </summary>
        public override bool GetEnabledFromCurrentProject()
        {
            return GetEnabledFromPipingPart(Guid);
        }

        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPipingPart(Guid, value);
        }
    }
}
