using System;
using Autodesk.ProcessPower.Validation;
using Autodesk.ProcessPower.PnIDDwgValidation;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// Rule for type mismatches between paired P&amp;ID and 3D items; enabled state is stored per
    /// project piping part.
    /// </summary>
    public partial class MismatchedTypeRule : ProjectRule, IAcPpProjectValidationRule
    {
        public static AcPpValidationRule CreateRule()
        {
            return new MismatchedTypeRule();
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
