/*
 * Lists the results of checking an area against draw and no-draw regions.
 */
namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public enum AreaErrorStatus
    {
        Ok = 0,
        NotIntersectWithDrawArea = 1,
        IntersectWithNodrawArea = 2,
        None = 3,
        /// <summary>
        /// Alias for value 2, so it compares equal to IntersectWithNodrawArea.
        /// </summary>
        IntersectsWithOtherNoDrawArea = IntersectWithNodrawArea
    }
}
