using System;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    // Members 036's tagging dialog calls on tag fields.
    public partial class FormatToolsUtil
    {
        /// <summary>
        /// Whether two property names ("#(Category.Property)") stand for the same property: the same name, in the same
        /// class or in classes one of which derives from the other.
        /// </summary>
        public bool RepresentsSameProperty(string name1, string name2, DataLinksManager dlm)
        {
            string[] a = Strip(name1).Split('.'), b = Strip(name2).Split('.');
            if (!string.Equals(a.Last(), b.Last(), StringComparison.OrdinalIgnoreCase))
                return false;
            string classA = a.Length > 1 ? a[a.Length - 2] : string.Empty, classB = b.Length > 1 ? b[b.Length - 2] : string.Empty;
            if (string.Equals(classA, classB, StringComparison.OrdinalIgnoreCase))
                return true;
            var tables = dlm?.GetPnPDatabase()?.Tables;
            return tables != null && tables.Contains(classA) && tables.Contains(classB)
                && (tables[classA].IsKindOf(classB) || tables[classB].IsKindOf(classA));
        }

        private static string Strip(string name)
        {
            name = name ?? string.Empty;
            return name.StartsWith("#(", StringComparison.Ordinal) && name.EndsWith(")", StringComparison.Ordinal) ? name.Substring(2, name.Length - 3) : name;
        }

        /// <summary>
        /// Whether a value fits a field's picture ("{Number:NNN}" or "NNN"): N, 0 and # a digit, A a letter, ? any
        /// character, other characters themselves; a field without picture takes any value.
        /// </summary>
        public bool ValidateMixedStringAgainstFormat(string value, string formatCharacters)
        {
            string picture = formatCharacters ?? string.Empty;
            if (picture.StartsWith("{", StringComparison.Ordinal))
            {
                int colon = picture.IndexOf(':');
                if (colon < 0)
                    return true;
                picture = picture.Substring(colon + 1).TrimEnd('}');
            }
            value = value ?? string.Empty;
            if (picture.Length == 0)
                return true;
            if (value.Length != picture.Length)
                return false;
            for (int i = 0; i < picture.Length; i++)
            {
                char p = picture[i], c = value[i];
                bool ok = p == 'N' || p == '0' || p == '#' ? char.IsDigit(c)
                    : p == 'A' || p == 'a' ? char.IsLetter(c)
                    : p == '?' || p == c;
                if (!ok)
                    return false;
            }
            return true;
        }
    }
}
