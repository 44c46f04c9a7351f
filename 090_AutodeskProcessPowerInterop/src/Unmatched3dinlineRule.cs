/*
 * Creates the unmatched 3D inline rule; its enabled state is read from and written to the piping
 * part settings under the rule's Guid.
 */
using System;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDDwgValidation;

namespace Autodesk.ProcessPower.Interop
{
    public partial class Unmatched3dInlineRule : ProjectRule, IAcPpProjectValidationRule
    {
        public static AcPpValidationRule CreateRule()
        {
            return new Unmatched3dInlineRule();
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
