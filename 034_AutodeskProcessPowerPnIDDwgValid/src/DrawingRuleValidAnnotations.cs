/*
 * Checks that annotations sit within the allowed distance of their targets. It runs only when a
 * P&ID project part exists, contains the drawing, and has this rule selected for that drawing
 * guid; one engine call does the work.
 */
namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleValidAnnotations : DrawingRule
    {
        public DrawingRuleValidAnnotations() :
            base(LocalResources.IDS_DESCRIPTION_PID_ORPHANEDANNOTATIONS,
                 "orphanedAnnotation",
                 LocalResources.IDS_CHILDREN_PID_ORPHANEDANNOTATIONS)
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

        public override void SubEvaluate(Autodesk.AutoCAD.DatabaseServices.Database dwg)
        {
            // Return complete project part name
            string dwgGuid = dwg.FingerprintGuid;

            // When there is no current P&ID part, evaluation ends quietly instead of failing.
            Autodesk.ProcessPower.ProjectManager.Project proj = ValidationUtils.GetCurrentProjectPnIDPart();

            // if project part not valid, exit
            if (proj == null)
                return;

            // if dwg not part of project part, exit
            if (proj.GetDwgFile(dwgGuid) == null)
                return;

            // if drawing isn't selected, exit
            if (!ValidationSingleton.RuleSet.Contains(dwgGuid, Guid))
                return;

            // The engine is bound to this rule, so the errors it finds are attributed to it.
            PnIdValidationEngine validationEngine = new PnIdValidationEngine(dwg, this);
            validationEngine.validateAnnotations();
        }
    }
}
