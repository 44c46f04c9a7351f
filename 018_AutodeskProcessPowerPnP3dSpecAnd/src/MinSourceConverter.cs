/*
 * Serves a WPF multi-binding as the mirror of the lower-bound filter: it keeps only the values at
 * or below an upper bound given as the second bound value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;



namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    public class MinSourceConverter : IMultiValueConverter
    {
        public object? Convert(object[] sender, Type targetType, object parameter, CultureInfo culture)
        {
            if (sender == null)
                return null;

            // If either value is missing or has the wrong type, UnsetValue tells the binding to
            // use its fallback.
            if (!(sender[0] is IEnumerable<double> array) || !(sender[1] is double max_val))
                return DependencyProperty.UnsetValue;
            return array.Where(s => s <= max_val);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
} // namespace
