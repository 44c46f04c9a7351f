using System;
using Autodesk.ProcessPower.ProjectManager;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    /// <summary>
    /// Tells the cell style whether a file-format cell is bold. It is bound to the cell itself, so
    /// value is the DataGridCell; any result other than true leaves normal weight.
    /// </summary>
    public class FileFormatCellDifferentConverter : IValueConverter
    {
        /// <summary>
        /// Converts a binding source value to a binding target value.
        /// </summary>
        /// <param name="value">The binding source value.</param>
        /// <param name="targetType">The final type returned.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">Specifies a culture to reflect the Language of the ConverterParameter.</param>
        /// <returns>Returns the converted value.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataGridCell cell = value as DataGridCell;
            if(cell == null)
                return false;

            DataGridRow row = DataGridRow.GetRowContainingElement(cell);
            if (row == null)
                return false;

            FileFormatControl.RowConflict c = row.Item as FileFormatControl.RowConflict;

            if (c == null || c._conflict == null)
                return false;

            // A conflict other than Different bolds every cell of its row.
            if (c._conflict.Type != ConflictType.Different)
                return true;

            string memberPath = cell.Column.SortMemberPath;

            // For a Different conflict the name cell is never bold.
            if (memberPath == "DisplayName")
                return false;

            if (c._conflict is ObjectConflict root)
            {
                // If either side is not a FileNameFormat, the whole row is bold.
                if (root.SourceObject is FileNameFormat source && root.TargetObject is FileNameFormat dest)
                {
                    // Compares raw values, not the localized FormatType text shown in the cell.
                    if (memberPath == "FormatType")
                    {
                        if(source.Type != dest.Type)
                            return true;
                    }
                    else
                    if (memberPath == "FormatLength")
                    {
                        if(source.Length != dest.Length)
                            return true;
                    }
                    else
                    if (memberPath == "FormatDelimiter")
                    {
                        if(source.Delimiter != dest.Delimiter)
                            return true;
                    }
                }
                else
                    return true;

                // The Accepted column and equal fields keep normal weight.
                return false;
            }

            return false;
        }

        /// <summary>
        /// Converts a binding target value to the binding source value.
        /// </summary>
        /// <param name="value">The binding target value.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">Specifies a culture to reflect the Language of the ConverterParameter.</param>
        /// <returns>Returns the converted value.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
