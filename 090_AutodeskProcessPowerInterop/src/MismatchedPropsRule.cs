/*
 * Creates the mismatched-properties rule and keeps its enabled flag in the piping part settings
 * under the rule's Guid, with one method to read it and one to write it.
 */
using System;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDDwgValidation;

namespace Autodesk.ProcessPower.Interop
{
    public partial class MismatchedPropsRule : ProjectRule, IAcPpProjectValidationRule
    {
        public static AcPpValidationRule CreateRule()
        {
            return new MismatchedPropsRule();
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
