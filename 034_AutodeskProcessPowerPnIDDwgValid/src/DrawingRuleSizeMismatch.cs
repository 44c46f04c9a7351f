/*
 * Defines the size-mismatch rule under the guid sizeMismatch. Its enabled state goes through the
 * PnID-part helpers, but evaluating it on its own reports nothing.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleSizeMismatch : DrawingRule
    {
        public DrawingRuleSizeMismatch() : base(LocalResources.IDS_DESCRIPTION_PID_SIZEMISMATCHES, "sizeMismatch", LocalResources.IDS_CHILDREN_PID_SIZEMISMATCHES)
        {

        }
        public override bool GetEnabledFromCurrentProject()
        {
            // DrawingRuleSizeSpecMatch also reads the enabled state kept for
            // Rules.SizeMismatch.Guid when deciding whether it is enabled.
            return GetEnabledFromPnIDPart(Guid);
        }
        public override void SetEnabledToCurrentProject(bool value)
        {
            SetEnabledToPnIDPart(Guid, value);
        }
        public override void SubEvaluate(Database dwg)
        {
            //This rule isn't evaluated on its own; size and spec mismatches are searched together by DrawingRuleSizeSpecMatch.
            return;
        }
    }
}
