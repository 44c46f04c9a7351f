/*
 * Defines the non-reducing reducer drawing rule under the guid nonReducingReducer. Its enabled
 * state goes through the PnID-part helpers, and evaluation checks the drawing against the current
 * project and the rule set before calling PnIdValidationEngine.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleNonReducingReducers : DrawingRule
    {
        public DrawingRuleNonReducingReducers() : base(LocalResources.IDS_DESCRIPTION_PID_NONREDUCINGREDUCER, "nonReducingReducer", LocalResources.IDS_CHILDREN_PID_NONREDUCINGREDUCER)
        {

        }
        public override bool GetEnabledFromCurrentProject()
        {
            return GetEnabledFromPnIDPart(Guid);
        }
        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPnIDPart(Guid, value);
        }
        public override void SubEvaluate(Database dwg)
        {
            // The drawing's fingerprint guid identifies it both in the project and in the rule
            // set.
            string dwgId = dwg.FingerprintGuid;
            Project currentProject = ValidationUtils.GetCurrentProjectPnIDPart();

            //Don't run this validation rule if no drawings are added to project
            if (currentProject == null || currentProject.GetDwgFile(dwgId) == null)
                return;

            if (!ValidationSingleton.RuleSet.Contains(dwgId, Guid))
                return;

            //Here's where real work starts
            PnIdValidationEngine engine = new PnIdValidationEngine(dwg, this);
            // Same engine method as the flipped-reducer rule, with the two flags reversed.
            engine.validateReducer(false, true);
        }
    }
}
