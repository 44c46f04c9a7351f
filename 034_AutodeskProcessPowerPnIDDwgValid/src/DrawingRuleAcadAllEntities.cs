/*
 * Holds the all-entities primitive category. Its enabled flag is stored in the project's P&ID part
 * under this rule's Guid and read back from there.
 */
namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleAcadAllEntities : DrawingRule
    {
        public DrawingRuleAcadAllEntities() :
            base(LocalResources.IDS_DESCRIPTION_BASEAUTOCAD_ALL,
                 "allEntities",
                 LocalResources.IDS_CHILDREN_BASEAUTOCAD_ALL)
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
        /// Empty on purpose, so evaluating this rule alone reports nothing.
        /// </summary>
        public override void SubEvaluate(Autodesk.AutoCAD.DatabaseServices.Database dwg)
        {
        }
    }
}
