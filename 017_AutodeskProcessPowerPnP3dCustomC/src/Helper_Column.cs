/*
 * Static helpers for filtering part columns. They split encoded "name,value|name,value" strings,
 * turn user search text with '*' and '#' wildcards into case-insensitive regexes, keep the catalog
 * and spec column name lists, and collect the custom property columns whose FamilyOrSize attribute
 * marks them as family or size properties. Those columns come from the engineering items table
 * and, when a type table is named, from that table too.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartDataManager;
using Autodesk.ProcessPower.PnP3dPlantProject.PartDataManager;

using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class Helper_Column
    {
        public static System.Collections.Generic.IEnumerable<(string,double)> Parse(string str)
        {
            // Evaluation is lazy, so a segment without a comma (IndexOutOfRangeException) or with
            // a bad number (FormatException) fails only on enumeration. Example: "A,1.5|B,2|"
            // yields ("A",1.5), ("B",2) and ("",-1) for the empty trailing segment.
            return str.Split("|").Select(c =>
            {
                    if (string.IsNullOrEmpty(c))
                    return (string.Empty, -1.0);
                string[] s = c.Split(",");
                return (s[0], double.Parse(s[1], CultureInfo.InvariantCulture));
            });
        }
        public static Regex MakePattern(string searchText, bool b_accurateMatch = false)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (searchText == Properties.Resources.IDS_EMPTY)
            {
                return EmptyRegex;
            }
            if (string.Compare(searchText, Properties.Resources.IDS_ALL, System.StringComparison.Ordinal) == 0)
            {
                return ALLRegex;
            }
            // The escape step matters for two later ones: it turns '*' into "\*", which is
            // restored as a wildcard marker, and '#' into "\#".
            searchText = Regex.Escape(searchText);
            if (b_accurateMatch)
            {
                return new Regex("^" + searchText + "$", RegexOptions.IgnoreCase);
            }
            // Pieces between stars are joined by lazy "(.*?)". The first piece is anchored with
            // '^' and the last is followed by a word boundary. Example: "ab*cd" gives
            // "^ab(.*?)cd\b", while "*cd" gives "(.*?)cd\b" with no anchor. "ab*" gives "^ab", so
            // any text starting with "ab" matches.
            searchText = searchText.Replace("\\*", "*");
            if (searchText.Contains("*"))
            {
                string[] searchTexts = searchText.Split('*');
                if (searchTexts.Length > 0)
                {
                    for (int i = 0; i < searchTexts.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(searchTexts[i]))
                        {
                            if (i == 0)
                                stringBuilder.Append(string.Format("^{0}", searchTexts[i]));
                            else if (i == searchTexts.Length - 1)
                                stringBuilder.Append(string.Format(@"(.*?){0}\b", searchTexts[i]));
                            else
                                stringBuilder.Append(string.Format("(.*?){0}", searchTexts[i]));
                        }
                    }
                }
            }
            else
            {
                // Without a star the escaped text is not anchored, so it matches anywhere: "ab"
                // finds "xaby".
                stringBuilder.Append(searchText);
            }

            string pattern = stringBuilder.ToString();
            // The escaped "\#" becomes "\d", so each '#' in the search text matches one digit:
            // "A#" gives "A\d".
            pattern = pattern.Replace("#", "d");
            if (string.IsNullOrEmpty(pattern))
            {
                // An input of only "*" leaves no pieces, so it matches everything; any other empty
                // result falls back to matching the empty string.
                pattern = searchText.Contains("*") ? ".*" : "^$";
            }
            return new Regex(pattern, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Matches only the exact IDS_ALL text, ignoring case. MakePattern returns this shared
        /// instance when the search text is IDS_ALL.
        /// </summary>
        public static System.Text.RegularExpressions.Regex ALLRegex = new System.Text.RegularExpressions.Regex("^" + System.Text.RegularExpressions.Regex.Escape(Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties.Resources.IDS_ALL) + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches only the empty string. MakePattern returns it when the search text is IDS_EMPTY.
        /// </summary>
        public static System.Text.RegularExpressions.Regex EmptyRegex = new System.Text.RegularExpressions.Regex("^$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Extra column names for catalog data; it holds HelperUtils.PartCategory, which the spec
        /// list does not.
        /// </summary>
        public static string[] CatalogAdditionalColumns = new string[] { "CompatibleStandard", "ComponentDesignation", "ContentDomain", "ContentGeometryParamDefinition", "ContentGeometryTemplate", "ContentIsoSymbolDefinition", "DesignPressureFactor", "DesignStd", "ItemCode", "LengthUnit", "Manufacturer", "Material", "MaterialCode", HelperUtils.PartCategory, "Status", "Weight", "WeightUnit" };
        /// <summary>
        /// The spec list adds end, facing, flange, gasket, nominal unit, pressure class and
        /// schedule columns that the catalog list lacks.
        /// </summary>
        public static string[] SpecAdditionalColumns = new string[] { "CompatibleStandard", "ComponentDesignation", "ContentDomain", "ContentGeometryParamDefinition", "ContentGeometryTemplate", "ContentIsoSymbolDefinition", "DesignPressureFactor", "DesignStd", "EndType", "Facing", "FlangeStd", "GasketStd", "ItemCode", "LengthUnit", "Manufacturer", "Material", "MaterialCode", "NominalUnit", "PressureClass", "Schedule", "Status", "Weight", "WeightUnit" };
        public static List<string> GetCustomPropsFromEnigeeringItemsTable(PnPDatabase db, bool IsFamilyProp)
        {
            PnPTable tbl = db.Tables[HelperUtils.EngineeringItems];
            List<string> props = new List<string>();
            foreach (PnPColumn col in tbl.Columns)
            {
                // A column whose attribute is neither "ePartFamily" nor "ePartSizes" lands in
                // neither result. The list follows the table's column order.
                string familyOrSize = tbl.GetColumnAttribute(col.Name, "FamilyOrSize");
                if (IsFamilyProp)
                {
                    if (familyOrSize == "ePartFamily")
                    {
                        props.Add(col.Name);
                    }
                }
                else
                {
                    if (familyOrSize == "ePartSizes")
                    {
                        props.Add(col.Name);
                    }
                }
            }

            return props;
        }
        public static HashSet<string> GetTypeCustomProps(PnPDatabase db, string type, bool IsFamilyProp)
        {
            HashSet<string> ht = new HashSet<string>();
            // The engineering items columns come first. The HashSet then drops any column of the
            // type table with the same name, comparing case-sensitively.
            foreach(string col in GetCustomPropsFromEnigeeringItemsTable( db, IsFamilyProp))
            {
                ht.Add(col);
            }
            PnPTable tbl = db.Tables[type];
            foreach (PnPColumn col in tbl.Columns)
            {
                string familyOrSize = tbl.GetColumnAttribute(col.Name, "FamilyOrSize");
                if (IsFamilyProp)
                {
                    if (familyOrSize == "ePartFamily")
                    {
                        ht.Add(col.Name);
                    }
                }
                else
                {
                    if (familyOrSize == "ePartSizes")
                    {
                        ht.Add(col.Name);
                    }
                }
            }

            return ht;
        }
    }
}
