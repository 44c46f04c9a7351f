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
    /// <summary>
    /// Runs the size and spec checks in one pass, so one engine walk covers both rules.
    /// </summary>
    public sealed class DrawingRuleSizeSpecMatch : DrawingRule
    {
        public DrawingRuleSizeSpecMatch()
            : base("SizeSpecMatch.Description", "SizeSpecMatch.Guid", "SizeSpecMatch.Name")
        {

        }
        public override bool GetEnabledFromCurrentProject()
        {
            //This rule is enabled when either the Size Mismatch rule or the Spec Mismatch rule is enabled.
            return (GetEnabledFromPnIDPart(Rules.SizeMismatch.Guid) || GetEnabledFromPnIDPart(Rules.SpecMismatch.Guid));
        }
        /// <summary>
        /// Left empty because its enabled state comes from the two mismatch rules, so there is
        /// nothing of its own to store.
        /// </summary>
        public override void SetEnabledToCurrentProject(bool value)
        {
        }
        public override void SubEvaluate(Database dwg)
        {
            string dwgId = dwg.FingerprintGuid;
            Project currentProject = ValidationUtils.GetCurrentProjectPnIDPart();

            //Don't run piping specs validation rule if no drawings are added to project
            if (currentProject == null || currentProject.GetDwgFile(dwgId) == null)
                return;

            DrawingRuleSet ruleSet = ValidationSingleton.RuleSet;
            // Each check runs only when its own rule is in the drawing's rule set, even if the
            // other one is enabled.
            bool isCheckSize = (ruleSet.Contains(dwgId, Rules.SizeMismatch.Guid));
            bool isCheckSpec = (ruleSet.Contains(dwgId, Rules.SpecMismatch.Guid));
            
            //Here's where real work starts
            PnIdValidationEngine engine = new PnIdValidationEngine(dwg, this);
            engine.searchForSizeAndSpecMismatches(isCheckSize, isCheckSpec);
        }
    }
}
