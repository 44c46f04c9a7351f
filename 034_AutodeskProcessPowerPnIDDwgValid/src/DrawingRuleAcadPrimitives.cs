using System;
using System.Collections.Specialized;
using System.ComponentModel;
using CsvHelper;
using CsvHelper.Configuration;
using System.ComponentModel.Design;
using System.Linq;
using Autodesk.ProcessPower.Validation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Parent rule for the basic AutoCAD object categories. It has no enabled flag of its own: it
    /// counts as enabled when any of the six category flags is set. On evaluation it works out
    /// which categories apply to the drawing and runs one primitive search with a flag for each.
    /// </summary>
    public sealed class DrawingRuleAcadPrimitives
        : DrawingRule, IAcPpDrawingValidationRule
    {
        public DrawingRuleAcadPrimitives() : base(
                "AcadPrimitives.Description",
                "AcadPrimitives.Guid",
                "AcadPrimitives.Name")
        {
        }

        ///<summary>Determine if there are any child rules checked</summary>
        public override bool GetEnabledFromCurrentProject()
        {
            return GetEnabledFromPnIDPart(Rules.AcadAllEntities.Guid)
                || GetEnabledFromPnIDPart(Rules.AcadAnnotations.Guid)
                || GetEnabledFromPnIDPart(Rules.AcadBlocks.Guid)
                || GetEnabledFromPnIDPart(Rules.AcadCircles.Guid)
                || GetEnabledFromPnIDPart(Rules.AcadLines.Guid)
                || GetEnabledFromPnIDPart(Rules.AcadPolylines.Guid);
        }

        /// <summary>
        /// A no-op, because the enabled state comes only from the child flags read above.
        /// </summary>
        public override void SetEnabledToCurrentProject(bool value) { }

        public override void SubEvaluate(Database dwg)
        {
            // Return complete project part name
            string dwgGuid = dwg.FingerprintGuid;

            // Evaluation stops with no errors when there is no P&ID project part, or when that
            // part does not contain this drawing.
            Project proj = ValidationUtils.GetCurrentProjectPnIDPart();

            // if project part not valid, exit
            if (proj == null)
                return;

            // if dwg not part of project part, exit
            if (proj.GetDwgFile(dwgGuid) == null)
                return;

            // find the rules that are travelling optional rules..
            AcPpValidationSettings settings = ValidationSingleton.Manager.Settings;
            StringCollection sku = settings.EnabledRuleGuids;

            AcPpValidationRuleGroup rg = settings.RuleGroups[RuleGroups.BaseAutoCADObjects.Guid];

            DrawingRuleSet eligibleOptionalRules = new DrawingRuleSet();
            DrawingRuleSet rs = ValidationSingleton.RuleSet;

            // True when the parent rule itself is selected for this drawing. In that case any rule
            // in the group that the settings list as enabled also counts.
            bool fullQuery = rs.Contains(dwgGuid, Rules.AcadPrimitives.Guid);

            foreach (string ruleGuid in rg.RuleGuids)
            {
                // For example, with the parent selected, lines not selected directly but listed in
                // EnabledRuleGuids, and circles in neither: lines becomes eligible and circles
                // does not.
                bool isEnabled = rs.Contains(dwgGuid, ruleGuid);

                if (isEnabled == false)
                {
                    isEnabled = fullQuery && sku.Contains(ruleGuid);
                }

                if (isEnabled == true)
                {
                    eligibleOptionalRules.Add(dwgGuid, ruleGuid);
                }
            }

            // evaluate the rules
            PnIdValidationEngine validationEngine = new PnIdValidationEngine(dwg, this);
            // Arguments go in the order all, lines, polylines, circles, annotations, blocks. This
            // differs from the order checked in GetEnabledFromCurrentProject. Of the group's
            // guids, only these six are passed on.
            validationEngine.searchForAcadPrimitives(
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadAllEntities.Guid),
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadLines.Guid),
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadPolylines.Guid),
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadCircles.Guid),
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadAnnotations.Guid),
                eligibleOptionalRules.Contains(dwgGuid, Rules.AcadBlocks.Guid));
        }
    }
}
