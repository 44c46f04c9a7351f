using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Converter from Enum ParentType to Visibility.
    /// Is used by the the Context menu of the SpecListView. The visibility of the menu item
    /// Make Heading depend on the type of the parent row.
    /// </summary>
    [ValueConversion(typeof(SpecListView.ParentType), typeof(Visibility))]
    public class ParentTypeConverter : IValueConverter
    {
        /// <summary>
        /// Unboxing the bound value to ParentType throws on null or on a value of any other type,
        /// so the binding source must always supply a ParentType.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            int valueAsint = (int)(SpecListView.ParentType)value;

            // Only a Catalog parent shows the menu item. Every other parent type collapses it, so
            // it takes no space in the menu.
            return valueAsint == (int)SpecListView.ParentType.Catalog ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // One-way binding only; writing back from Visibility is not supported.
            throw new NotSupportedException();
        }

    }
}
