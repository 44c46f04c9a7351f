/*
 * Declares the internal set of tree node kinds.
 */
namespace PnP3dDataManager
{
    internal enum PnP3dTreeNodeType
    {
        /// <summary>
        /// Being first, Dummy is zero and the enum's default value.
        /// </summary>
        Dummy,
        Area,
        Equipment,
        Structural,
        Pipelines,
        Pipeline,
        PipeBend
    }
}
