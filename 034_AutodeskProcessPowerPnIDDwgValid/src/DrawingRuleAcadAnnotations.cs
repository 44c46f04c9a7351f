/*
 * Holds the annotations primitive category. Its enabled flag is kept in the project's P&ID part,
 * keyed by this rule's Guid, for both reading and writing.
 */
namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    public sealed class DrawingRuleAcadAnnotations : DrawingRule
    {
        public DrawingRuleAcadAnnotations() :
            base(LocalResources.IDS_DESCRIPTION_BASEAUTOCAD_ANNOTATIONS,
                 "annotation",
                 LocalResources.IDS_CHILDREN_BASEAUTOCAD_ANNOTATIONS)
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
