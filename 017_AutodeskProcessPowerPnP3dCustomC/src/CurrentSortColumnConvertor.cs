/*
 * Converts the current sort column into visibility for a column's sort indicator. The two-value
 * Convert compares the two bound values as strings and shows the indicator only when they are
 * equal and not empty.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Shapes;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class CurrentSortColumnConvertor : IMultiValueConverter
    {
        // Single Value
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The single-value Convert returns a bool when value is non-null and parameter is a
            // Polygon, and Visibility.Collapsed otherwise. A Polygon with a null Tag throws.
            if (null != value && parameter is Polygon polygon)
            {
                return value.ToString() == polygon.Tag.ToString();
            }
            return Visibility.Collapsed;
        }

        // Multi Values
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Anything other than exactly two non-null values collapses the indicator.
            if (values != null && 2 == values.Length && values[0] != null && values[1] != null)
            {
                var o1 = values[0].ToString();
                var o2 = values[1].ToString();

                // An empty first value never shows the indicator, even when the second value is
                // also empty. For example, "Size" and "Size" give Visible, while "" and "" give
                // Collapsed.
                if (string.IsNullOrEmpty(o1))
                    return Visibility.Collapsed;

                if (o2 == o1)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
