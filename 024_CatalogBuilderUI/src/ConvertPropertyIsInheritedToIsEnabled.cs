/*
 * Inverts a bool, so an inherited property maps to false and an own property maps to true.
 * ConvertBack returns null, so the conversion works only one way.
 */
using System;
using System.Windows.Data;

namespace CatalogBuilderUI
{
    public class ConvertPropertyIsInheritedToIsEnabled : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
