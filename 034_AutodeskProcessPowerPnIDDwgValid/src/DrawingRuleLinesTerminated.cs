namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Rule that reports lines whose ends are left unconnected.
    /// </summary>
    public sealed class DrawingRuleLinesTerminated : DrawingRule
    {
        public DrawingRuleLinesTerminated() :
            base(LocalResources.IDS_DESCRIPTION_PID_NONTERMINATINGLINES,
                 "nonTerminatingLine",
                 LocalResources.IDS_CHILDREN_PID_NONTERMINATINGLINES)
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
            validationEngine.validateLineTerminations();
        }
    }
}
