/*
 * Defines the flipped-reducer drawing rule, whose enabled state is read and written through the
 * PnID-part helpers keyed by its Guid. Evaluation runs only for drawings found in the current
 * project and selected for this rule in the rule set, then hands the work to PnIdValidationEngine.
 */
using System;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleFlippedReducers : DrawingRule
    {
        /// <summary>
        /// The literal passed second goes to DrawingRule as its guid argument.
        /// </summary>
        public DrawingRuleFlippedReducers()
            : base(LocalResources.IDS_DESCRIPTION_PID_FLIPPEDREDUCER, "flippedReducer", LocalResources.IDS_CHILDREN_PID_FLIPPEDREDUCER)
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
            string dwgId = dwg.FingerprintGuid;
            Project currentProject = ValidationUtils.GetCurrentProjectPnIDPart();

            //Don't run this validation rule if no drawings are added to project
            if (currentProject == null || currentProject.GetDwgFile(dwgId) == null)
                return;

            // Skips drawings whose rule-set entry for this fingerprint does not include this rule.
            if (!ValidationSingleton.RuleSet.Contains(dwgId, Guid))
                return;

            //Here's where real work starts
            PnIdValidationEngine engine = new PnIdValidationEngine(dwg, this);
            // Shares validateReducer with the non-reducing rule; this rule passes true, false and
            // that one passes false, true.
            engine.validateReducer(true, false);
        }
    }
}
