using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using Autodesk.Extensions;

namespace Autodesk.Storage.Client.Internals;

/// <summary>
/// Validates a potential download range against a set of existing ranges.
/// </summary>
public class UploadPartRangeChecker : IUploadPartRangeChecker
{
    /// <summary>
    /// Determines whether the potential download range is already covered by the existing ranges
    /// </summary>
    /// <param name="potentialPart">The potential download range.</param>
    /// <param name="existingParts">The set of download ranges to compare against.</param>
    /// <returns>
    ///   <c>true</c> if the sub-set <paramref name="potentialPart"/> is found within the super-set <paramref name="existingParts"/>; otherwise, <c>false</c>.
    /// </returns>
    public bool IsAlreadyUploaded(ContentRangeHeaderValue potentialPart, RangeHeaderValue existingParts)
    {
        Check.IsNotNull(potentialPart, nameof(potentialPart));
        Check.IsNotNull(existingParts, nameof(existingParts));
        // Open-ended ranges such as "bytes=500-" are dropped. The rest are sorted by start,
        // because merging assumes ascending order.
        var existingRanges = existingParts.Ranges.Where(x => x.To.HasValue && x.From.HasValue).Select(x => (x.From.Value, x.To.Value)).OrderBy(x => x.Item1).ToList();

        if (!existingRanges.Any() || !potentialPart.HasRange || potentialPart.Unit != existingParts.Unit)
        {
            return false;
        }

        // Combine contiguous ranges into a single set in order to have the best opportunity to match a given range
        var mergedExistingRanges = GetCollapsedRanges(existingRanges);

        var checkingFrom = potentialPart.From.Value;
        var checkingTo = potentialPart.To.Value;

        // A part counts as uploaded only when one merged range covers it end to end. For example,
        // part 50-150 against merged 0-199 is true.
        foreach (var (from, to) in mergedExistingRanges)
        {
            if (from <= checkingFrom && to >= checkingTo)
            {
                // Single Check: The part fits fully within one of the existing ranges. Sufficient.
                return true;
            }
        }

        return false;
    }

    private List<(long Key, long Value)> GetCollapsedRanges(List<(long Key, long Value)> existingRanges)
    {
        var returning = new List<(long Key, long Value)>();

        var begin = existingRanges[0].Key;
        var end = existingRanges[0].Value;

        // The loop runs one step past the last index so the final group is added on that extra
        // iteration.
        for (int i = 1; i < existingRanges.Count + 1; i++)
        {
            if (i >= existingRanges.Count)
            {
                returning.Add((begin, end));
                break;
            }

            var cur = existingRanges[i];
            // A range is joined only when it starts right after the current end. For example, 0-99
            // and 100-199 become 0-199, while 0-99 and 150-199 stay separate.
            if (end + 1 == cur.Key)
            {
                end = cur.Value;
                continue;
            }

            returning.Add((begin, end));
            begin = cur.Key;
            end = cur.Value;
        }

        return returning;
    }
}
