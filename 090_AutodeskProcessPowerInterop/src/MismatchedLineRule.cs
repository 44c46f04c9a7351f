/*
 * Creates the mismatched-line rule and stores its enabled state in the piping part settings, keyed
 * by the rule's Guid, for both reading and writing.
 */
using System;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDDwgValidation;

namespace Autodesk.ProcessPower.Interop
{
    public partial class MismatchedLineRule : ProjectRule, IAcPpProjectValidationRule
    {
        public static AcPpValidationRule CreateRule()
        {
            return new MismatchedLineRule();
        }

        public override bool GetEnabledFromCurrentProject()
        {
            return base.GetEnabledFromPipingPart(Guid);
        }

        public override void SetEnabledToCurrentProject(bool value)
        {
            base.SetEnabledToPipingPart(Guid, value);
        }

    }
}
