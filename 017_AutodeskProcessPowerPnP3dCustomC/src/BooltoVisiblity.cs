using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Converter Class that maps true to Visibiltiy.Visible, and false to Visibility.Collapsed
    /// Used to set the Expander Row to visible. if value is true, row is set to visible, else collapsed.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BooltoVisiblity : IValueConverter
    {
        /// <summary>
        /// Converter, from a Bool to Visibility
        /// Value, true will return Visibility.Visible, false, Visibility.Collapsed
        /// </summary>
        /// <returns>Visibility.Visible if bool is true, else Visibility.Collapsed</returns>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Collapsed rather than Hidden, so a hidden row gives up its layout space. A null or
            // non-bool value throws when unboxed.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; the row's visibility is never turned back into a bool.
            throw new NotSupportedException();
        }

    }
}
