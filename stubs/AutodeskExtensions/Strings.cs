// Stands in for the maker's Autodesk.Extensions string helpers.
using System.IO;
using System.Linq;

namespace Autodesk.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The text with every character a file name may not hold replaced by '_'.</summary>
        public static string MakeFilenameSafe(this string value)
        {
            if (value == null) return null;
            var invalid = Path.GetInvalidFileNameChars();
            return new string(value.Select(x => invalid.Contains(x) ? '_' : x).ToArray());
        }
    }
}
