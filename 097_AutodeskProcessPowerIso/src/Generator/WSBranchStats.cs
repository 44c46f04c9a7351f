using System.Collections.Generic;
using System.Linq;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// How crowded one branch of a layout is: the branch (by its start and end) and the severity of
    /// the placing problems (overlaps, crossings) counted on it.
    /// </summary>
    public class WSBranchStats
    {
        public WSBranchStats(IsoPoint3d start, IsoPoint3d end, int severity)
        {
            Start = start;
            End = end;
            CombinedSeverity = severity;
        }

        public IsoPoint3d Start { get; set; }

        public IsoPoint3d End { get; set; }

        public int CombinedSeverity { get; set; }

        /// <summary>
        /// The stats of both lists, one per branch, severities of the same branch added.
        /// </summary>
        public static List<WSBranchStats> CombinedBranchStats(IEnumerable<WSBranchStats> first, IEnumerable<WSBranchStats> second)
        {
            var combined = new List<WSBranchStats>();
            foreach (WSBranchStats stats in first.Concat(second))
            {
                WSBranchStats same = combined.FirstOrDefault(s => s.Start.Point.IsEqualTo(stats.Start.Point) && s.End.Point.IsEqualTo(stats.End.Point));
                if (same == null)
                    combined.Add(new WSBranchStats(stats.Start, stats.End, stats.CombinedSeverity));
                else
                    same.CombinedSeverity += stats.CombinedSeverity;
            }
            return combined;
        }
    }
}
