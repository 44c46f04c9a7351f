/*
 * Value converter that hands the bound bool straight back as the result; converting back always
 * yields null, so it only serves one-way bindings.
 */
using System;
using System.Windows.Data;


namespace CatalogBuilderUI
{
    public class AutoCreatLongDescConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value throws InvalidCastException here.
            bool boolValue = (bool)value;
            bool result = true;

            if (boolValue == false)
            {
                result = false;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
