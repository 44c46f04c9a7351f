/*
 * Holds the lines primitive category. Its enabled flag is stored in the project's P&ID part, keyed
 * by this rule's Guid, and read back from there.
 */
namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleAcadLines : DrawingRule
    {
        public DrawingRuleAcadLines() :
            base(LocalResources.IDS_DESCRIPTION_BASEAUTOCAD_LINES,
                 "line",
                 LocalResources.IDS_CHILDREN_BASEAUTOCAD_LINES)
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
        /// Empty, so evaluating this rule directly adds no errors.
        /// </summary>
        public override void SubEvaluate(Autodesk.AutoCAD.DatabaseServices.Database dwg)
        {
        }
    }
}
