/*
 * Makes a name unique among checkNames by adding "-N", where N is one more than the highest
 * numeric suffix already in use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup
{
    public static class NameCheck
    {
        public static string GenerateUniqueName(string name, IEnumerable<string> checkNames)
        {
            if (string.IsNullOrEmpty(name)) return name;

            string patternName = Regex.Escape(name);
            // Matches the exact name, or the name followed by '-', '|' or '_', since the character
            // class holds all three; matching is case-sensitive.
            var matches = checkNames.Where(c => Regex.IsMatch(c, $"^{patternName}$|^{patternName}[-|_]"));
            if (matches.Count() == 0) return name;

            // Splitting strips the name prefix and leaves the suffix, and non-numbers count as 0.
            // For "Iso" with ["Iso", "Iso-2", "Iso_x"], the suffixes are "", "2" and "x", so the
            // result is "Iso-3".
            int maxSuffix = matches.Select(c => Regex.Split(c, $"^{patternName}[-|_]?")).SelectMany(c => c)
                .Select(s => int.TryParse(s, out int n) ? n : 0).DefaultIfEmpty(0).Max();

            return $"{name}-{++maxSuffix}";
        }
    }
}
