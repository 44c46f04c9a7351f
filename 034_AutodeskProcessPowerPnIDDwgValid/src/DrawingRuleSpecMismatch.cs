/*
 * Defines the spec-mismatch rule under the guid specMismatch, with its enabled state kept through
 * the PnID-part helpers and an evaluation that does nothing.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleSpecMismatch : DrawingRule
    {
        public DrawingRuleSpecMismatch() : base(LocalResources.IDS_DESCRIPTION_PID_SPECMISMATCHES, "specMismatch", LocalResources.IDS_CHILDREN_PID_SPECMISMATCHES)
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
            // Spec mismatches are searched by DrawingRuleSizeSpecMatch, which checks the rule set
            // for Rules.SpecMismatch.Guid.
            return;
        }
    }
}
