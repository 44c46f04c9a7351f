/*
 * Exposes a cache's entry count and its lookup hit and miss totals.
 */
namespace Autodesk.ProcessPower.PnIDGUIUtil.CacheMaps
{
    interface ICacheStatistics
    {
        int Count { get; }
        ulong Hits { get; }
        ulong Misses { get; }
    }
}
