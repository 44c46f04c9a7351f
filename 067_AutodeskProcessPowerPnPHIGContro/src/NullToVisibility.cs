using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.ProcessPower.PnPHIGControls
{
    public class NullToVisibility : IValueConverter
    {
        /// <summary>
        /// Converts a null or empty value to Collapsed, anything else to Visible
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // Goes through ToString, so any object whose ToString is empty also collapses.
            return String.IsNullOrEmpty(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Visible maps to true and any other Visibility to false. A value that is not a Visibility
        /// throws on the unboxing cast.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }
    }
}
