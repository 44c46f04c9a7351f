/*
 * Non-generic comparer for combo box entries. Null sorts first, and empty and All entries can
 * optionally be kept ahead of real values. Otherwise sizes and nominal diameters are compared as
 * size expressions, and everything else goes through HelperUtils.SortCompare against
 * TargetValueType. The result is negated at the end for descending order, so the null and All
 * placement flips as well.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary.Properties;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class ComboBoxItemCustomCompare : IComparer
    {
        public string SortBy { get; set; }
        private System.Type targetType = typeof(string);
        public System.Type TargetValueType { get => targetType; set => targetType = value; }

        private bool hasAllFilter = false;
        public bool HasAllFilter { get => hasAllFilter; set => hasAllFilter = value; }

        private ListSortDirection direction = ListSortDirection.Ascending;
        public ListSortDirection SortDirection { get => direction; set => direction = value; }


        public int Compare(object x, object y)
        {
            // Reference equality, including both arguments null, returns 0 early and skips the
            // direction flip.
            if (x == y)
            {
                return 0;
            }

            int rs;
            if (x == null)
                rs = -1;
            else if (y == null)
            {
                rs = 1;
            }
            else
            {
                // When the All filter applies, CompareAllFilter decides first. The value
                // comparison runs only if neither string is empty or All.
                if (!hasAllFilter || !CompareAllFilter(x.ToString(), y.ToString(), out rs))
                {
                    if (SortBy != null && (SortBy == HelperUtils.Size || SortBy == HelperUtils.NominalDiameter))
                        rs = HelperUtils.SizeExpressionCompare(x.ToString(), y.ToString());
                    else
                        rs = HelperUtils.SortCompare(x, y, x.GetType(), this.TargetValueType);
                }
            }

            if (SortDirection == ListSortDirection.Descending)
            {
                rs = -rs;
            }
            return rs;
        }

        /// <summary>
        /// Empty and All strings sort before any other value, and an empty string paired with All
        /// goes first. For example, ("", All) gives -1 and (All, "") gives 1.
        /// </summary>
        private static bool CompareAllFilter(string sx, string sy, out int rs)
        {
            rs = 0;
            if (sx == string.Empty && string.Compare(sy, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                rs = -1;
                return true;
            }
            if (sy == string.Empty && string.Compare(sx, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                rs = 1;
                return true;
            }
            if (sx == string.Empty || string.Compare(sx, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                rs = -1;
                return true;
            }
            if (sy == string.Empty || string.Compare(sy, Resources.IDS_ALL, StringComparison.OrdinalIgnoreCase) == 0)
            {
                rs = 1;
                return true;
            }
            return false;
        }

    }

}
