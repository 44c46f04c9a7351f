/*
 * Creates the unmatched P&ID inline rule and keeps its enabled flag in the piping part settings
 * under the rule's Guid, with one method to read it and one to write it.
 */
using System;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDDwgValidation;

namespace Autodesk.ProcessPower.Interop
{
    public partial class UnmatchedPIDInlineRule : ProjectRule, IAcPpProjectValidationRule
    {
        public static AcPpValidationRule CreateRule()
        {
            return new UnmatchedPIDInlineRule();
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
