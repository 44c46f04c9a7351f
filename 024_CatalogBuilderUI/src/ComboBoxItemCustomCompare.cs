/*
 * Orders combo box item values for sorting. Nulls come first. When HasAllFilter is set, empty or
 * "validating" placeholder texts are also put before real values. Size and nominal diameter
 * columns are compared as size expressions, and everything else goes through
 * HelperUtils.SortCompare with TargetValueType. A Descending direction negates the final result,
 * so in that order nulls and placeholders end up last.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CatalogBuilderUI.Properties;

namespace CatalogBuilderUI
{
    public class ComboBoxItemCustomCompare : IComparer
    {
        private ListSortDirection direction;
        private bool hasAllFilter;

        public string SortBy { get; set; }

        private Type targetType = typeof(string);
        public Type TargetValueType
        {
            get { return targetType; }
            set { targetType = value; }
        }    

        public bool HasAllFilter
        {
            get { return hasAllFilter; }
            set { hasAllFilter = value; }
        }

        public ListSortDirection SortDirection
        {
            get { return direction; }
            set { direction = value; }
        }

        // Custom compare method
        public int Compare(object x, object y)
        {
            // The same reference, including two nulls, is equal before any null check runs.
            if (x == y) return 0;

            int compare;

            if (x == null)
            {
                compare = -1;
            }
            else if (y == null)
            {
                compare = 1;
            }
            else
            {
                compare = CompareValues(x, y);
            }

            // Negation comes after the null handling, so Descending moves nulls to the end instead
            // of keeping them first.
            if (SortDirection == ListSortDirection.Descending)
                compare = -compare;

            return compare;
        }

        private int CompareValues(object x, object y)
        {
            // Sometime, data is initialized with string 'validating' or empty, which will cause exception at Collection View sort method
            if (this.hasAllFilter)
            {
                // The first two checks put an empty text before a validating one. The last two put
                // either placeholder before any real value. For example, x "" and y "validating"
                // gives -1, and x "validating" and y "10" also gives -1.
                string xText = x.ToString();
                string yText = y.ToString();

                if (xText == string.Empty && string.Compare(yText, Resources.IDS_TIP_VALIDATING, StringComparison.OrdinalIgnoreCase) == 0)
                    return -1;

                if (yText == string.Empty && string.Compare(xText, Resources.IDS_TIP_VALIDATING, StringComparison.OrdinalIgnoreCase) == 0)
                    return 1;

                if (xText == string.Empty || string.Compare(xText, Resources.IDS_TIP_VALIDATING, StringComparison.OrdinalIgnoreCase) == 0)
                    return -1;

                if (yText == string.Empty || string.Compare(yText, Resources.IDS_TIP_VALIDATING, StringComparison.OrdinalIgnoreCase) == 0)
                    return 1;
            }

            if (this.SortBy != null)
            {
                // These two columns are compared on their string forms as size expressions,
                // ignoring TargetValueType.
                if (this.SortBy == HelperUtils.Size || this.SortBy == HelperUtils.NominalDiameter)
                {
                    return HelperUtils.SizeExpressionCompare(x.ToString(), y.ToString());
                }
            }

            // The runtime type of x is passed as the source type, together with the configured
            // target type.
            return HelperUtils.SortCompare(x, y, x.GetType(), this.TargetValueType);
        }
    }
}
