/*
 * Returns true only for index 0, the string entry of the type combo box, and false for every other
 * index including -1. ConvertBack returns null, so the conversion works only one way.
 */
using System;
using System.Windows.Data;

namespace CatalogBuilderUI
{
    public class ConvertSelectedIndexToIsEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int iSelectedIndex = (int)value;

            if (iSelectedIndex == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
