/*
 * Wraps a WallThicknessMapEntry in a row that can raise PropertyChanged and carry a modified flag,
 * and supplies a list-view comparer for those rows. The comparer picks a strategy from SortBy:
 * nominal diameter goes through a size-expression comparison of the text values, pressure class
 * through SortCompare with double as the target type, and any other column through an ordinal
 * comparison of the entry's values as strings. For descending order every branch swaps the
 * operands rather than negating the result.
 */
using Autodesk.ProcessPower.PartsRepository.Catalog;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.ComponentModel;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class WallThicknessMapRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with no subscribers, which is why OnPropertyChange checks for null before
        /// raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = null;
        /// <summary>
        /// Nothing in this class sets this flag, not even OnPropertyChange, so callers must keep it
        /// in step with edits themselves.
        /// </summary>
        public bool IsModified { get; set; }
        public WallThicknessMapEntry WTME { get; set; }

        public void OnPropertyChange(string propertyname)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }

    public class WallThicknessCustomComparer : ListViewCustomComparer
    {
        public override int Compare(object x, object y)
        {

            WallThicknessMapRow wtm1 = x as WallThicknessMapRow;
            WallThicknessMapRow wtm2 = y as WallThicknessMapRow;

            // With no sort column chosen, every pair compares equal, so the comparer imposes no
            // order.
            if (SortBy == null)
            {
                return 0;
            }
           
            // Compare the objects with the sort selection.
            if (SortBy == HelperUtils.NominalDiameter)
            {
                object val1 = wtm1.WTME.NominalDiameter;
                object val2 = wtm2.WTME.NominalDiameter;

                int compareResult;
                if (SortDirection == ListSortDirection.Ascending)
                {

                    compareResult = HelperUtils.SizeExpressionCompare(val1.ToString(), val2.ToString());
                }
                else
                {
                    compareResult = HelperUtils.SizeExpressionCompare(val2.ToString(), val1.ToString());
                }

                return compareResult;

            }

            if (SortBy == HelperUtils.PressureClass)
            {
                object val1 = wtm1.WTME[HelperUtils.PressureClass];
                object val2 = wtm2.WTME[HelperUtils.PressureClass];
                int compareResult;
                if (SortDirection == ListSortDirection.Ascending)
                {
                    // The type argument is always taken from val1, so in descending order it is
                    // the type of the value passed second.
                    compareResult = HelperUtils.SortCompare(val1, val2, val1.GetType(), typeof(double));
                }
                else
                {
                    compareResult = HelperUtils.SortCompare(val2, val1, val1.GetType(), typeof(double));
                }
                return compareResult;

            }
            // Any other column falls back to ordinal text comparison, so numbers stored here sort
            // by character: "10" comes before "9" because '1' is less than '9'.
            string val1String = "";
            string val2String = "";

            // Reads the column named by SortBy through the entry's indexer and compares its string
            // form.
            val1String = wtm1.WTME[SortBy].ToString();
            val2String = wtm2.WTME[SortBy].ToString();

            // Compare based on the defined sort direction.
            if (SortDirection == ListSortDirection.Ascending)
                return String.Compare(val1String, val2String, StringComparison.Ordinal);
            else
                return String.Compare(val2String, val1String, StringComparison.Ordinal);
        }
    }
}
