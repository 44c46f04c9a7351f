namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Rule that runs three flow checks: lines, assets, then off-page connectors.
    /// </summary>
    public sealed class DrawingRuleValidFlowDirection : DrawingRule
    {
        public DrawingRuleValidFlowDirection() :
            base(LocalResources.IDS_DESCRIPTION_PID_FLOWDIRECTIONCONFLICTS,
                 "flowDirectionConflict",
                 LocalResources.IDS_CHILDREN_PID_FLOWDIRECTIONCONFLICTS)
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

        /// <summary>
        /// Execute the work of the rule
        /// </summary>
        /// <param name="dwg"></param>
        public override void SubEvaluate(Autodesk.AutoCAD.DatabaseServices.Database dwg)
        {
            // Return complete project part name
            string dwgGuid = dwg.FingerprintGuid;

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

            PnIdValidationEngine validationEngine = new PnIdValidationEngine(dwg, this);
            // Lines are checked first, then assets, then off-page connectors.
            validationEngine.checkLineFlowDirections();
            validationEngine.checkAssetFlowDirections();
            validationEngine.checkOffPageConnectorFlowDirections();
        }
    }
}
