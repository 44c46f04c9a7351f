using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.Interop
{
    /// <summary>
    /// The interop module's hold on the validation manager it registers its rules with: at the start of each
    /// validation run the caches its rules read are filled anew from the current project (the class display names,
    /// the P&amp;ID and 3D tags), once for all the rules of the run.
    /// </summary>
    public static class PnP3dInteropValMgrEvents
    {
        public static void InitValidationMangerEvents(AcPpValidationManager valMgr)
        {
            // Registration may run again for the same manager: the handler stays on once.
            valMgr.OnBeginValidation -= OnBeginValidation;
            valMgr.OnBeginValidation += OnBeginValidation;
        }

        private static void OnBeginValidation(object sender, AcPpValidationManagerProjectEventArgs e)
        {
            RuleUtils.initClassDisplayNames();
            PnP3dInteropValidate.InitAndCacheTags();
        }
    }
}
