/*
 * Checks that P&ID assets are really connected, not just touching. SubEvaluate first makes sure a
 * P&ID project part exists, contains the drawing, and has this rule selected for it. It then runs
 * three checks on one engine bound to the drawing and this rule.
 */
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleAssetsFullyConnected : DrawingRule
    {
        public DrawingRuleAssetsFullyConnected() :
            base(LocalResources.IDS_DESCRIPTION_PID_APPARENTCONNECTIONS,
                 "apparentConnection",
                 LocalResources.IDS_CHILDREN_PID_APPARENTCONNECTIONS)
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

            // Each early return below leaves the drawing with no errors from this rule.
            Autodesk.ProcessPower.ProjectManager.Project proj = ValidationUtils.GetCurrentProjectPnIDPart();

            // if project part not valid, exit
            if(proj == null)
                return;

            // if dwg not part of project part, exit
            if (proj.GetDwgFile(dwgGuid) == null)
                return;

            // if drawing isn't selected, exit
            if (!ValidationSingleton.RuleSet.Contains(dwgGuid, Guid))
                return;

            // The same array is passed to the attachment-point check and then to the blind-flange
            // check, so whatever the first call leaves in it is what the third sees. Keep the
            // order and the shared instance together.
            PnPRowIdArray trackingArray = new PnPRowIdArray();
            PnIdValidationEngine validationEngine = new PnIdValidationEngine(dwg, this);
            validationEngine.validateAssetsWithAttachmentPointsConnections(trackingArray);
            validationEngine.validateAssetsWithoutAttachmentPointsConnections();
            validationEngine.validateBlindFlange(trackingArray);
        }
    }
}
